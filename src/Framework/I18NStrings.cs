/*
 * Holds a fixed key-to-text table.
 */
using System.Collections.Generic;

namespace Framework
{
	public static class I18NStrings
	{
		private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
		{
			{ "MAIN_TITLE", "" },
			{ "MENU_START", "" },
			{ "MENU_CREDIT", "" },
			{ "MENU_OPTIONS", "" },
			{ "MENU_HIGHSCORE", "" }
		};

		public static string Get(string key)
		{
			// A null key returns null, and a key missing from the table throws
			// KeyNotFoundException from the dictionary indexer.
			return key == null ? null : _strings[key];
		}
	}
}
