/*
 * Checks two framework rules by logging calls. The Fsm test walks Idle, Run and End through
 * unknown, deferred and global events, and the EventManager test adds and removes listeners
 * mid-dispatch. Each test asserts the exact call order in a shared log list.
 */
using System.Collections.Generic;
using Common.Fsm;
using Lanretor.Events;
using UniversalEvents;
using UnityEngine;
using Xunit;

/// <summary>Rules of the studio's state machine and event hub that frames, run and face switcher rest on.</summary>
public class FrameworkTests : GameTest
{
    [Fact]
    public void Fsm_IgnoresUnknownEvents_ExitsSwitchesEnters_AndHandlesEventsSentFromEnter()
    {
        var log = new List<string>();
        var fsm = new Fsm("test");
        FsmState idle = fsm.AddState("Idle");
        FsmState run = fsm.AddState("Run");
        FsmState end = fsm.AddState("End");
        idle.AddAction(new FsmDelegateAction(idle, s => log.Add("enter Idle"), null, s => log.Add("exit Idle")));
        // Run's enter action sends the next event.
        run.AddAction(new FsmDelegateAction(run, s => { log.Add("enter Run:" + fsm.GetCurrentState().GetName()); s.SendEvent("finish"); log.Add("after send"); }, null, s => log.Add("exit Run")));
        end.AddAction(new FsmDelegateAction(end, s => log.Add("enter End")));
        idle.AddTransition("go", run);
        run.AddTransition("finish", end);
        fsm.AddGlobalTransition("reset", idle);
        fsm.Start("Idle");

        // Idle has no "finish" transition, so the event is dropped and the log keeps only the
        // enter from Start.
        fsm.SendEvent("finish");
        Assert.Equal("Idle", fsm.GetCurrentState().GetName());
        Assert.Equal(new[] { "enter Idle" }, log);

        fsm.SendEvent("go");
        Assert.Equal("End", fsm.GetCurrentState().GetName());
        // The current state is already Run inside its enter action. The "finish" it sends waits
        // until that action returns, so "after send" comes before "exit Run".
        Assert.Equal(new[] { "enter Idle", "exit Idle", "enter Run:Run", "after send", "exit Run", "enter End" }, log);

        // The global transition applies from End, which has no "reset" transition of its own.
        fsm.SendEvent("reset");
        Assert.Equal("Idle", fsm.GetCurrentState().GetName());
    }

    [Fact]
    public void EventManager_DispatchesByRuntimeType_AndSkipsListenersRemovedDuringDispatch()
    {
        EventManager events = new GameObject("EventManager").AddComponent<EventManager>();
        var log = new List<string>();
        EventDelegate<ButtonPressEvent> second = e => log.Add("second " + e.key);
        EventDelegate<ButtonPressEvent> late = e => log.Add("late " + e.key);
        EventDelegate<ButtonPressEvent> first = e =>
        {
            log.Add("first " + e.key);
            events.RemoveListener(second);
            events.AddListener(late);
        };
        events.AddListener(first);
        // Added twice, yet the first dispatch logs it only once.
        events.AddListener(first);
        events.AddListener(second);
        events.AddListener<HideLogo>(e => log.Add("hide"));

        // Declared as GameEvent, so dispatch has to go by the runtime type, and the HideLogo
        // listener never fires.
        GameEvent press = new ButtonPressEvent("a");
        events.TriggerEvent(press);
        // Here second is removed and late is added during this dispatch, and neither runs in it.
        Assert.Equal(new[] { "first a" }, log);

        events.RemoveListener(first);
        events.TriggerEvent(new ButtonPressEvent("b"));
        // Only late runs now, since second stayed removed.
        Assert.Equal(new[] { "first a", "late b" }, log);
    }
}
