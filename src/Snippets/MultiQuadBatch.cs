using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// You can use any batcher with textures or even with no texture.
	/// All you need to make your own is implement IQuadBatch
	/// </summary>
	public class MultiQuadBatch<QBT> where QBT : IQuadBatch,new()
	{
		public delegate QBT BatchCreatorDelegate();

		QBT[] quadBatchAlphaList;
		/// <summary>
		/// Same tex will access the same batcher. Changing batcher needs to reestablish the effect, which flushes
		/// the buffer. So allowing enough batchers allows bigger buffers for our quad needs.
		/// </summary>
		public MultiQuadBatch(BatchCreatorDelegate batchCreator, int maxBatches)
		{
			// A fixed pool, and no batch is ever freed. Each batch is bound to one texture for the
			// life of this object.
			quadBatchAlphaList = new QBT[maxBatches];
			for (int i = 0; i < maxBatches; i++)
			{
				quadBatchAlphaList[i] = batchCreator();
			}
		}

		public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world)
		{
			this.begin(gd, ref projection, ref view, ref world);
		}

		public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, ref Matrix world)
		{
			for (int i = 0; i < quadBatchAlphaList.Length; i++)
			{
				quadBatchAlphaList[i].begin(gd, ref projection, ref view, ref world);
			}
		}

		public void end(GraphicsDevice gd)
		{
			for (int i = 0; i < quadBatchAlphaList.Length; i++)
			{
				quadBatchAlphaList[i].end(gd);
			}
		}

		QBT lastUsed;

		/// <summary>
		/// Hands back the batch already bound to tex, or binds the first free one. A batch counts
		/// as free when its texture is null, so a null tex always takes the first free slot.
		/// </summary>
		public QBT getBatch(Texture2D tex)
		{
			if (lastUsed != null)
			{
				if (lastUsed.getTexture() == tex)
				{
					return lastUsed;
				}
			}
			// Free slots are only ever taken in order, so the first null slot marks the end of the
			// bound batches.
			for (int i = 0; i < quadBatchAlphaList.Length; i++)
			{
				if (quadBatchAlphaList[i].getTexture() == tex)
				{
					lastUsed = quadBatchAlphaList[i];
					return lastUsed;
				}
				if (quadBatchAlphaList[i].getTexture() == null)
				{
					quadBatchAlphaList[i].setTexture(tex);
					lastUsed = quadBatchAlphaList[i];
					return lastUsed;
				}
			}
			// Thrown once more distinct textures are asked for than maxBatches.
			throw new Exception("Out of QBAs");
		}

		public QBT[] getBatchList()
		{
			return quadBatchAlphaList;
		}
	}
}
