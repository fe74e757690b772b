/*
 * Calls framework services directly in the test process: the event bus's queued dispatch, a
 * singleton placed in a scene, audio fades, device info, the sample state machine, the bad-word
 * filter and the resource pool. xUnit makes a new instance for each test, so each test gets its
 * own scratch directory from PlayerRun.InProcess and deletes it in Dispose. Parallel runs are off
 * for the whole assembly, so tests that share BEventMgr.I, ResMgr.I and the stepped EngineLoop
 * never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelbeRio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Framework pieces called directly: event bus, local storage, FSM example, bad word filter, resource pool, singletons,
// audio fades, device info.
public class FrameworkTests : IDisposable
{
    readonly string dir = PlayerRun.InProcess();

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void EventReachesListenersOnNextUpdateUntilRemoved()
    {
        var target = new object();
        int calls = 0;
        object got = null;
        // Both overloads are registered under one target, the first ignoring the data and the
        // second keeping it, so a single removeEvent(target) drops both.
        BEventMgr.I.addEvent("fw_evt", target, () => calls++);
        BEventMgr.I.addEvent("fw_evt", target, d => got = d);
        BEventMgr.I.dispatchEvent("fw_evt", 7);
        // dispatchEvent only queues the event, and the handlers run in the next Update, so calls
        // is still 0 here.
        Assert.Equal(0, calls);
        BEventMgr.I.Update();
        Assert.Equal((1, 7), (calls, (int)got));
        // Removal goes by target, not by event name: afterwards the queued 8 reaches nobody and
        // the pair stays (1, 7).
        BEventMgr.I.removeEvent(target);
        BEventMgr.I.dispatchEvent("fw_evt", 8);
        BEventMgr.I.Update();
        Assert.Equal((1, 7), (calls, (int)got));

        // a listener that removes itself and adds another while it is dispatched: the next queued event still arrives
        var other = new object();
        // The first queued event runs this handler, which drops target and registers other; the
        // second queued event must then reach other, taking calls from 1 to 2.
        BEventMgr.I.addEvent("fw_evt", target, () => { BEventMgr.I.removeEvent(target); BEventMgr.I.addEvent("fw_evt", other, () => calls++); });
        BEventMgr.I.dispatchEvent("fw_evt");
        BEventMgr.I.dispatchEvent("fw_evt");
        BEventMgr.I.Update();
        // Drops the extra listener so that later tests on the shared BEventMgr.I never see it.
        BEventMgr.I.removeEvent(other);
        Assert.Equal(2, calls);
    }

    class PlacedSingleton : BMonoSingleton<PlacedSingleton> { }
    class ReadsSingleton : MonoBehaviour
    {
        void Awake() => PlacedSingleton.Instantiation();
    }

    [Fact]
    public void SingletonPlacedInTheSceneStaysWhenReadBeforeItsAwake()
    {
        // The object stays inactive while both components are added, so neither Awake runs until
        // SetActive(true); the reader is added first and reads the singleton early.
        var go = new GameObject("placed");
        go.SetActive(false);
        go.AddComponent<ReadsSingleton>();
        var placed = go.AddComponent<PlacedSingleton>();
        go.SetActive(true);
        EngineLoop.Step();
        // Unity's overloaded == makes a destroyed object equal null, so this checks that the early
        // read did not destroy the placed object; the next line checks that no second instance
        // replaced it.
        Assert.True(go != null);
        Assert.Same(placed, PlacedSingleton.I);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AudioFadesOutOverTheGivenTime(bool pause)
    {
        var control = new GameObject("bgm").AddComponent<AudioControl>();
        control.Volume = 1;
        if (pause)
            control.Pause(3);
        else
            control.Stop(3);
        // After 30 steps of the 3-second fade the volume must lie strictly between 0.1 and 0.9;
        // after 100 steps in all it must be exactly 0, for Pause and Stop alike.
        EngineLoop.Steps(30);
        Assert.InRange(control.audioSource.volume, 0.1f, 0.9f);
        EngineLoop.Steps(70);
        Assert.Equal(0f, control.audioSource.volume);
    }

    [Fact]
    public void DeviceInfoGivesTheMemorySizeForRam()
    {
        Assert.Equal(SystemInfo.systemMemorySize.ToString(), DeviceMgr.GetDeviceInfo(DeviceMgr.PhoneTag.RAM));
        Assert.Equal("", DeviceMgr.GetDeviceInfo(DeviceMgr.PhoneTag.ROM));
    }

    [Theory]
    [InlineData(4)] // Fly
    public void EntityFallsBackToIdleAfterOneSecond(int state)
    {
        var entity = new GameObject("EntityA").AddComponent<EntityA>();
        Assert.Equal(1, entity.fsm.curState.id);
        entity.fsm.ChangeState(state);
        // After 29 steps the entity is still in the new state; 3 more steps (32 in all) pass the
        // one-second limit, and it is back in state 1 with lastState holding the state it left.
        EngineLoop.Steps(29);
        Assert.Equal(state, entity.fsm.curState.id);
        EngineLoop.Steps(3);
        Assert.Equal(1, entity.fsm.curState.id);
        Assert.Equal(state, entity.fsm.lastState.id);
    }

    [Theory]
    [InlineData("你是个笨蛋吧", true, "你是个**吧")]
    [InlineData("You IDIOT!", true, "You *****!")]
    [InlineData("a fool", true, "a ****")]
    [InlineData("你好 friend", false, "你好 friend")]
    [InlineData("你个傻笨蛋", true, "你个傻**")] // 傻 starts 傻瓜, 笨蛋 starts inside it
    public void BadWordsAreFoundAndMasked(string text, bool bad, string filtered)
    {
        BadWordFilter.LoadBadWords();
        // Each masked character becomes one '*': "IDIOT" is matched regardless of case and gives
        // five, and a two-character word gives two.
        Assert.Equal(bad, BadWordFilter.Check(text));
        Assert.Equal(filtered, BadWordFilter.Filter(text));
    }

    [Fact]
    public void ResMgrPoolsRecyclesAndReleasesCopies()
    {
        const string path = "Prefabs/Audio Source";
        var a = ResMgr.I.LoadGoSync(path);
        var b = ResMgr.I.LoadGoSync(path);
        Assert.NotSame(a, b);
        Assert.True(a.activeSelf && b.activeSelf && a.GetComponent<AudioSource>() != null);
        // Recycling deactivates the copy, and the next load returns that same object, active
        // again.
        ResMgr.I.RecoveryToPool(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, ResMgr.I.LoadGoSync(path));
        Assert.True(a.activeSelf);
        ResMgr.I.Release(path);
        // After Release both copies compare equal to null, but only once the engine loop has
        // stepped.
        EngineLoop.Step();
        Assert.True(a == null && b == null);

        // two loads of one path not yet loaded, at the same time: both get it
        var got = new List<GameObject>();
        // Both coroutines ask for the asset before either load has finished; after 3 steps each
        // callback must have received a non-null object.
        ResMgr.I.StartCoroutine(ResMgr.I.LoadAssetAsync<GameObject>("Player/Capsule1", got.Add));
        ResMgr.I.StartCoroutine(ResMgr.I.LoadAssetAsync<GameObject>("Player/Capsule1", got.Add));
        EngineLoop.Steps(3);
        ResMgr.I.Release("Player/Capsule1");
        Assert.Equal(2, got.Count(o => o != null));
    }
}
