/*
 * Event carrying a chase phase and a float value, sent to listeners through the event manager.
 */
using Lanretor.Events;

public class ChaseEvent : GameEvent {
    public ChaseState chaseState;
    public float chaseProgress;

    public ChaseEvent(ChaseState state, float progress) {
        chaseState = state;
        chaseProgress = progress;
    }

    public enum ChaseState {
        Start,
        Chasing,
        End
    }
}
