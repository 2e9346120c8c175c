/*
 * Holds one guide table row read through JsonLiteDB. Integer columns are read directly, and
 * pipe-separated columns are parsed into integer lists.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class GuideData
    {
        public int StepID;
        public int ID;
        public List<int> RoleLeft;
        public List<int> RoleRight;
        public int TaskID;
        public List<int> RoleTalk;
        public List<int> DesID;

        public GuideData(JsonLiteDB.TableReader reader)
        {
            StepID = reader["StepID"].AsInt();
            ID = reader["ID"].AsInt();
            RoleLeft = SplitStr(reader["RoleLeft"].AsString());
            RoleRight = SplitStr(reader["RoleRight"].AsString());
            TaskID = reader["TaskID"].AsInt();
            // Here "0" entries are dropped, so a bare "0" yields an empty list, while RoleLeft and
            // RoleRight keep zeros as values.
            RoleTalk = SplitStr(reader["RoleTalk"].AsString(), true);
            DesID = SplitStr(reader["DesID"].AsString(), true);
        }
        /// <summary>
        /// Splits on '|' and parses each piece with int.Parse, so "3|0|5" gives [3,0,5], or [3,5]
        /// with disZero. An empty or non-numeric piece throws FormatException.
        /// </summary>
        private List<int> SplitStr(string str, bool disZero = false)
        {
            var ret = new List<int>();
            var temp = str.Split('|');
            for (int i = 0; i < temp.Length; i++)
            {
                if (disZero)
                {
                    if (temp[i] != "0")
                    {
                        ret.Add(int.Parse(temp[i]));
                    }
                }
                else
                {
                    ret.Add(int.Parse(temp[i]));
                }
            }

            return ret;
        }
    }
}
