/*
 * Loads the game font, sets its spacing and 2x scale, and passes printed text through g.t.
 */
using Snippets;

namespace TordeNo {
	public class GameFont: KFont4 {
		public GameFont(): base(-1, g.guiWidth) {
		}

		/// <summary>
		/// Returns this, so setup can be chained right after construction.
		/// </summary>
		public GameFont initialize() {
			loadKakFont("fonts/captureSmallz");
			CRsize = 45;
			interletterSpace = 3;
			spaceWidth = 24;
			setScale(2f, 2f);
			setTextTranslator(g.t);
			return this;
		}
	}
}
