/*
 * Builds a state machine owned by this behaviour in Awake, adds three states, switches to state 1,
 * and then ticks the machine every frame with Time.deltaTime.
 */
using PelbeRio;
using UnityEngine;

/// <summary>
/// 状态机示例的实体：待机、漂浮、滑行
/// </summary>
public class EntityA : MonoBehaviour
{
    public FSM<EntityA> fsm { get; private set; }

    void Awake()
    {
        fsm = new FSM<EntityA>(this);
        fsm.AddState(new EntityAStateIdle(fsm));
        fsm.AddState(new EntityAStateFly(fsm));
        fsm.AddState(new EntityAStateSlide(fsm));
        fsm.ChangeState(1);
    }

    void Update()
    {
        fsm.Update(Time.deltaTime);
    }
}
