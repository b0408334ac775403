// Stand-in for the I2 Localization kit: the game's terms come from Resources/I2Languages.csv, a
// row a term (Key, then one column a language, named in the first row).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string CurrentLanguage = "English";
		static string[] languages;
		static Dictionary<string, string[]> terms;

		public static string GetTermTranslation(string term, bool fixForRTL)
		{
			if(terms == null)
			{
				string[] rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
				languages = rows[0].Split(',');
				terms = rows.Skip(1).Select(row => row.Split(',')).ToDictionary(row => row[0]);
			}
			string[] translations;
			int column = Array.IndexOf(languages, CurrentLanguage);
			return column > 0 && terms.TryGetValue(term, out translations) ? translations[column] : null;
		}
	}
}
