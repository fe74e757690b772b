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
            this.id = 0;
            this.isOver = false;
        }

        public T owner
        {
            get { return this.fsm.owner; }

        }

        public void Enter(object data)
        {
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
            id = 0;
            enterData = null;
            return false;
        }
    }
}

namespace PelbeRio
{
    /// <summary>
    /// 有限状态机：状态只读它的 owner 和 lastState
    /// </summary>
    public class FSM<T>
    {
        public T owner { get; private set; }
        public FSMState<T> lastState { get; private set; }
    }
}
