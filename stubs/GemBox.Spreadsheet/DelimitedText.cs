// Part of the stand-ins for GemBox.Spreadsheet and Aspose.Cells, written for this project (also
// built into stubs/Aspose.Cells): the delimited text (CSV, TSV) both read and write. Fields are
// quoted as in RFC 4180; an empty field is null, and a number written in its plain form becomes a
// number (double).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class DelimitedText
{
    /// <summary>
    /// The rows of the text, each a list of its field values.
    /// </summary>
    internal static List<List<object>> Parse(string text, char sep)
    {
        List<List<object>> rows = new List<List<object>>();
        List<object> row = new List<object>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else if (ch == '"') quoted = false;
                else field.Append(ch);
            }
            else if (ch == '"') quoted = true;
            else if (ch == sep) { row.Add(ToValue(field.ToString())); field.Clear(); }
            else if (ch == '\n' || ch == '\r')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(ToValue(field.ToString()));
                field.Clear();
                rows.Add(row);
                row = new List<object>();
            }
            else field.Append(ch);
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(ToValue(field.ToString()));
            rows.Add(row);
        }
        return rows;
    }

    private static object ToValue(string s)
    {
        double d;
        if (s.Length == 0)
        {
            return null;
        }
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && ToText(d) == s)
        {
            return d;
        }
        return s;
    }

    internal static string ToText(object v)
    {
        if (v is double)
        {
            return ((double)v).ToString("R", CultureInfo.InvariantCulture);
        }
        if (v is bool)
        {
            return (bool)v ? "TRUE" : "FALSE";
        }
        return v == null ? "" : v.ToString();
    }

    /// <summary>
    /// The value as a field, quoted when it holds the separator, a quote or a line break.
    /// </summary>
    internal static string Field(object v, char sep)
    {
        string s = ToText(v);
        if (s.IndexOf(sep) >= 0 || s.IndexOf('"') >= 0 || s.IndexOf('\n') >= 0 || s.IndexOf('\r') >= 0)
        {
            s = "\"" + s.Replace("\"", "\"\"") + "\"";
        }
        return s;
    }
}
