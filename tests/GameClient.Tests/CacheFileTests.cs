using System;
using System.IO;
using Xunit;

namespace GameClient.Tests
{
    public class CacheFileTests
    {
        private readonly string _key = "CacheFileTest_" + Guid.NewGuid().ToString("N");

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Save_ThenRead_GivesTheTextBack(bool encrypt)
        {
            var text = "{\"coin\":12,\"name\":\"小红帽\"}";
            CacheFile.Save(_key, text, encrypt);
            try
            {
                Assert.True(CacheFile.IsFileExist(_key));
                string read;
                Assert.True(CacheFile.Read(_key, out read));
                Assert.Equal(text, read);
            }
            finally
            {
                CacheFile.DeleteFile(_key);
            }
        }

        [Fact]
        public void Save_Encrypted_DoesNotStoreThePlainText()
        {
            CacheFile.Save(_key, "secret-save-data", true);
            try
            {
                var raw = File.ReadAllText(Path.Combine(CacheFile.RootDir, _key));
                Assert.DoesNotContain("secret-save-data", raw);
            }
            finally
            {
                CacheFile.DeleteFile(_key);
            }
        }

        [Fact]
        public void DeleteFile_RemovesIt_AndReadThenFails()
        {
            CacheFile.Save(_key, "x", false);

            CacheFile.DeleteFile(_key);

            Assert.False(CacheFile.IsFileExist(_key));
            string read;
            Assert.False(CacheFile.Read(_key, out read));
            Assert.Null(read);
        }
    }
}
