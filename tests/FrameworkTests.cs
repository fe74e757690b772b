using System;
using System.IO;
using PelbeRio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Framework pieces called directly: event bus, local storage, FSM example, bad word filter, resource pool.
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
        BEventMgr.I.addEvent("fw_evt", target, () => calls++);
        BEventMgr.I.addEvent("fw_evt", target, d => got = d);
        BEventMgr.I.dispatchEvent("fw_evt", 7);
        Assert.Equal(0, calls);
        BEventMgr.I.Update();
        Assert.Equal((1, 7), (calls, (int)got));
        BEventMgr.I.removeEvent(target);
        BEventMgr.I.dispatchEvent("fw_evt", 8);
        BEventMgr.I.Update();
        Assert.Equal((1, 7), (calls, (int)got));
    }

    [Theory]
    [InlineData(4)] // Fly
    public void EntityFallsBackToIdleAfterOneSecond(int state)
    {
        var entity = new GameObject("EntityA").AddComponent<EntityA>();
        Assert.Equal(1, entity.fsm.curState.id);
        entity.fsm.ChangeState(state);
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
    public void BadWordsAreFoundAndMasked(string text, bool bad, string filtered)
    {
        BadWordFilter.LoadBadWords();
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
        ResMgr.I.RecoveryToPool(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, ResMgr.I.LoadGoSync(path));
        Assert.True(a.activeSelf);
        ResMgr.I.Release(path);
        EngineLoop.Step();
        Assert.True(a == null && b == null);
    }
}
