using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// One JSON value. JObject and JArray derive from it; bools, numbers, strings and null are
    /// plain JTokens. Reading a key or index that is absent gives a token of type None (never C#
    /// null), so lookups chain: json["a"]["b"].OptInt(0) is 0 when "a" is missing.
    /// Readers:
    /// - Opt*(def) never throw: a missing value or one of another type gives def. OptInt, OptLong,
    ///   OptFloat and OptDouble read numbers only (a numeric string gives def); OptString reads a
    ///   string, or the text of a number or bool. OptObject()/OptArray() with no argument give a new
    ///   empty container instead of null; pass null to get null.
    /// - As*() throw JsonException when the value is missing or of another type (AsString gives
    ///   null for JSON null). AsEnum/OptEnum accept a number or a member name.
    /// - GetString()/GetObject()/GetArray() give the value or null.
    /// ToString() gives JSON text for objects and arrays, and the plain value for the rest: a
    /// string without quotes, "null" for null and "" for None.
    /// A token added to an object takes the key as its Name; enumerating an object gives its values.
    /// </summary>
    public class JToken : IEnumerable<JToken>
    {
        private JType type;
        private bool boolValue;
        private bool isInteger;
        private long longValue;
        private double doubleValue;
        private string stringValue;

        /// <summary>
        /// The key this token was stored under in its object; null when it is not in one.
        /// </summary>
        public string Name { get; internal set; }

        public JType Type => type;

        /// <summary>
        /// A token of type None: the value of a missing key or index.
        /// </summary>
        public JToken()
        {
            type = JType.None;
        }

        protected JToken(JType type)
        {
            this.type = type;
        }

        public JToken(bool value)
        {
            type = JType.Bool;
            boolValue = value;
        }

        public JToken(long value)
        {
            type = JType.Number;
            isInteger = true;
            longValue = value;
            doubleValue = value;
        }

        public JToken(double value)
        {
            type = JType.Number;
            // Whole values stay doubles (written "2.0"), so a value keeps its kind through a round trip.
            isInteger = false;
            doubleValue = value;
            longValue = ClampToLong(value);
        }

        public JToken(string value)
        {
            if (value == null)
            {
                type = JType.Null;
                return;
            }

            type = JType.String;
            stringValue = value;
        }

        public static JToken CreateNull()
        {
            return new JToken(JType.Null);
        }

        /// <summary>
        /// Makes a token from any value: null, a JToken (kept as it is), bool, any number, string,
        /// char, enum (its number), IToJson, a dictionary (an object keyed by the keys' text) or any
        /// other sequence (an array). Other objects become their ToString() text.
        /// </summary>
        public static JToken Create(object value)
        {
            switch (value)
            {
                case null:
                    return CreateNull();
                case JToken t:
                    return t;
                case bool b:
                    return new JToken(b);
                case string s:
                    return new JToken(s);
                case char c:
                    return new JToken(c.ToString());
                case int i:
                    return new JToken(i);
                case long l:
                    return new JToken(l);
                case float f:
                    return FromFloat(f);
                case double d:
                    return new JToken(d);
                case decimal m:
                    return new JToken((double)m);
                case Enum e:
                    return new JToken(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case IToJson tj:
                    return tj.ToJson() ?? CreateNull();
                case IDictionary dict:
                    var obj = new JObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Create(entry.Value);
                    }
                    return obj;
                case IEnumerable seq:
                    return new JArray(seq);
                case IConvertible conv:
                    if (conv.GetTypeCode() >= TypeCode.SByte && conv.GetTypeCode() <= TypeCode.UInt64)
                    {
                        return new JToken(Convert.ToInt64(conv, CultureInfo.InvariantCulture));
                    }
                    break;
            }

            return new JToken(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static JToken FromFloat(float f)
        {
            // Goes through the float's shortest text so 0.1f is stored as 0.1, not 0.100000001490116.
            if (float.IsNaN(f) || float.IsInfinity(f))
            {
                return new JToken((double)f);
            }
            return new JToken(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }

        private static long ClampToLong(double d)
        {
            if (double.IsNaN(d))
            {
                return 0;
            }
            if (d >= long.MaxValue)
            {
                return long.MaxValue;
            }
            if (d <= long.MinValue)
            {
                return long.MinValue;
            }
            return (long)d;
        }

        #region Parse

        /// <summary>
        /// Parses any JSON value. Throws JsonException on invalid text.
        /// </summary>
        public static JToken Parse(string json)
        {
            var reader = new JsonReader(json);
            if (!reader.Read())
            {
                throw new JsonException("Empty JSON text");
            }
            var token = ReadValue(reader);
            reader.Read(); // checks nothing follows the value
            return token;
        }

        /// <summary>
        /// Like Parse, but null or empty text or invalid JSON gives null.
        /// </summary>
        public static JToken OptParse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return Parse(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JToken ReadValue(JsonReader reader)
        {
            switch (reader.Token)
            {
                case JsonToken.ObjectStart:
                    var obj = new JObject();
                    while (reader.Read() && reader.Token == JsonToken.PropertyName)
                    {
                        var key = (string)reader.Value;
                        reader.Read();
                        obj[key] = ReadValue(reader);
                    }

                    return obj;
                case JsonToken.ArrayStart:
                    var arr = new JArray();
                    while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                    {
                        arr.Add(ReadValue(reader));
                    }
                    return arr;
                case JsonToken.Int:
                    return new JToken((int)reader.Value);
                case JsonToken.Long:
                    return new JToken((long)reader.Value);
                case JsonToken.Float:
                case JsonToken.Double:
                    return new JToken(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                    return new JToken((string)reader.Value);
                case JsonToken.Boolean:
                    return new JToken((bool)reader.Value);
                case JsonToken.Null:
                    return CreateNull();
                default:
                    throw new JsonException("Unexpected token " + reader.Token);
            }
        }

        #endregion

        #region Type tests

        /// <summary>
        /// True for JSON null and for a missing value (None).
        /// </summary>
        public bool IsNull => type == JType.Null || type == JType.None;

        /// <summary>
        /// True when a value is present and is not JSON null.
        /// </summary>
        public bool IsValid => !IsNull;

        public bool IsNone => type == JType.None;
        public bool IsNumber => type == JType.Number;
        public bool IsString => type == JType.String;
        public bool IsObject => type == JType.Object;
        public bool IsArray => type == JType.Array;

        /// <summary>
        /// True for null/None, an empty string and an object or array without items.
        /// </summary>
        public bool IsEmpty()
        {
            switch (type)
            {
                case JType.None:
                case JType.Null:
                    return true;
                case JType.String:
                    return stringValue.Length == 0;
                case JType.Object:
                case JType.Array:
                    return Count == 0;
                default:
                    return false;
            }
        }

        #endregion

        #region Container members (overridden by JObject and JArray)

        /// <summary>
        /// The value under key; None when this is not an object or the key is absent.
        /// </summary>
        public virtual JToken this[string key]
        {
            get => new JToken();
            set => throw new JsonException("Cannot set key \"" + key + "\" on a " + type + " value");
        }

        /// <summary>
        /// The item at index; None when this is not an array or the index is out of range.
        /// </summary>
        public virtual JToken this[int index]
        {
            get => new JToken();
            set => throw new JsonException("Cannot set index " + index + " on a " + type + " value");
        }

        public virtual int Count => 0;

        public virtual IEnumerator<JToken> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Opt readers

        public int OptInt(int def = 0)
        {
            if (type != JType.Number)
            {
                return def;
            }
            return isInteger ? unchecked((int)longValue) : (int)doubleValue;
        }

        public long OptLong(long def = 0)
        {
            return type == JType.Number ? longValue : def;
        }

        public float OptFloat(float def = 0f)
        {
            return type == JType.Number ? (float)doubleValue : def;
        }

        public bool OptBool(bool def = false)
        {
            return type == JType.Bool ? boolValue : def;
        }

        public string OptString(string def = "")
        {
            switch (type)
            {
                case JType.String:
                    return stringValue;
                case JType.Number:
                case JType.Bool:
                    return ToString();
                default:
                    return def;
            }
        }

        public JObject OptObject()
        {
            return this as JObject ?? new JObject();
        }

        public JObject OptObject(JObject def)
        {
            return this as JObject ?? def;
        }

        public JArray OptArray()
        {
            return this as JArray ?? new JArray();
        }

        public JArray OptArray(JArray def)
        {
            return this as JArray ?? def;
        }

        public T OptEnum<T>(T def = default(T)) where T : struct, Enum
        {
            return TryEnum(out T value) ? value : def;
        }

        private bool TryEnum<T>(out T value) where T : struct, Enum
        {
            if (type == JType.Number)
            {
                value = (T)Enum.ToObject(typeof(T), longValue);
                return true;
            }

            if (type == JType.String && Enum.TryParse(stringValue, true, out value))
            {
                return true;
            }
            value = default(T);
            return false;
        }

        #endregion

        #region As readers (strict)

        public int AsInt()
        {
            Expect(JType.Number);
            return OptInt();
        }

        public long AsLong()
        {
            Expect(JType.Number);
            return longValue;
        }

        public float AsFloat()
        {
            Expect(JType.Number);
            return (float)doubleValue;
        }

        public double AsDouble()
        {
            Expect(JType.Number);
            return doubleValue;
        }

        public bool AsBool()
        {
            Expect(JType.Bool);
            return boolValue;
        }

        public string AsString()
        {
            if (type == JType.Null)
            {
                return null;
            }
            Expect(JType.String);
            return stringValue;
        }

        public JObject AsObject()
        {
            Expect(JType.Object);
            return (JObject)this;
        }

        public JArray AsArray()
        {
            Expect(JType.Array);
            return (JArray)this;
        }

        public T AsEnum<T>() where T : struct, Enum
        {
            if (!TryEnum(out T value))
            {
                throw new JsonException(Describe() + " is not a " + typeof(T).Name);
            }
            return value;
        }

        private void Expect(JType wanted)
        {
            if (type != wanted)
            {
                throw new JsonException(Describe() + " is not a " + wanted);
            }
        }

        private string Describe()
        {
            string where = Name != null ? "\"" + Name + "\"" : "value";
            return type == JType.None ? "Missing " + where : where + " (" + type + ")";
        }

        #endregion

        #region Get readers (null when absent)

        /// <summary>
        /// The plain value: bool, int (a whole number within int's range), long, double, string,
        /// or null for null/None; the token itself for an object or array.
        /// </summary>
        public object GetValue()
        {
            switch (type)
            {
                case JType.Bool:
                    return boolValue;
                case JType.Number:
                    if (!isInteger)
                    {
                        return doubleValue;
                    }
                    if (longValue >= int.MinValue && longValue <= int.MaxValue)
                    {
                        return (int)longValue;
                    }
                    return longValue;
                case JType.String:
                    return stringValue;
                case JType.Object:
                case JType.Array:
                    return this;
                default:
                    return null;
            }
        }

        public string GetString()
        {
            return type == JType.String ? stringValue : null;
        }

        public JObject GetObject()
        {
            return this as JObject;
        }

        #endregion

        #region Conversions

        public static implicit operator JToken(bool value) => new JToken(value);
        public static implicit operator JToken(int value) => new JToken(value);
        public static implicit operator JToken(long value) => new JToken(value);
        public static implicit operator JToken(float value) => FromFloat(value);
        public static implicit operator JToken(string value) => new JToken(value);

        public static explicit operator int(JToken token) => token.AsInt();
        public static explicit operator bool(JToken token) => token.AsBool();

        #endregion

        #region Equality

        /// <summary>
        /// Bools, numbers and strings compare by value (so token == 5 and token == "a" work; 1 and
        /// 1.0 are equal); null and None equal each other; objects and arrays only themselves. C#
        /// null equals only C# null.
        /// </summary>
        public static bool operator ==(JToken a, JToken b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.ValueEquals(b);
        }

        public static bool operator !=(JToken a, JToken b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is JToken t && this == t;
        }

        public override int GetHashCode()
        {
            switch (type)
            {
                case JType.Bool:
                    return boolValue.GetHashCode();
                case JType.Number:
                    return doubleValue.GetHashCode();
                case JType.String:
                    return stringValue.GetHashCode();
                case JType.Object:
                case JType.Array:
                    return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
                default:
                    return 0;
            }
        }

        private bool ValueEquals(JToken other)
        {
            if (IsNull && other.IsNull)
            {
                return true;
            }
            if (type != other.type)
            {
                return false;
            }
            switch (type)
            {
                case JType.Bool:
                    return boolValue == other.boolValue;
                case JType.Number:
                    return isInteger && other.isInteger ? longValue == other.longValue : doubleValue == other.doubleValue;
                case JType.String:
                    return stringValue == other.stringValue;
                default:
                    return false;
            }
        }

        #endregion

        #region Writing

        public override string ToString()
        {
            switch (type)
            {
                case JType.None:
                    return "";
                case JType.Null:
                    return "null";
                case JType.Bool:
                    return boolValue ? "true" : "false";
                case JType.String:
                    return stringValue;
                case JType.Number:
                    return isInteger
                        ? longValue.ToString(CultureInfo.InvariantCulture)
                        : doubleValue.ToString("R", CultureInfo.InvariantCulture);
                default:
                    return ToJson();
            }
        }

        /// <summary>
        /// JSON text of this value (a string is quoted here, unlike ToString()). None is written
        /// as null.
        /// </summary>
        public string ToJson()
        {
            var writer = new JsonWriter();
            WriteTo(writer);
            return writer.ToString();
        }

        public virtual void WriteTo(JsonWriter writer)
        {
            switch (type)
            {
                case JType.Bool:
                    writer.Write(boolValue);
                    break;
                case JType.Number:
                    if (isInteger)
                    {
                        writer.Write(longValue);
                    }
                    else
                    {
                        writer.Write(doubleValue);
                    }
                    break;
                case JType.String:
                    writer.Write(stringValue);
                    break;
                default:
                    writer.WriteNull();
                    break;
            }
        }

        /// <summary>
        /// A deep copy, without Name.
        /// </summary>
        public virtual JToken Clone()
        {
            var copy = (JToken)MemberwiseClone();
            copy.Name = null;
            return copy;
        }

        #endregion
    }
}
