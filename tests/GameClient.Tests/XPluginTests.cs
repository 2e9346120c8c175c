using System;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using XPlugin.Security.AntiCheatValue;
using Xunit;

namespace GameClient.Tests
{
    public class XPluginJsonTests
    {
        [Fact]
        public void ParseThenWrite_KeepsNestingAndEscapes()
        {
            var text = "{\"a\":1,\"b\":[2.5,\"q\\\"\\\\\\n中\",true,null,{\"c\":[-3]}],\"big\":12345678901234}";
            var json = JObject.Parse(text);

            Assert.Equal("q\"\\\n中", json["b"][1].AsString());
            Assert.Equal(-3, json["b"][4]["c"][0].AsInt());
            Assert.Equal(12345678901234L, json["big"].AsLong());
            Assert.Equal(text, json.ToString());
            Assert.Equal(text, JObject.Parse(json.ToString()).ToString());
        }

        [Fact]
        public void Opt_GivesTheDefault_WhenMissingOrMistyped()
        {
            var json = JObject.Parse("{\"n\":5,\"s\":\"7\",\"o\":{}}");

            Assert.Equal(9, json["missing"].OptInt(9));
            Assert.Equal(9, json["s"].OptInt(9));
            Assert.Equal("d", json["o"].OptString("d"));
            Assert.True(json["n"].OptBool(true));
            Assert.Null(json["n"].OptArray(null));
            Assert.Equal(0, json["n"].OptArray().Count);
            Assert.Equal(DayOfWeek.Friday, json["missing"].OptEnum(DayOfWeek.Friday));
            Assert.True(json["missing"].IsNull);
            Assert.Throws<JsonException>(() => json["s"].AsInt());
            Assert.Null(JObject.OptParse("{broken"));
        }

        [Fact]
        public void AssignedPrimitives_AreWrittenAsJson()
        {
            var json = new JObject {["T"] = "Ping", ["P"] = 5, ["f"] = 0.5f, ["ok"] = true};
            json.Add("list", new JArray {1, "x"});

            Assert.Equal("{\"T\":\"Ping\",\"P\":5,\"f\":0.5,\"ok\":true,\"list\":[1,\"x\"]}", json.ToString());
            Assert.True(json["P"] == 5);
        }
    }

    public class XPluginJsonLiteDBTests
    {
        [Fact]
        public void Table_IsReadByReaderAndByRow()
        {
            var db = new JsonLiteDB().Load(JObject.Parse(
                "{\"Misc\":[[\"Key\",\"Value\",\"Exp\"],[\"a\",\"1|2\",3],[\"b\",\"x\"]]}"));
            var table = db["Misc"];

            Assert.Equal(2, table.RowsCount);
            Assert.Equal("b", table.GetRow(1)[0].AsString());

            TableReader reader = table.GetReader();
            Assert.True(reader.Read());
            Assert.Equal("1|2", reader["Value"].AsString());
            Assert.Equal(3, reader["Exp"].AsInt());
            Assert.True(reader.Read());
            Assert.Equal(-1, reader["Exp"].OptInt(-1));
            Assert.False(reader.Read());
        }
    }

    public class XPluginSecurityTests
    {
        [Fact]
        public void CheatValues_ActAsTheirNumbers()
        {
            cint a = 5;
            cint b = a + 4;
            clong big = clong.Encode(1L << 40);
            big += 2;

            Assert.Equal(9, (int)b);
            Assert.True(b > a);
            Assert.Equal(10, a * 2);
            Assert.Equal((1L << 40) + 2, (long)big);
            Assert.Equal(0, (int)default(cint));
            Assert.Equal("9", b.ToString());
        }

        [Fact]
        public void PlayerPrefsAES_KeepsTypedValues_Encrypted()
        {
            var key = "XPluginTest_" + Guid.NewGuid().ToString("N");
            try
            {
                PlayerPrefsAES.SetString(key, "秘密 text");
                Assert.Equal("秘密 text", PlayerPrefsAES.GetString(key));
                Assert.DoesNotContain("text", UnityEngine.PlayerPrefs.GetString(key));

                PlayerPrefsAES.SetLong(key, long.MaxValue);
                Assert.Equal(long.MaxValue, PlayerPrefsAES.GetLong(key));
                PlayerPrefsAES.SetBool(key, true);
                Assert.True(PlayerPrefsAES.GetBool(key));
                PlayerPrefsAES.SetDouble(key, 0.125);
                Assert.Equal(0.125, PlayerPrefsAES.GetDouble(key));
                Assert.Equal(7, PlayerPrefsAES.GetInt(key + "_missing", 7));
            }
            finally
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
            }

            Assert.False(PlayerPrefsAES.hasKey(key));
        }
    }

    public class XPluginLocalizationTests
    {
        [Fact]
        public void MissingKey_ShowsTheKey_AndArgumentsFillTheText()
        {
            LocalizedDict.Ins.Dict["XPluginTest_Hello"] = "Hello {0}";

            Assert.Equal("XPluginTest_NoSuchKey", LocalizedUtil.T("XPluginTest_NoSuchKey"));
            Assert.Equal("Hello Bob", "XPluginTest_Hello".T("Bob"));
        }
    }
}
