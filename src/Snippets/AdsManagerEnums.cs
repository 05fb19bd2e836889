/*
 * Shared enums and one interface: target platforms, bit flags for printing text, the stages of
 * fetching and showing an ad, when ad configuration is applied, an internal age rating, and a
 * contract for drawing batched textured quads.
 */
namespace Snippets
{
	public enum GamePlatformEnum
	{

		WindowsPhone,
		Windows,
		WindowsRT,
		IPhone,
		Android,
		PSM,
		WindowsPhone81,
		WindowsUWP,
		TVOS,
		XBoxOne

    };

    /// <summary>
    /// Each basic flag takes its own bit, so flags can be combined with |. VCenter uses bit 4 (16)
    /// even though it is listed after Scale (32). The later names are aliases that reuse those same
    /// values.
    /// </summary>
    public enum PrintFlags
    {
        None = 0,
        Centered = 1 << 0, //1
        Colorize = 1 << 1, //2
        Alpha = 1 << 2,    //4
        RightAlign = 1 << 3,    //8
        Scale = 1 << 5, //32
        FixedFont = 1 << 6, //64
        VCenter = 1 << 4, //16
        MultiLine = 1 << 7, //128
        NoScale = 1 << 8, //256
        Shadow = 1 << 9, //512
        BorderOut = 1 << 10, //1024
        Center = Centered,
        CenterX = Centered,
        HCenter = Centered,
        CenterY = VCenter,
        Middle = VCenter,
        VerticallyCentered = VCenter,
        RightAligned = RightAlign,
        LayoutNameLeft = RightAlign,
        ScaleWithFont = Scale,
        /// <summary>
        /// Combines two bits: 1 | 32 = 33.
        /// </summary>
        CenteredScale = Centered | Scale,
    }

    public enum FetchStatus
	{
		Initializing,
		Fetching,
		Fetched,
		NoAd,
		Displaying,
		Dismissed
	}

    public enum SetAdConf
    {
        Delayed,
        SetConfigurationImmediately
    }

    internal enum OwnAdsAgeRating
    {
        /// <summary>
        /// Each value equals the minimum age it names, and AllAges is 0.
        /// </summary>
        AllAges = 0,
        Age12 = 12,
        Age16 = 16
    }

    public interface IQuadBatch
    {
        void initialize(Microsoft.Xna.Framework.Graphics.Effect eff, int quadsPerBatch);
        /// <summary>
        /// The projection, view and world matrices are passed by ref, so the structs are not
        /// copied.
        /// </summary>
        void begin(Microsoft.Xna.Framework.Graphics.GraphicsDevice gd, ref Microsoft.Xna.Framework.Matrix projection, ref Microsoft.Xna.Framework.Matrix view, ref Microsoft.Xna.Framework.Matrix world);
        void end(Microsoft.Xna.Framework.Graphics.GraphicsDevice gd);
        Microsoft.Xna.Framework.Graphics.Texture2D getTexture();

        void setTexture(Microsoft.Xna.Framework.Graphics.Texture2D texture);
    }
}
