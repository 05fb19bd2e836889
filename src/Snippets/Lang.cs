using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Snippets
{
	/// <summary>
	/// Texts by key: the default file is loaded first and the device language's file over it. A
	/// key with no text gives the key itself.
	/// </summary>
	public static class Lang
	{
		static Dictionary<string, string> texts = new Dictionary<string, string>();

		public static void initializeXML(string defFile, string langFile, string twoLetterLang)
		{
			texts.Clear();
			loadXML(defFile);
			if (langFile != defFile)
				loadXML(langFile);
		}

		static void loadXML(string file)
		{
			MemoryStream ms = FileIO.readContentFile(file);
			if (ms == null)
				return;
			foreach (XElement e in XDocument.Load(ms).Root.Elements("t"))
				texts[(string)e.Attribute("k")] = e.Value;
		}

		public static string getText(string key)
		{
			string text;
			if (key != null && texts.TryGetValue(key, out text))
				return text;
			return key;
		}
	}
}
