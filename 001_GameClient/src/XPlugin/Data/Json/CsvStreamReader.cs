using System.Collections.Generic;
using System.IO;
using System.Text;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// Reads a whole CSV file into memory. Rows and columns are numbered from 1, so the header is
    /// row 1 and the data runs from row 2 through RowCount. A cell may be quoted ("a,b"), with ""
    /// standing for one quote inside it, and may then span lines. Reading a cell outside the table
    /// gives "". A missing file reads as an empty table (RowCount 0).
    /// </summary>
    public class CsvStreamReader
    {
        private readonly List<List<string>> rows = new List<List<string>>();

        public CsvStreamReader(string fileName, Encoding encoding)
        {
            FileName = fileName;
            if (File.Exists(fileName))
                Parse(File.ReadAllText(fileName, encoding));
        }

        public string FileName { get; }

        public int RowCount => rows.Count;

        /// <summary>
        /// The number of cells in the longest row.
        /// </summary>
        public int ColCount { get; private set; }

        public string this[int row, int col]
        {
            get
            {
                if (row < 1 || row > rows.Count)
                    return "";
                var cells = rows[row - 1];
                return col >= 1 && col <= cells.Count ? cells[col - 1] : "";
            }
        }

        private void Parse(string text)
        {
            var cell = new StringBuilder();
            var row = new List<string>();
            bool quoted = false;
            bool any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            cell.Append('"');
                            i++;
                        }
                        else
                            quoted = false;
                    }
                    else
                        cell.Append(c);

                    continue;
                }

                switch (c)
                {
                    case '"':
                        quoted = true;
                        any = true;
                        break;
                    case ',':
                        row.Add(cell.ToString());
                        cell.Clear();
                        any = true;
                        break;
                    case '\r':
                        break;
                    case '\n':
                        EndRow(row, cell, any);
                        row = new List<string>();
                        any = false;
                        break;
                    case '\uFEFF':
                        break;
                    default:
                        cell.Append(c);
                        any = true;
                        break;
                }
            }

            EndRow(row, cell, any);
        }

        private void EndRow(List<string> row, StringBuilder cell, bool any)
        {
            // A blank line is not a row.
            if (!any && row.Count == 0)
                return;
            row.Add(cell.ToString());
            cell.Clear();
            rows.Add(row);
            if (row.Count > ColCount)
                ColCount = row.Count;
        }
    }
}
