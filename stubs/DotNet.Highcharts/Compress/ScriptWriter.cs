// Part of the DotNet.Highcharts replacement: writes options as a compact JavaScript object literal (no white space, unset members left out).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using DotNet.Highcharts.Helpers;
using DotNet.Highcharts.Interfaces;

namespace DotNet.Highcharts.Compress
{
    internal static class ScriptWriter
    {
        // Writes ",name:value" for each property of objOptions that is set; a property's name is
        // its C# name with a lower-case first letter (DataLabels -> dataLabels).
        internal static void WriteMembers(StringBuilder sb, IOptions objOptions, bool bFirst)
        {
            foreach (PropertyInfo prop in objOptions.GetType().GetProperties())
            {
                object value = prop.GetValue(objOptions, null);
                if (value == null)
                    continue;
                if (!bFirst)
                    sb.Append(',');
                bFirst = false;
                sb.Append(char.ToLowerInvariant(prop.Name[0])).Append(prop.Name, 1, prop.Name.Length - 1).Append(':');
                WriteValue(sb, value);
            }
        }

        internal static void WriteValue(StringBuilder sb, object value)
        {
            if (value == null)
                sb.Append("null");
            else if (value is string)
                WriteString(sb, (string)value);
            else if (value is bool)
                sb.Append((bool)value ? "true" : "false");
            else if (value is Enum)
                WriteString(sb, value.ToString().ToLowerInvariant());
            else if (value is IOptions)
            {
                sb.Append('{');
                WriteMembers(sb, (IOptions)value, true);
                sb.Append('}');
            }
            else if (value is Data)
                WriteValue(sb, ((Data)value).Values);
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool bFirst = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!bFirst)
                        sb.Append(',');
                    bFirst = false;
                    WriteValue(sb, item);
                }
                sb.Append(']');
            }
            else if (value is IConvertible && ((IConvertible)value).GetTypeCode() >= TypeCode.SByte && ((IConvertible)value).GetTypeCode() <= TypeCode.Decimal)
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else
                WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // A double-quoted string; '<', '>' and '&' are escaped too, so that no "</script>" in a
        // title ends the script early.
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < 32 || ch == '<' || ch == '>' || ch == '&' || ch == '\u2028' || ch == '\u2029')
                            sb.Append("\\u").Append(((int)ch).ToString("x4"));
                        else
                            sb.Append(ch);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
