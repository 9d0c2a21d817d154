// Stand-in for the Utage scenario engine's StringGrid/StringGridRow (namespace Utage): one sheet of a
// chapter as rows of cells, read by column name from the sheet's header row.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Utage
{
    public class StringGrid
    {
        public string Name { get; private set; }
        public List<StringGridRow> Rows { get; private set; }
        readonly Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public StringGrid(string name, string[] header)
        {
            Name = name;
            Rows = new List<StringGridRow>();
            for (int i = 0; i < header.Length; i++) columns[header[i].Trim()] = i;
        }

        internal bool TryGetColumnIndex(string column, out int index)
        {
            return columns.TryGetValue(column, out index);
        }
    }

    public class StringGridRow
    {
        public StringGrid Grid { get; private set; }
        public int RowIndex { get; private set; }
        public string[] Strings { get; private set; }

        public StringGridRow(StringGrid grid, int rowIndex, string[] strings)
        {
            Grid = grid;
            RowIndex = rowIndex;
            Strings = strings;
        }

        string Cell(string column)
        {
            int i;
            if (!Grid.TryGetColumnIndex(column, out i) || i >= Strings.Length) return string.Empty;
            return Strings[i].Trim();
        }

        public T ParseCell<T>(string column)
        {
            string s = Cell(column);
            if (s.Length == 0) throw new FormatException(string.Format("{0}:{1} column {2} is empty", Grid.Name, RowIndex, column));
            return Parse<T>(s);
        }

        public T ParseCellOptional<T>(string column, T defaultVal)
        {
            string s = Cell(column);
            return s.Length == 0 ? defaultVal : Parse<T>(s);
        }

        public T[] ParseCellOptionalArray<T>(string column, T[] defaultArray)
        {
            string s = Cell(column);
            if (s.Length == 0) return defaultArray;
            string[] parts = s.Split(',');
            var result = new T[parts.Length];
            for (int i = 0; i < parts.Length; i++) result[i] = Parse<T>(parts[i].Trim());
            return result;
        }

        static T Parse<T>(string s)
        {
            Type t = typeof(T);
            if (t == typeof(string)) return (T)(object)s;
            if (t == typeof(bool)) return (T)(object)bool.Parse(s);
            if (t.IsEnum) return (T)Enum.Parse(t, s, true);
            return (T)Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.Join("\t", Strings);
        }
    }
}
