using System;

namespace YUtil.Obmevik.Scripts.Plugins.Messenger
{
    /// <summary>
    /// The underlying type is uint; values after None are implicit (TouchWrong 1, BlockState 2), so
    /// inserting a member renumbers every later one.
    /// </summary>
    public enum MessageId : uint
    {
        None=0,
        //错误提醒
        TouchWrong,
        BlockState,
        //重新开始游戏
        GameReStart,
        HintOn,
        TouchBlock,
        //完成这一关
        ReachEndOfLevel,
        
        ReStartGame,
        /// <summary>
        /// InStartCir is last with the highest value, 8; new ids go after it.
        /// </summary>
        InStartCir
    }

        #region Delegates

        /// <summary>
        /// No arguments Callback
        /// </summary>
        public delegate void Callback();

        /// <summary>
        /// Single argument Callback
        /// </summary>
        /// <typeparam name="T">The type of the first argument passed in</typeparam>
        public delegate void Callback<T>(T arg1);

        /// <summary>
        /// Two argument Callback  /// </summary>
        /// <typeparam name="T">The type of the first argument passed in</typeparam>
        /// <typeparam name="U">The type of the second argument passed in</typeparam>
        public delegate void Callback<T, U>(T arg1, U arg2);

        /// <summary>
        /// Three argument Callback
        /// </summary>
        /// <typeparam name="T">The type of the first argument passed in</typeparam>
        /// <typeparam name="U">The type of the second argument passed in</typeparam>
        /// <typeparam name="V">The type of the third argument passed in</typeparam>
        public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

        #endregion
}
