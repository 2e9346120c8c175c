/*
 * Holds a level and its experience counters as a value type, which Reset restores to a starting
 * state.
 */
namespace GameClient {
    public struct ExpState {
        public int Level;
        //当前经验值（这个最后会清零然后继续开始算）
        public int Exp;
        //当前级别已获取的总经验值
        public int NowLevelExp;
        public int NowLevelMaxExp;

        public void Reset() {
            // The level restarts at one rather than zero, so a reset state differs from
            // default(ExpState).
            Level = 1;
            Exp = default;
            NowLevelExp = default;
            NowLevelMaxExp = default;
        }
    }
}
