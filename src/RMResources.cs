/*
 * Player currencies: coin amounts are doubles, while Premium is an int.
 */
using System;

[Serializable]
public class RMResources
{
    public double Coins;
    public double PiggyCoins;
    public bool CoinMult;
    public int Premium;
    public double RivrCoins;
}
