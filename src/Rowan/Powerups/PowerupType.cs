/*
 * Enumerates the five powerup kinds, from speed boost to extra life.
 */
namespace Rowan.Powerups
{
    public enum PowerupType
    {
        SpeedBoost,
        SlowMotion,
        CoinMagnet,
        CoinShower,
        ExtraLife
    }
}
