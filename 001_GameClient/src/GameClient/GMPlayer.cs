/*
 * Holds two static flags that start false and a private Restart that logs out, deletes local data,
 * then restarts.
 */
namespace GameClient
{
    public class GMPlayer
    {
        public static bool JumpAD = false;
        public static bool OpenMonthCardTrial = false;
        private void Restart()
        {
            Client.Ins.Login.Logout();
            Client.IsReload = false;
            Client.Ins.DeleteLocalData();
            Client.Ins.RestartGame();
        }
    }

}
