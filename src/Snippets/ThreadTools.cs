using System;
using System.Threading;

namespace Snippets
{
	public static class ThreadTools
	{
		public static void runInThreadPool(Action action)
		{
			ThreadPool.QueueUserWorkItem(_ => action());
		}
	}

	/// <summary>
	/// Runs actions on the platform's UI thread through the function the activity hands in.
	/// </summary>
	public static class PlatformThreadTools
	{
		static Action<Action> uiFunc;

		public static void initialize()
		{
			if (uiFunc == null)
				uiFunc = action => action();
		}

		public static void setUIFunc(Action<Action> func)
		{
			uiFunc = func;
		}

		public static void runOnUIThread(Action action)
		{
			uiFunc(action);
		}
	}
}
