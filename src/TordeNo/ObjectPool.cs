using Microsoft.Xna.Framework;
using Snippets;
using System.Collections.Generic;
using System.IO;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace TordeNo {
	/// <summary>
	/// Holds one parsed RUBE file and builds any number of physics instances from it, so the file
	/// is read once per pool.
	/// </summary>
	public class ObjectPool {
		string fileName;
		KMLTree baseTree;
		List<RUBEFile> instanceList;
		RUBELoader.ImageLoader imageLoader;

		public ObjectPool(string _fileName, RUBELoader.ImageLoader _imageLoader) {
			fileName = _fileName;

			imageLoader = _imageLoader;
			Stream stream = RUBELoader.openRubeFile(fileName);
			baseTree = KMLTree.createFromJSON(stream);

			instanceList = new List<RUBEFile>();
		}

		/**
		 *	Create an instance from the base tree and add it to the instance list
		 */
		public RUBEFile addInstance(Vector2 position, object owner) {
			// Each call adds new bodies to g.world at position; the returned file is also kept so
			// renderImages draws it.
			RUBEFile ri = RUBELoader.mergeData(g.world, baseTree, imageLoader, position, owner);
			instanceList.Add(ri);
			return ri;
		}

		/**
		 *	Render the images of all instances in this object pool
		 */
		public void renderImages() {
			for(int i = 0; i < instanceList.Count; i++) {
				FarseerDebugRender.renderImages(instanceList[i], Color.White);
			}
		}
	}
}
