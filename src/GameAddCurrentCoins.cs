/*
 * Game event carrying a coin count, set once by its constructor.
 */
using Lanretor.Events;

public class GameAddCurrentCoins : GameEvent
{
	public int Coins { get; private set; }

	public GameAddCurrentCoins(int coins)
	{
		Coins = coins;
	}
}
