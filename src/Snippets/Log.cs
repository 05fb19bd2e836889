/*
 * Writes log text as one line to the console output.
 */
using System;

namespace Snippets
{
	public static class Log
	{
		public static void log(string text)
		{
			Console.WriteLine(text);
		}
	}
}
