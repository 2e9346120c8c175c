using Xunit;
namespace GameClient.Tests
{
    public class ZzProbe
    {
        [Fact]
        public void Probe()
        {
            for (int i = 0; i < 2; i++)
            {
                using (var w = new JobsAWorld())
                {
                    System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + UnityEngine.Application.persistentDataPath + " " + w.Client.Native.GetDeviceID() + " env " + System.Environment.GetEnvironmentVariable("GAME_DATA_DIR") + " id " + w.Client.Player.Me.ID);
                }
            }
        }
    }
}
