using Microsoft.Xna.Framework;
using System;

namespace TordeNo
{	
	/// <summary>
	/// A drop of blood flying through the air.
	/// </summary>
    class BloodParticle
    {        
		/// <summary>
		/// Meters; type selects the blood frame.
		/// </summary>
		public Vector2 worldPosition;       
        public Vector2 speed;  
        public Boolean toBeRemoved;
        public int bloodType;
    }
} // /namespace
