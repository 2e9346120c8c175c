using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;

namespace XPlugin.Data.JsonLiteDB
{
    /// <summary>
    /// Read-only config tables held in one JSON object (the config file Data.json).
    /// Layout: each key of the object is a table name, and each table is an array of rows whose
    /// first row is the header, the column names; every following row is one record, its cells in
    /// header order:
    /// <code>
    /// {
    ///   "Item":        [["ItemType", "ID", "Name"], [1, 101, "Coin"], [1, 102, "Diamond"]],
    ///   "SpecialValue":[["Key", "Value"], ["InitAvatar", "1|2|3"]]
    /// }
    /// </code>
    /// A row shorter than the header reads the missing cells as None (Opt* give their defaults).
    /// Cells keep their JSON type: write numbers as numbers and text as strings, as the readers in
    /// the code expect (As* readers are strict). GetRow(0) is the first record, not the header.
    /// A table missing from the file reads as an empty table (an error is logged once).
    /// </summary>
    public class JsonLiteDB
    {
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();

        public JsonLiteDB Load(JObject json)
        {
            tables.Clear();
            if (json == null)
                return this;
            foreach (var value in json)
                tables[value.Name] = new Table(value.Name, value.OptArray());
            return this;
        }

        public Table this[string name]
        {
            get
            {
                if (name != null && tables.TryGetValue(name, out var table))
                    return table;
                Debug.LogError("[JsonLiteDB] 未找到配置表: " + name);
                table = new Table(name, new JArray());
                if (name != null)
                    tables[name] = table;
                return table;
            }
        }

        public class Table
        {
            private readonly JArray rows;
            private readonly Dictionary<string, int> columns = new Dictionary<string, int>();

            public Table(string name, JArray data)
            {
                Name = name;
                rows = data ?? new JArray();
                var header = rows[0].OptArray();
                var names = new string[header.Count];
                for (int i = 0; i < header.Count; i++)
                {
                    names[i] = header[i].OptString();
                    if (!columns.ContainsKey(names[i]))
                        columns.Add(names[i], i);
                }

                Columns = names;
            }

            public string Name { get; }

            /// <summary>
            /// The column names, in header order.
            /// </summary>
            public string[] Columns { get; }

            /// <summary>
            /// The number of records, not counting the header.
            /// </summary>
            public int RowsCount => rows.Count > 0 ? rows.Count - 1 : 0;

            /// <summary>
            /// The column's position in a row, or -1.
            /// </summary>
            public int ColumnIndex(string column)
            {
                return column != null && columns.TryGetValue(column, out int index) ? index : -1;
            }

            /// <summary>
            /// Record i (from 0) as an array of cells in header order.
            /// </summary>
            public JArray GetRow(int i)
            {
                return rows[i + 1].OptArray();
            }

            public XPlugin.Data.JsonLiteDB.TableReader GetReader()
            {
                return new XPlugin.Data.JsonLiteDB.TableReader(this);
            }
        }

        /// <summary>
        /// Walks a table record by record: call Read() before each record; it returns false after
        /// the last one. this[column] is the cell of the current record (None for an unknown column).
        /// </summary>
        public class TableReader
        {
            private readonly Table table;
            private int row = -1;

            public TableReader(Table table)
            {
                this.table = table;
            }

            public bool Read()
            {
                if (row < table.RowsCount)
                    row++;
                return row < table.RowsCount;
            }

            public JToken this[string column]
            {
                get
                {
                    int index = table.ColumnIndex(column);
                    if (index < 0 || row < 0 || row >= table.RowsCount)
                        return new JToken();
                    return table.GetRow(row)[index];
                }
            }
        }
    }

    /// <summary>
    /// JsonLiteDB.TableReader under its short name, for code that imports this namespace:
    /// GetReader() returns this type, so its result fits both names.
    /// </summary>
    public class TableReader : JsonLiteDB.TableReader
    {
        public TableReader(JsonLiteDB.Table table) : base(table)
        {
        }
    }
}
