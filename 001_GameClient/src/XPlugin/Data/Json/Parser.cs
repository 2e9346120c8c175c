/*
 * Token and state enums for the JSON parser.
 */
namespace XPlugin.Data.Json
{
    internal enum ParserToken
    {
        // Terminal symbols

        None = System.Char.MaxValue + 1,
        /// <summary>
        /// None sits at Char.MaxValue + 1 = 65536, so Number is 65537 and Epsilon 65554. As a
        /// result, no token number equals any char code from 0 to 65535.
        /// </summary>
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        End,

        // The empty string symbol
        Epsilon
    }

    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
