/*
 * Enums for game messages about deaths, and player attribute kinds numbered 0 to 3.
 */
namespace TordeNo
{
	public enum GameMessage
	{
		PlayerDead,
		EnemyDie
	}

    public enum GameAttribute
    {
        BlastPower=0,
        Magnet=1,
        Bonus=2,
        BackPack=3
    }

}
