/*
 * GameEvent carrying an update delay and an extra amount; PurchaseReceiver posts it with 0.85 and
 * the restored coin quantity.
 */
using Lanretor.Events;

public class UpdateResourceEvent : GameEvent
{
#region Public Properties
    public float updateDelay;
    public double additionalResource;
#endregion

    public UpdateResourceEvent(float p_updateDelay = 0, double p_additionalResource = 0)
    {
        this.updateDelay = p_updateDelay;
        this.additionalResource = p_additionalResource;
    }
}
