using System;
using System.Collections;
using System.Collections.Generic;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// A JSON array. Reading an index out of range gives a None token; setting one past the end
    /// fills the gap with nulls. Adding C# null adds JSON null.
    /// </summary>
    public class JArray : JToken
    {
        private readonly List<JToken> items = new List<JToken>();

        public JArray() : base(JType.Array)
        {
        }

        /// <summary>
        /// An array of the items, each made into a token by JToken.Create.
        /// </summary>
        public JArray(IEnumerable items) : this()
        {
            if (items == null)
                return;
            foreach (var item in items)
                Add(Create(item));
        }

        /// <summary>
        /// An array with one token per item, made by toJson.
        /// </summary>
        public static JArray From<T>(IEnumerable<T> list, Func<T, JToken> toJson)
        {
            var arr = new JArray();
            if (list != null)
            {
                foreach (var item in list)
                    arr.Add(toJson(item));
            }

            return arr;
        }

        /// <summary>
        /// An array of each item's ToJson().
        /// </summary>
        public static JArray From<T>(IEnumerable<T> list) where T : IToJson
        {
            return From(list, item => item == null ? null : (JToken)item.ToJson());
        }

        /// <summary>
        /// Parses text that holds a JSON array; null, empty or invalid text, or a value that is not an
        /// array, gives null.
        /// </summary>
        public new static JArray OptParse(string json)
        {
            return JToken.OptParse(json) as JArray;
        }

        public override JToken this[int index]
        {
            get => index >= 0 && index < items.Count ? items[index] : new JToken();
            set
            {
                while (items.Count <= index)
                    items.Add(CreateNull());
                items[index] = Prepare(value);
            }
        }

        public override int Count => items.Count;

        public void Add(JToken value)
        {
            items.Add(Prepare(value));
        }

        public void AddRange(IEnumerable<JToken> values)
        {
            foreach (var value in values)
                Add(value);
        }

        public void Clear()
        {
            items.Clear();
        }

        private static JToken Prepare(JToken value)
        {
            if (value == null)
                return CreateNull();
            value.Name = null;
            return value;
        }

        public override IEnumerator<JToken> GetEnumerator()
        {
            // Iterates over a copy, so the array may be changed inside the loop.
            return ((IEnumerable<JToken>)items.ToArray()).GetEnumerator();
        }

        public override void WriteTo(JsonWriter writer)
        {
            writer.WriteArrayStart();
            foreach (var item in items)
                item.WriteTo(writer);
            writer.WriteArrayEnd();
        }

        public override JToken Clone()
        {
            var copy = new JArray();
            foreach (var item in items)
                copy.items.Add(item.Clone());
            return copy;
        }
    }
}
