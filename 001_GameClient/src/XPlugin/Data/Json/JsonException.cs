using System;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// Thrown when text is not valid JSON, or when an As* reader finds a value of another type
    /// (or no value at all). Opt* readers never throw; they return their default instead.
    /// </summary>
    public class JsonException : Exception
    {
        public JsonException(string message) : base(message)
        {
        }
    }
}
