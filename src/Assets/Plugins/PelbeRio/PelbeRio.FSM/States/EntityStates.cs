/*
 * Defines the states of an EntityA finite state machine: a base that tracks time spent in the
 * current state, plus idle, fly and slide states, each identified by a numeric id. Fly and Slide
 * flag themselves over after more than one second. Each then names Idle (id 1) as its default next
 * state.
 */
using PelbeRio;

public abstract class EntityAStateBase : FSMState<EntityA>
{
    /// <summary>
    /// Seconds accumulated since the last reset; Fly and Slide reset it in their own OnEnter.
    /// </summary>
    public float elapsed { get; protected set; }

    public EntityAStateBase(FSM<EntityA> _fsm) : base(_fsm)
    {
        id = 0;
        elapsed = 0.0f;
    }

    public override void OnEnter(object data)
    {
        elapsed = 0f;
    }

    public override void OnUpdate(float deltaTime)
    {
        // Sums the frame deltas passed in. An override of OnUpdate must call base to keep this
        // running, as Fly and Slide do.
        elapsed += deltaTime;
    }

    public virtual void OnAnimationEnd(string name)
    {
        UnityEngine.Debug.Log("OnAnimationEnd");
    }
}

/// <summary>
/// 待机状态
/// </summary>
public class EntityAStateIdle : EntityAStateBase
{
    public EntityAStateIdle(FSM<EntityA> _fsm) : base(_fsm)
    {
        id = 1;
    }

    public override void OnEnter(object data)
    {
        UnityEngine.Debug.Log($"EntityA Enter Idle {data ?? "null"} time:{UnityEngine.Time.time} from state {(fsm.lastState != null ? fsm.lastState.id : 0)}");
    }

    public override void OnExit()
    {
        UnityEngine.Debug.Log($"EntityA Exit Idle time:{UnityEngine.Time.time}");
    }
}

/// <summary>
/// 漂浮状态
/// </summary>
public class EntityAStateFly : EntityAStateBase
{
    public EntityAStateFly(FSM<EntityA> _fsm) : base(_fsm)
    {
        id = 4;
    }

    public override void OnEnter(object data)
    {
        elapsed = 0;
        UnityEngine.Debug.Log($"EntityA Enter Fly {data ?? "null"} time:{UnityEngine.Time.time}");
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        // The test is strictly greater than one second. At a steady 0.016 s per frame, 62 frames
        // give 0.992 and the 63rd gives 1.008, which sets isOver.
        if (elapsed > 1f)
        {
            isOver = true;
        }
    }

    public override void OnExit()
    {
        UnityEngine.Debug.Log($"EntityA Exit Fly time:{UnityEngine.Time.time}");
    }

    public override bool GetDefaultNext(out int id, out object enterData)
    {
        // Id 1 is the Idle state defined in this file. Null is passed as its enter data.
        id = 1;
        enterData = null;
        return true;
    }
}

/// <summary>
/// 滑行状态
/// </summary>
public class EntityAStateSlide : EntityAStateBase
{
    public EntityAStateSlide(FSM<EntityA> _fsm) : base(_fsm)
    {
        id = 5;
    }

    public override void OnEnter(object data)
    {
        elapsed = 0;
        UnityEngine.Debug.Log($"EntityA Enter Slide {data ?? "null"} time:{UnityEngine.Time.time}");
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (elapsed > 1f)
        {
            isOver = true;
        }
    }

    public override void OnExit()
    {
        UnityEngine.Debug.Log($"EntityA Exit Slide time:{UnityEngine.Time.time}");
    }

    public override bool GetDefaultNext(out int id, out object enterData)
    {
        id = 1;
        enterData = null;
        return true;
    }
}
