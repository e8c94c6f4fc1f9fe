/*
 * Empty GameEvent subclass with no fields, so only its type distinguishes it.
 */
using Lanretor.Events;

public class UpdatedGiftEvent : GameEvent
{
    public UpdatedGiftEvent()
    {
    }
}
