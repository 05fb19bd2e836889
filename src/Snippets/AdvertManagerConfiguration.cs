using System.Collections.Generic;

namespace Snippets
{
	/// <summary>
	/// An advert configuration: one "{key}value" a line, e.g. "{intOrder}g,g\n". The string set from
	/// the server is a public field so it is saved with GameConfig; the default is set on every start.
	/// </summary>
	public class AdvertManagerConfiguration
	{
		public string advertString;
		string defaultAdvertString;

		public void setDefaultAdvertString(string s)
		{
			defaultAdvertString=s;
		}

		/// <summary>
		/// An empty or unparsable string is refused and the current one is kept.
		/// </summary>
		public bool setAdvertString(string s)
		{
			if(parse(s)==null)
			{
				return false;
			}
			advertString=s;
			return true;
		}

		public string getAdvertString()
		{
			if(string.IsNullOrEmpty(advertString))
			{
				return defaultAdvertString;
			}
			return advertString;
		}

		/// <summary>
		/// The key/value pairs in order, or null when the string holds none or a non-empty line is
		/// not "{key}value".
		/// </summary>
		public static List<KeyValuePair<string,string>> parse(string s)
		{
			if(string.IsNullOrEmpty(s))
			{
				return null;
			}
			List<KeyValuePair<string,string>> rtn=new List<KeyValuePair<string,string>>();
			foreach(string l in s.Split('\n'))
			{
				string line=l.Trim();
				if(line.Length==0)
				{
					continue;
				}
				int end=line.IndexOf('}');
				if(line[0]!='{'||end<2)
				{
					return null;
				}
				rtn.Add(new KeyValuePair<string,string>(line.Substring(1,end-1),line.Substring(end+1).Trim()));
			}
			if(rtn.Count==0)
			{
				return null;
			}
			return rtn;
		}
	}
}
