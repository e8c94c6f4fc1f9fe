namespace Rowan.Powerups
{
    /// <summary>
    /// Item that adds a SloMoEffect to the boat (the "slomo_powerup" pickup).
    /// </summary>
    public class SloMoApplier : PowerupItem
    {
        protected override PowerupEffect CreatePowerupEffect(Boat boat)
        {
            SloMoEffect effect = boat.gameObject.AddComponent<SloMoEffect>();
            LoadComponent(effect);
            return effect;
        }
    }
}
