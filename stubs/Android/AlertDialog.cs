// Stand-in for Xamarin.Android's Android.App.AlertDialog and its Builder. The dialog is printed on the
// console and answered from standard input: a line starting with 'y' presses the positive button,
// any other line the negative one; at end of input nothing is pressed. Tests answer with click().
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;

namespace Android.App
{
	public class AlertDialog
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;

		/// <summary>
		/// Every dialog shown, oldest first; the console's answers go to the oldest unanswered one.
		/// </summary>
		public static List<AlertDialog> shown = new List<AlertDialog>();
		static Thread consoleReader;

		Context context;
		public string title, message, positiveText, negativeText;
		EventHandler<DialogClickEventArgs> positiveHandler, negativeHandler;
		public bool cancelable = true;
		public bool answered;

		public class Builder
		{
			AlertDialog dialog = new AlertDialog();

			public Builder(Context context)
			{
				dialog.context = context;
			}

			public Builder SetTitle(string title)
			{
				dialog.title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.message = message;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.positiveText = text;
				dialog.positiveHandler = handler;
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.negativeText = text;
				dialog.negativeHandler = handler;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.cancelable = cancelable;
				return this;
			}

			public AlertDialog Create()
			{
				return dialog;
			}

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}

		public void Show()
		{
			Console.WriteLine("[" + title + "] " + message);
			Console.WriteLine("  y = " + positiveText + (negativeText != null ? ", anything else = " + negativeText : ""));
			lock (shown)
			{
				shown.Add(this);
				if (consoleReader == null)
				{
					consoleReader = new Thread(readAnswers) { IsBackground = true };
					consoleReader.Start();
				}
			}
		}

		/// <summary>
		/// True while a dialog waits for its answer: it has the touch screen then.
		/// </summary>
		internal static bool isShowing()
		{
			lock (shown)
				return shown.Exists(d => !d.answered);
		}

		static void readAnswers()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				AlertDialog dialog;
				lock (shown)
					dialog = shown.Find(d => !d.answered);
				if (dialog != null)
					dialog.click(line.StartsWith("y"));
			}
		}

		/// <summary>
		/// Presses a button once: the handler runs through the activity's RunOnUiThread.
		/// </summary>
		public void click(bool positive)
		{
			lock (shown)
			{
				if (answered)
					return;
				answered = true;
			}
			EventHandler<DialogClickEventArgs> handler = positive ? positiveHandler : negativeHandler;
			if (handler == null)
				return;
			Action press = () => handler(this, new DialogClickEventArgs(positive ? ButtonPositive : ButtonNegative));
			Activity activity = context as Activity;
			if (activity != null)
				activity.RunOnUiThread(press);
			else
				press();
		}
	}
}
