using Microsoft.Xna.Framework;

namespace Snippets
{
	/// <summary>
	/// Maps screen pixels to the fixed GUI canvas, which is drawn into screenRect.
	/// </summary>
	public class CoordConv
	{
		int guiWidth = 1, guiHeight = 1;
		Rectangle screenRect = new Rectangle(0, 0, 1, 1);

		public void setGUITransformationParameters(int guiW, int guiH, Rectangle _screenRect)
		{
			guiWidth = guiW;
			guiHeight = guiH;
			screenRect = _screenRect;
		}

		public Vector2 screenToGUI(Vector2 screenPos)
		{
			return new Vector2((screenPos.X - screenRect.X) * guiWidth / screenRect.Width,
				(screenPos.Y - screenRect.Y) * guiHeight / screenRect.Height);
		}
	}
}
