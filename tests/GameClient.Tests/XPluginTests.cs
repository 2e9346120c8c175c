/*
 * Tests XPlugin's JObject parser and writer. A round trip must give back the exact text, escapes
 * and non-ASCII characters included. The Opt accessors must fall back to their default for missing
 * or wrongly typed values, and a numeric string is not an int, while the As accessors throw.
 */
using System;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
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
            // Writing must reproduce the input character for character, keeping key order, number
            // format and escapes.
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
            // OptArray with an explicit null default returns null, while the parameterless form
            // gives an empty array.
            Assert.Null(json["n"].OptArray(null));
            Assert.Equal(0, json["n"].OptArray().Count);
            Assert.Equal(DayOfWeek.Friday, json["missing"].OptEnum(DayOfWeek.Friday));
            Assert.True(json["missing"].IsNull);
            Assert.Throws<JsonException>(() => json["s"].AsInt());
            Assert.Null(JObject.OptParse("{broken"));
        }
    }
}
