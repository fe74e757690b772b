/*
 * Defines a routine that can be driven as an IEnumerator, with a status that controls iteration:
 * MoveNext keeps returning true until the status is Broken or Done.
 */
using System.Collections;

namespace PelbeRio
{
    public enum RoutineStatus
    {
        Unstart,            // 未开始
        Active,             // 执行中
        Broken,             // 被中断
        Done,               // 执行完毕
    }

    public class BlockRoutine : IEnumerator
    {
        public RoutineStatus status { get; private set; }

        public BlockRoutine()
        {
            this.status = RoutineStatus.Unstart;
        }

        public void Start()
        {
            this.status = RoutineStatus.Active;
        }

        public void Break()
        {
            // Only an Active routine can be broken; calling Break on an Unstart routine leaves it
            // Unstart.
            if (this.status == RoutineStatus.Active)
            {
                this.status = RoutineStatus.Broken;
            }
        }

        public virtual bool MoveNext()
        {
            // An Unstart routine also returns true here, so a runner keeps waiting on it even
            // before Start is called.
            if (this.status == RoutineStatus.Broken || this.status == RoutineStatus.Done)
            {
                return false;
            }

            return true;
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// Nothing in this class assigns Current, so it stays null unless an override supplies it.
        /// </summary>
        public virtual object Current { get; private set; }
    }
}
