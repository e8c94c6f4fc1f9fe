/*
 * Game event with a read-only coin count fixed at construction.
 */
using Lanretor.Events;

public class GameAddPigCoins : GameEvent
{
	public int Coins { get; private set; }

	public GameAddPigCoins(int coins)
	{
		Coins = coins;
	}
}
