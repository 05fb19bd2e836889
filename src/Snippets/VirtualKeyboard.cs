using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Snippets
{
	/// <summary>
	/// A key of the on-screen keyboard. Character keys have the character in ch (length 1); the
	/// delete and return keys have an empty ch and the text "bs" and "rt".
	/// </summary>
	public class KeyboardKey
	{
		public string ch;
		public string text;
		public Rectangle rect;
	}

	/// <summary>
	/// On-screen keyboard in GUI coordinates: four rows of ten keys from keyboardStartY, each key
	/// 2 * keyWidth wide (keyWidth is half a key, centre to edge) and keyHeight high. The label's
	/// top is keyTextDeltaY from the key's vertical centre. Drawn into the GUI sprite batch, which
	/// must already be begun, with the font's current scale.
	/// </summary>
	public static class VirtualKeyboard
	{
		public static Color backColor;
		public static int keyWidth;
		public static int keyHeight;
		public static int keyTextDeltaY;
		public static int keyboardStartY;
		public static Action<KeyboardKey> keyboardCallback;

		static List<KeyboardKey> keys = new List<KeyboardKey>();

		/// <summary>
		/// Lays the keys out with the current sizes; call again after changing them.
		/// </summary>
		public static void initialize()
		{
			string[] rows = { "1234567890", "QWERTYUIOP", "ASDFGHJKL", "ZXCVBNM" };
			keys.Clear();
			for (int r = 0; r < rows.Length; r++)
			{
				for (int i = 0; i < rows[r].Length; i++)
					addKey(r, i, rows[r][i].ToString(), rows[r][i].ToString());
			}
			addKey(2, 9, "", "bs");
			addKey(3, 7, " ", "sp");
			addKey(3, 8, "", "rt");
		}

		static void addKey(int row, int column, string ch, string text)
		{
			KeyboardKey k = new KeyboardKey();
			k.ch = ch;
			k.text = text;
			int w = keyWidth * 2;
			int x0 = (TordeNo.g.guiWidth - w * 10) / 2;
			k.rect = new Rectangle(x0 + column * w, keyboardStartY + row * keyHeight, w, keyHeight);
			keys.Add(k);
		}

		/// <summary>
		/// Calls keyboardCallback with the key under each tap of this frame.
		/// </summary>
		public static void update()
		{
			foreach (GestureSample gs in GestureManager.gestureList)
			{
				if (gs.GestureType != GestureType.Tap)
					continue;
				foreach (KeyboardKey k in keys)
				{
					if (k.rect.Contains(gs.Position) && keyboardCallback != null)
						keyboardCallback(k);
				}
			}
		}

		public static void draw()
		{
			foreach (KeyboardKey k in keys)
			{
				Rectangle r = k.rect;
				r.Inflate(-2, -2);
				RectangleDrawer.draw(TordeNo.g.guiSpriteBatch, r, backColor);
				TordeNo.g.defaultFont.withColor(Color.White).print(TordeNo.g.guiSpriteBatch, r.Center.X,
					k.rect.Center.Y + keyTextDeltaY, k.text, PrintFlags.Centered);
			}
		}
	}
}
