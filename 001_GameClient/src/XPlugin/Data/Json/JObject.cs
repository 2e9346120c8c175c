using System.Collections.Generic;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// A JSON object. Keys keep the order they were first added in, and ToString() writes them in
    /// that order. Setting a key replaces its value in place; setting it to C# null stores JSON null.
    /// A missing key reads as a None token. Enumerating gives the values, each with Name = its key.
    /// </summary>
    public class JObject : JToken
    {
        private readonly Dictionary<string, JToken> map = new Dictionary<string, JToken>();
        private readonly List<string> order = new List<string>();

        public JObject() : base(JType.Object)
        {
        }

        /// <summary>
        /// Parses text that must hold a JSON object. Throws JsonException otherwise.
        /// </summary>
        public new static JObject Parse(string json)
        {
            var token = JToken.Parse(json);
            if (token is JObject obj)
                return obj;
            throw new JsonException("JSON text is a " + token.Type + ", not an object");
        }

        /// <summary>
        /// Like Parse, but null, empty or invalid text, or a value that is not an object, gives null.
        /// </summary>
        public new static JObject OptParse(string json)
        {
            return JToken.OptParse(json) as JObject;
        }

        public override JToken this[string key]
        {
            get
            {
                if (key != null && map.TryGetValue(key, out var value))
                    return value;
                return new JToken {Name = key};
            }
            set => Set(key, value);
        }

        /// <summary>
        /// An int key is the key of its digits: callers save int-keyed maps as json[id] = value.
        /// </summary>
        public override JToken this[int index]
        {
            get => this[index.ToString()];
            set => this[index.ToString()] = value;
        }

        public override int Count => order.Count;

        public ICollection<string> Keys => new List<string>(order);

        public void Add(string key, JToken value)
        {
            Set(key, value);
        }

        /// <summary>
        /// Copies every key of other into this object, replacing values already here; where both
        /// hold an object under the same key, the two are merged the same way, key by key.
        /// </summary>
        public JObject Merge(JObject other)
        {
            if (other == null)
                return this;
            foreach (var key in other.order)
            {
                var value = other.map[key];
                if (value is JObject sub && map.TryGetValue(key, out var mine) && mine is JObject mineObj)
                    mineObj.Merge(sub);
                else
                    Set(key, value.Clone());
            }

            return this;
        }

        private void Set(string key, JToken value)
        {
            if (key == null)
                throw new JsonException("A JSON key cannot be null");
            if (value == null)
                value = CreateNull();
            value.Name = key;
            if (!map.ContainsKey(key))
                order.Add(key);
            map[key] = value;
        }

        public override IEnumerator<JToken> GetEnumerator()
        {
            // Iterates over a copy, so the object may be changed inside the loop.
            foreach (var key in order.ToArray())
            {
                if (map.TryGetValue(key, out var value))
                    yield return value;
            }
        }

        public override void WriteTo(JsonWriter writer)
        {
            writer.WriteObjectStart();
            foreach (var key in order)
            {
                writer.WritePropertyName(key);
                map[key].WriteTo(writer);
            }

            writer.WriteObjectEnd();
        }

        public override JToken Clone()
        {
            var copy = new JObject();
            foreach (var key in order)
                copy.Set(key, map[key].Clone());
            return copy;
        }
    }
}
