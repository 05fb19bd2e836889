using Microsoft.Xna.Framework;

namespace TordeNo
{
    /// <summary>
    /// The comments mark which side, host or opponent, is in each state.
    /// </summary>
    public enum OnlineStatus
    {
        Initializing,       //player connecting, title displayed and stuff
        WaitingInMenu,      //Host: waiting opponent
        PreparingGame,      //Host: Level selection
        Playing,            //Host / Opponent: playing
    }

    internal struct OnlineBodyPartData
    {
        public Vector2 position;
        public float rotation;
    }
}

namespace TordeNo.Networking
{
    /// <summary>
    /// These are bit flags. The values 2 and 4 are not used.
    /// </summary>
    public enum NetFlags
    {
        NONE = 0,
        IsImportant = 1 << 0,
        MinimizeDataSent = 1 << 3,//8
        FirstInLine = 1 << 4 ,//16
        RawDataSend = 1 << 5,//32
    }
}
