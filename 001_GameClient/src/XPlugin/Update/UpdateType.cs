namespace XPlugin.Update
{
    /// <summary>
    /// NoUpdate is 0, so an unset result reads as no update found.
    /// </summary>
    public enum UpdateType
    {
        NoUpdate = 0,//0未发现更新
        MainPak=1,// 发现主包
        Patch = 2,//发现补丁
    }
}
