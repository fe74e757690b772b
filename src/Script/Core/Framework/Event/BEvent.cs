/*
 * Holds the callbacks registered for one target object, as a no-argument delegate and a
 * one-argument delegate, and invokes both on Dispatch. BEventData bundles an event type name with
 * an optional payload and a flag saying whether a parameter is present.
 */
namespace PelbeRio
{
    public class BEventBridge
    {
        public object _target;

        private BEventCallback0 _callback0;
        private BEventCallback1 _callback1;

        public BEventBridge(object target)
        {
            this._target = target;
        }

        public void Add(BEventCallback0 callback)
        {
            // Removing before adding prevents duplicate registration, so calling Add twice still
            // makes Dispatch invoke the callback once.
            this._callback0 -= callback;
            this._callback0 += callback;
        }

        public void Remove(BEventCallback0 callback)
        {
            this._callback0 -= callback;
        }

        public void Add(BEventCallback1 callback)
        {
            this._callback1 -= callback;
            this._callback1 += callback;
        }

        public void Remove(BEventCallback1 callback)
        {
            this._callback1 -= callback;
        }

        /// <summary>
        /// 触发回调
        /// </summary>
        public void Dispatch()
        {
            // No-argument callbacks run first, then one-argument callbacks receive null.
            this._callback0?.Invoke();
            this._callback1?.Invoke(null);
        }

        public void Dispatch(object data)
        {
            this._callback0?.Invoke();
            this._callback1?.Invoke(data);
        }

        /// <summary>
        /// 清空内容
        /// </summary>
        public void Clear()
        {
            // After Clear, Dispatch invokes nothing and the target reference is released.
            this._callback1 = null;
            this._callback0 = null;
            this._target = null;
        }
    }

    /// <summary>
    /// 事件数据
    /// </summary>
    public struct BEventData
    {
        public string _eventType;
        public object _data;
        public bool _hasParam;

        public BEventData(bool _hasParam, string _eventType, object _data = null)
        {
            this._hasParam = _hasParam;
            this._eventType = _eventType;
            this._data = _data;
        }
    }
}
