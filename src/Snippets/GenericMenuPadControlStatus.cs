/*
 * Holds a menu element's position and size as 2D vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Snippets
{
	public struct GenericMenuPadControlStatus
	{
		
		public Vector2 pos;
		public Vector2 size;
		
	}
	
}
