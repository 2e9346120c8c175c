namespace GameClient.Tests
{
    /// <summary>Shared by the JobsB tests: a player's home on the server.</summary>
    internal static class JobsB
    {
        /// <summary>Stores a player's home on the server as the client's upload would leave it.</summary>
        public static void SaveHome(int uid, Auth.PbHome home)
        {
            var map = new GameServer.PbMap();
            map.Entries["Home"] = GameServer.Zip.Deflate(Google.Protobuf.MessageExtensions.ToByteArray(home));
            lock (GameServer.Store.Lock) GameServer.Store.WriteBlob(uid, "HomeData", map.ToBytes());
        }
    }
}
