/*
 * Holds audio resource path constants, plus a ScriptableObject asset carrying one integer setting
 * with default 10000.
 */
using UnityEngine;

public static class DefineDataExample
{

    public const string ButtonClick = "Audio/ButtonClick";  //按钮播放声音路径
    public const string LoadingDeparting = "Audio/LoadingDeparting";
    public static string Boost = "Audio/Boost";     //加速器
}

public class BaseConfigData : ScriptableObject
{
    //项目需求整理和数据整理表

    public int yourData = 10000;
}
