using System;
using System.Reflection;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// None is 0 and thus the default; it is a separate member from Null.
    /// </summary>
    public enum JType
    {
        None,
        Null,
        Bool,
        Number,
        String,
        Object,
        Array,
    }

    /// <summary>
    /// 目的类型
    /// </summary>
    internal struct PropertyMetadata
    {
        /// <summary>
        /// IsField says whether Info is a field or a property; Type is the member's value type.
        /// </summary>
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }

    /// <summary>
    /// Json外部转为Object
    /// </summary>
    /// <typeparam name="TValue">目的类型</typeparam>
    /// <typeparam name="TJson">外部类型，目前支持任意类型来实现这个函数</typeparam>
    /// <param name="input"></param>
    /// <returns></returns>
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    // Exporter function
    /// <summary>
    /// Object转为Json外部
    /// </summary>
    /// <typeparam name="T">输入类型，目前支持任意类型来实现这个函数</typeparam>
    /// <param name="obj"></param>
    /// <param name="writer"></param>
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    /// <summary>
    /// Untyped counterparts of the generic delegates above, taking and returning object.
    /// </summary>
    internal delegate object ImporterFunc(object input);

    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    public interface IToJson
    {
        JObject ToJson();
    }

    /// <summary>
    /// Specifies the type of token that a <see cref="XPlugin.Data.Json.JsonReader"/> has just read.
    /// </summary>
    public enum JsonToken
    {
        /// <summary>
        /// None is 0, the default; number tokens are split by width into Int, Long, Float and
        /// Double.
        /// </summary>
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Float,
        Double,

        String,
        Boolean,
        Null
    }

    
}
