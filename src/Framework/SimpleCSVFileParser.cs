using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Framework
{
	public static class SimpleCSVFileParser
	{
		/// <summary>
		/// Makes one T per data row. A column whose key (in keyRow) is in directDataKeys sets the
		/// property named by its value; other columns and empty cells are passed over. -1 for
		/// lastDataRow or lastColumn means up to the last one. Blank lines are skipped.
		/// </summary>
		public static T[] ToObject<T>(string text, int keyRow, int keyColumn, int firstDataRow, int lastDataRow,
			int lastColumn, Dictionary<string, string> directDataKeys) where T : new()
		{
			List<string[]> rows = new List<string[]>();
			foreach (string line in text.Split('\n'))
			{
				string row = line.TrimEnd('\r');
				if (row.Trim().Length > 0)
				{
					rows.Add(row.Split(','));
				}
			}

			string[] keys = rows[keyRow];
			if (lastDataRow < 0)
			{
				lastDataRow = rows.Count - 1;
			}
			if (lastColumn < 0)
			{
				lastColumn = keys.Length - 1;
			}

			List<T> objects = new List<T>();
			for (int i = firstDataRow; i <= lastDataRow; i++)
			{
				T obj = new T();
				for (int column = keyColumn; column <= lastColumn && column < rows[i].Length; column++)
				{
					string propertyName;
					if (rows[i][column].Length == 0 || !directDataKeys.TryGetValue(keys[column], out propertyName))
					{
						continue;
					}

					PropertyInfo property = typeof(T).GetProperty(propertyName);
					property.SetValue(obj, Convert.ChangeType(rows[i][column], property.PropertyType, CultureInfo.InvariantCulture), null);
				}
				objects.Add(obj);
			}
			return objects.ToArray();
		}
	}
}
