namespace PelbeRio
{
    /// <summary>
    /// 非MonoBehavior脚本的基类。
    /// </summary>
    public class NoneMonoScript
    {
        /// <summary>
        /// 构造方法，调用Init进行初始化
        /// </summary>
        public NoneMonoScript() {	Init ();	}

        /// <summary>
        /// 构造时的初始化函数，供子类调用。
        /// </summary>
        protected virtual void Init() {}
    }
}
