/*
 * A generic finite state machine in which states, keyed by an integer id, drive an owner of type
 * T. A state subclass sets its id before AddState, overrides the enter, exit and update hooks, and
 * sets isOver to ask for a transition. FSM.Update ticks the current state. If that state is over
 * and GetDefaultNext returns true, Update switches to the returned id. ChangeState exits the old
 * state, records it as lastState and enters the new one with the given data.
 */
namespace PelbeRio
{
    public abstract class FSMState<T>
    {
        public int id { get; protected set; }
        public FSM<T> fsm { get; private set; }

        public bool isOver { get; protected set; }

        public FSMState(FSM<T> _fsm)
        {
            this.fsm = _fsm;
            // The id starts at 0, so a subclass must set its own id before AddState, which keys
            // states by it.
            this.id = 0;
            this.isOver = false;
        }

        public T owner
        {
            get { return this.fsm.owner; }

        }

        public void Enter(object data)
        {
            // Resetting isOver means a state re-entered after finishing does not immediately
            // trigger its default transition again.
            this.isOver = false;
            this.OnEnter(data);
        }

        public virtual void OnEnter(object data) { }

        public virtual void OnExit() { }

        public virtual void OnUpdate(float deltaTime) { }


        /// <summary>
        /// 结束了，进行默认跳转
        /// </summary>
        public virtual bool GetDefaultNext(out int id, out object enterData)
        {
            // By default this returns false, so a finished state stays current unless a subclass
            // supplies a next id.
            id = 0;
            enterData = null;
            return false;
        }
    }
}

namespace PelbeRio
{
    /// <summary>
    /// 有限状态机，状态按 id 注册
    /// </summary>
    public class FSM<T>
    {
        public T owner { get; private set; }
        public FSMState<T> curState { get; private set; }
        public FSMState<T> lastState { get; private set; }

        private System.Collections.Generic.Dictionary<int, FSMState<T>> _states = new System.Collections.Generic.Dictionary<int, FSMState<T>>();

        public FSM(T _owner)
        {
            this.owner = _owner;
        }

        public void AddState(FSMState<T> state)
        {
            // The indexer assignment means a state added with an id already in use replaces the
            // earlier one.
            _states[state.id] = state;
        }

        /// <summary>
        /// 切换状态：退出当前状态，进入新状态
        /// </summary>
        public void ChangeState(int id, object data = null)
        {
            // The lookup happens before OnExit, so an unknown id throws KeyNotFoundException with
            // the current state still in place and not exited.
            FSMState<T> next = _states[id];
            if (curState != null)
            {
                curState.OnExit();
            }
            lastState = curState;
            curState = next;
            curState.Enter(data);
        }

        public void Update(float deltaTime)
        {
            if (curState == null)
            {
                return;
            }
            curState.OnUpdate(deltaTime);
            int id;
            object data;
            // isOver is checked after OnUpdate, so a state that finishes during this tick
            // transitions in the same Update. For example, if GetDefaultNext yields id 2 and some
            // data, the call is ChangeState(2, data).
            if (curState.isOver && curState.GetDefaultNext(out id, out data))
            {
                ChangeState(id, data);
            }
        }
    }
}
