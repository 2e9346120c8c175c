/*
 * Minimal player record holding only an ID; SubMeInfo extends it.
 */
using Google.Protobuf;
using XPlugin.Data.Json;
using GameClient;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;
    using Auth;

    public class SubPlayerInfo
    {
        public int ID;

        public SubPlayerInfo() { }
    }
}
