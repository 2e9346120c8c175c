/*
 * Loads per-level tables from a JSON TextAsset into dictionaries keyed by level. Each entry is a
 * ComponentData holding the level, its cost and its value. Awake parses the text into _jObject and
 * Start then reads it, so parsing always happens before ReadLevelData. Only the made-speed and
 * gear-count maps are created and filled here; the other maps stay unassigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data;
using XPlugin.Data.Json;
using JObject = XPlugin.Data.Json.JObject;

public struct ComponentData<T>
{
    public int Level;
    public double Cost;
    public T Value;

    public ComponentData(int level, double cost, T value)
    {
        Level = level;
        Cost = cost;
        Value = value;
    }
}

// 机械等级的json文件把
public class DataTableUseExmaple : MonoBehaviour
{
    //绑定json数据
    [SerializeField]public TextAsset config;

    //读取的json数据
    JObject _jObject;

    [NonSerialized]public int MaxMadeSpeedLevel;
    //管理等级数据集合
    public Dictionary<int, ComponentData<float>> LevelMadeSpeedDataMap;
    public Dictionary<int, ComponentData<int>> LevelGearCountDataMap;
    public Dictionary<int, ComponentData<float>> LevelGearSpeedDataMap;
    public Dictionary<int, ComponentData<float>> LevelGearRadiusDataMap;
    public Dictionary<int, ComponentData<float>> LevelHammerHeightDataMap;
    public Dictionary<int, ComponentData<float>> LevelHammerSpeedDataMap;
    public Dictionary<int, ComponentData<float>> LevelDropSpeedDataMap;

    private void Awake()
    {
        _jObject = JObject.Parse(config.text);
    }

    void Start()
    {
        ReadLevelData();
    }

    private void ReadLevelData()
    {
        // Expects a root key "level" holding an object whose "Values" array has one row per level.
        JArray jArray = _jObject["level"].AsObject()["Values"].AsArray();
        //实例化等级数据集合
        LevelMadeSpeedDataMap = new Dictionary<int, ComponentData<float>>();
        LevelGearCountDataMap = new Dictionary<int, ComponentData<int>>();

        //遍历json数据库，读取到集合中
        foreach (JToken keyValues in jArray)
        {
            // Row layout: index 0 is the level, 1 and 2 are the made-speed cost and value, and 3
            // and 4 are the gear-count cost and value. A null cost skips that component for the
            // row.
            int level = keyValues[0].AsInt();
            if(!keyValues[1].IsNull)
            {
                double cost1 = keyValues[1].AsDouble();
                float value1 = keyValues[2].AsFloat();
                // Ends as the level of the last row read that has made-speed data. Add throws if a
                // level repeats in the table.
                MaxMadeSpeedLevel = level;
                LevelMadeSpeedDataMap.Add(level, new ComponentData<float>(level, cost1, value1));
            }
            if(!keyValues[3].IsNull)
            {
                double cost1 = keyValues[3].AsDouble();
                int value1 = keyValues[4].AsInt();

                LevelGearCountDataMap.Add(level, new ComponentData<int>(level, cost1, value1));
            }
        }
    }
}
