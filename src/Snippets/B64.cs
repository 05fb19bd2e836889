namespace Snippets
{
	/// <summary>
	/// Only hides the code's own strings. Nothing is decoded here: the input is handed back as it
	/// is.
	/// </summary>
	public static class B64
	{
		public static string dec(string s, bool strict)
		{
			return s;
		}

		public static string tryDec(string s, bool strict)
		{
			return s;
		}
	}
}
