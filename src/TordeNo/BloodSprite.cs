using Microsoft.Xna.Framework;

namespace TordeNo
{	
	/// <summary>
	/// A blood stain left where a drop landed.
	/// </summary>
    class BloodSprite
    {        
		/// <summary>
		/// Size multiplies the 16 px sprite.
		/// </summary>
		public Vector2 worldPosition;       
        public int size;
        public float alpha;
        public int bloodType;
    }
} // /namespace
