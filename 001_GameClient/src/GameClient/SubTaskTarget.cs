/*
 * Holds one task-condition row and turns its Type_par string into a value that events are compared
 * with: an ID for the counting types, or a list of cell positions for Arrive. SubTaskModule
 * attaches it to its task, and SubTaskInfo checks incoming event arguments against Target,
 * TargetPos and ConMax.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;
using Util;
using UnityEngine;

namespace GameClient
{
    /// <summary>
    /// 目标信息暂定表
    /// </summary>
    public class SubTaskTarget
    {
        public int ID;
        public int Name;
        public int Icon;
        public ESubTargetType ConType;
        public string TypePar;
        public int ConMax;
        public ESubTargetRecord Record;
        public int GotoType;
        public int GotoPar1;
        public string GotoPar2;
        public int TaskId;
        /// <summary>
        /// Stays -1 when TypePar is empty or ConType is not one of the listed types. It becomes 0
        /// when TryParse fails.
        /// </summary>
        public int Target = -1;
        /// <summary>
        /// Each JArray holds the values of one ';'-separated Type_par group for Arrive, read as x
        /// and y.
        /// </summary>
        public List<JArray> TargetPos = new List<JArray>();

        public SubTaskTarget(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Name = reader["Con_name"].OptInt();
            Icon = reader["Con_icon"].OptInt();
            ConType = reader["Con_type"].AsEnum<ESubTargetType>();
            ConMax = reader["Con_max"].AsInt();
            Record = reader["Record"].AsEnum<ESubTargetRecord>();
            GotoType = reader["Goto_type"].OptInt();
            GotoPar1 = reader["Goto_par1"].OptInt();
            GotoPar2 = reader["Goto_par2"].OptString();
            TaskId = reader["Task_id"].AsInt();
            TypePar = reader["Type_par"].AsString();
            InitTarget();
        }

        public Vector3Int GetLocPos()
        {
            return GALTAVIOUtil.ParsePosInt(GotoPar2);
        }

        public int GetLocBuildId()
        {
            // Throws when GotoPar2 is not an integer.
            return int.Parse(GotoPar2);
        }

        private void InitTarget()
        {
            if (string.IsNullOrEmpty(TypePar))
                return;
            var parArr = TypePar.Split(";");
            switch (ConType)
            {
                case ESubTargetType.Clean:
                case ESubTargetType.GetBuild:
                case ESubTargetType.GetItem:
                case ESubTargetType.Use:
                case ESubTargetType.Anger:
                case ESubTargetType.Satisfy:
                    // Only the first number of the first group is used: "305,2;7" gives Target
                    // 305.
                    int.TryParse(parArr[0].Split(',')[0], out Target);
                    break;
                case ESubTargetType.Arrive:
                    // Each ';' group becomes one position: "10,-4;11,-4" gives [10,-4] and
                    // [11,-4]. A non-numeric part makes int.Parse throw.
                    foreach (var par in parArr)
                    {
                        var pos = par.Split(",");
                        JArray jArray = new JArray();
                        foreach (var s in pos)
                        {
                            jArray.Add(int.Parse(s));
                        }
                        TargetPos.Add(jArray);
                    }

                    break;
            }
        }
    }
}
