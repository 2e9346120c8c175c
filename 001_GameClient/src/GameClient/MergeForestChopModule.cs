/*
 * Defines row objects built from JsonLiteDB table readers. AreaItemData reads only the MapID
 * column, cast to GridArea. MergeForestChopData reads one row of tree-cutting settings and splits
 * its list columns on '|' into integer lists.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using XPlugin;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using UnityEngine;
using Game;
using UI;

namespace GameClient
{
    public class AreaItemData
    {
        public GridArea areaType;
        
        public int targetNums;
        
        public int unlockLevel;
        
        public int unlockPet;
        
        public int getExp;
        
        public AreaItemData(JsonLiteDB.TableReader reader)
        {
            // Only areaType is read; the other fields keep their default of zero.
            areaType = (GridArea)reader["MapID"].AsInt();
        }
    }
    
    public class MergeForestChopData
    {
        //谁来砍伐
        public int type;
        //砍伐次数
        public int cutTimes;
        //消耗行动点数
        public int actPoint;
        //限时多少秒清理
        public int clearTime;
        //砍伐时候奖励
        public List<int> reward;
        //该树木生成的最小值
        public List<int> numMin;
        //该树木生成的最大值
        public List<int> numMax;

        //清理奖励
        public int clear;

        public int exp;
        public MergeForestChopData(JsonLiteDB.TableReader reader)
        {
            type = reader["Type"].AsInt();
            cutTimes = reader["CutTimes"].AsInt();
            actPoint = reader["Actpoint"].AsInt();
            clearTime = reader["ClearTime"].AsInt();
            clear = reader["ClearReward"].AsInt();
            exp = reader["Exp"].AsInt();
            // NumMin, NumMax and CutReward are '|'-separated integers, so "3|5|8" becomes [3, 5,
            // 8].
            numMin = SplitString(reader["NumMin"].OptString());
            numMax = SplitString(reader["NumMax"].OptString());
            reward = SplitString(reader["CutReward"].OptString());
        }

        private List<int> SplitString(string str)
        {
            List<int> list = new List<int>();
            // int.Parse throws FormatException on any piece that is not a number, including the
            // empty piece produced by an empty cell or a doubled separator.
            string[] strArray = str.Split('|');
            foreach (var s in strArray)
            {
                int id = int.Parse(s);
                list.Add(id);
            }
            return list;
        }
    }
}
