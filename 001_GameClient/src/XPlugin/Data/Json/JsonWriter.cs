using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace XPlugin.Data.Json
{
    /// <summary>
    /// Writes compact JSON text, driven by JToken.WriteTo (inside an object each value follows its
    /// property name). Strings
    /// escape quote, backslash and control characters only, so other text (CJK included) is kept as
    /// it is. Doubles are written so that parsing gives the same number back; NaN and infinities,
    /// which JSON cannot hold, are written as null.
    /// </summary>
    public class JsonWriter
    {
        private readonly StringBuilder sb;
        private readonly Stack<Condition> scopes = new Stack<Condition>();
        // Whether the current container already holds an item, so the next needs a comma.
        private readonly Stack<bool> hasItems = new Stack<bool>();
        private Condition state = Condition.Value;

        public JsonWriter()
        {
            sb = new StringBuilder();
        }

        public void WriteObjectStart()
        {
            BeforeValue();
            sb.Append('{');
            Open(Condition.InObject);
        }

        public void WriteObjectEnd()
        {
            Close('}');
        }

        public void WriteArrayStart()
        {
            BeforeValue();
            sb.Append('[');
            Open(Condition.InArray);
        }

        public void WriteArrayEnd()
        {
            Close(']');
        }

        public void WritePropertyName(string name)
        {
            Comma();
            WriteString(name ?? "");
            sb.Append(':');
            state = Condition.Property;
        }

        public void Write(string value)
        {
            if (value == null)
            {
                WriteNull();
                return;
            }

            BeforeValue();
            WriteString(value);
        }

        public void Write(bool value)
        {
            BeforeValue();
            sb.Append(value ? "true" : "false");
        }

        public void Write(long value)
        {
            BeforeValue();
            sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(double value)
        {
            BeforeValue();
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                sb.Append("null");
                return;
            }

            string s = value.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(s);
            // Keeps a whole double a double when read back: 2.0 is written "2.0", not "2".
            if (s.IndexOfAny(new[] {'.', 'E', 'e'}) < 0)
                sb.Append(".0");
        }

        public void WriteNull()
        {
            BeforeValue();
            sb.Append("null");
        }

        public override string ToString()
        {
            return sb.ToString();
        }

        private void Open(Condition c)
        {
            scopes.Push(state == Condition.Property ? Condition.InObject : state);
            hasItems.Push(false);
            state = c;
        }

        private void Close(char end)
        {
            sb.Append(end);
            hasItems.Pop();
            state = scopes.Pop();
        }

        private void BeforeValue()
        {
            switch (state)
            {
                case Condition.InArray:
                    Comma();
                    break;
                case Condition.Property:
                    state = Condition.InObject;
                    break;
            }
        }

        private void Comma()
        {
            if (hasItems.Peek())
                sb.Append(',');
            else
            {
                hasItems.Pop();
                hasItems.Push(true);
            }
        }

        private void WriteString(string s)
        {
            sb.Append('"');
            int run = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                string esc = null;
                switch (c)
                {
                    case '"': esc = "\\\""; break;
                    case '\\': esc = "\\\\"; break;
                    case '\n': esc = "\\n"; break;
                    case '\r': esc = "\\r"; break;
                    case '\t': esc = "\\t"; break;
                    case '\b': esc = "\\b"; break;
                    case '\f': esc = "\\f"; break;
                    default:
                        if (c < ' ')
                            esc = "\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture);
                        break;
                }

                if (esc != null)
                {
                    sb.Append(s, run, i - run).Append(esc);
                    run = i + 1;
                }
            }

            sb.Append(s, run, s.Length - run).Append('"');
        }
    }
}
