using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// Where one image of a texture atlas lies in the atlas texture.
	/// </summary>
	public class AtlasInfo
	{
		public Rectangle rect;
	}

	/// <summary>
	/// A texture atlas: an xml file with one sprite element per image (n = image name, x, y, w, h in
	/// the texture) and the texture, Content/texAsset.png.
	/// </summary>
	public class TexturePack
	{
		Dictionary<string, AtlasInfo> sprites = new Dictionary<string, AtlasInfo>();

		public Texture2D tex { get; private set; }

		public TexturePack()
		{
		}

		public TexturePack(string xmlPath, string texAsset)
		{
			initialize(xmlPath, texAsset);
		}

		public void initialize(string xmlPath, string texAsset)
		{
			sprites.Clear();
			foreach (XElement s in XDocument.Load(FileIO.readContentFile(xmlPath)).Root.Elements("sprite"))
			{
				AtlasInfo info = new AtlasInfo();
				info.rect = new Rectangle((int)s.Attribute("x"), (int)s.Attribute("y"), (int)s.Attribute("w"), (int)s.Attribute("h"));
				sprites[(string)s.Attribute("n")] = info;
			}
			tex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, FileIO.readContentFile(texAsset + ".png"));
		}

		/// <summary>
		/// An unknown name gives an empty rectangle.
		/// </summary>
		public Rectangle getSpriteRectangleByName(string name)
		{
			return getAtlasInfoByName(name).rect;
		}

		public AtlasInfo getAtlasInfoByName(string name)
		{
			AtlasInfo info;
			if (sprites.TryGetValue(name, out info))
				return info;
			return new AtlasInfo();
		}
	}
}
