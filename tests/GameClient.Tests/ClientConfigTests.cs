/*
 * Checks that UpdateThirdConfig takes the timer value is_time from its JSON but keeps the
 * ServerURL loaded from the settings file. Before each test, the constructor points EngineHost at
 * the repo's Assets folder, which it finds from this source file's own path through
 * CallerFilePath.
 */
using UnityEngine;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    public class ClientConfigTests
    {
        public ClientConfigTests()
        {
            // The settings file ships in the repo's assets folder.
            EngineHost.Init(AssetsDir(), null);
        }

        private static string AssetsDir([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", "Assets");
        }

        [Fact]
        public void UpdateThirdConfig_TakesTimersButNotAddresses()
        {
            var config = ClientConfig.Load();
            var server = config.ServerURL;

            config.UpdateThirdConfig(JObject.Parse("{\"is_time\":42,\"ServerURL\":\"http://example.invalid\"}"));

            Assert.Equal(42, config.is_time);
            Assert.Equal(server, config.ServerURL);
        }
    }
}
