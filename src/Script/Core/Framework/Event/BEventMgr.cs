/*
 * Routes string-named events to callbacks grouped by listener object. For each event type it keeps
 * a list of BEventBridge instances, one per target, and each bridge holds that target's callbacks.
 * Dispatching only queues an event; delivery happens when Update runs, which moves everything
 * queued so far into a working queue and drains it, calling each bridge with or without a payload.
 * Events dispatched from inside a callback wait for the next Update. Listeners can be removed per
 * callback, per type and target, per target across all types, or all at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelbeRio
{
    public class BEventMgr : BSingleton<BEventMgr>
    {
        #region 持续事件
        /// <summary>
        /// 存储事件字典
        /// </summary>
        private Dictionary<string, List<BEventBridge>> _eventBridges;
        /// <summary>
        /// 存储事件，事件队列中的事件
        /// </summary>
        private Queue<BEventData> _events;
        /// <summary>
        /// 即将进入的事件
        /// </summary>
        private Queue<BEventData> _newEvents;
        #endregion

        /// <summary>
        /// Creates the three collections on first run and leaves existing ones untouched if called
        /// again.
        /// </summary>
        protected override void Init()
        {
            if (this._events == null)
            {
                this._events = new Queue<BEventData>();
            }
            if (this._newEvents == null)
            {
                this._newEvents = new Queue<BEventData>();
            }
            if (this._eventBridges == null)
            {
                this._eventBridges = new Dictionary<string, List<BEventBridge>>();
            }
        }

        /// <summary>
        /// 增加事件方法
        /// </summary>
        /// <param name="strType">事件类型</param>
        public void addEvent(string strType, object target, BEventCallback0 callback)
        {
            // Null or empty types and null targets throw, so every stored bridge has a target.
            if (string.IsNullOrEmpty(strType))
            {
                throw new Exception("event type can not be null");
            }
            if (target == null)
            {
                throw new Exception("event target can not be null");
            }
            // Targets are compared by reference, so a type holds at most one bridge per target,
            // and repeated calls add further callbacks to that bridge.
            List<BEventBridge> bridges = null;
            BEventBridge bridge = null;
            if (this._eventBridges.TryGetValue(strType, out bridges))
            {
                for (int i = 0; i < bridges.Count; i++)
                {
                    if (bridges[i]._target == target)
                    {
                        bridge = bridges[i];
                        break;
                    }
                }
            }
            else
            {
                bridges = new List<BEventBridge>();
                // Type lists are deleted only by removeAllEvent(); other removals can leave an
                // empty list under its key.
                this._eventBridges.Add(strType, bridges);
            }

            if (bridge == null)
            {
                bridge = new BEventBridge(target);
                bridges.Add(bridge);
            }
            bridge.Add(callback);
        }

        /// <summary>
        /// 增加事件方法
        /// </summary>
        /// <param name="strType">事件类型</param>
        public void addEvent(string strType, object target, BEventCallback1 callback)
        {
            // Uses the same lookup as the BEventCallback0 overload, for callbacks that receive the
            // dispatched data.
            if (string.IsNullOrEmpty(strType))
            {
                throw new Exception("event type can not be null");
            }
            if (target == null)
            {
                throw new Exception("event target can not be null");
            }
            List<BEventBridge> bridges = null;
            BEventBridge bridge = null;
            if (this._eventBridges.TryGetValue(strType, out bridges))
            {
                for (int i = 0; i < bridges.Count; i++)
                {
                    if (bridges[i]._target == target)
                    {
                        bridge = bridges[i];
                        break;
                    }
                }
            }
            else
            {
                bridges = new List<BEventBridge>();
                this._eventBridges.Add(strType, bridges);
            }
            if (bridge == null)
            {
                bridge = new BEventBridge(target);
                bridges.Add(bridge);
            }
            bridge.Add(callback);
        }

        /// <summary>
        /// 移除事件（所有相关事件）
        /// </summary>
        public void removeEvent(object target)
        {
            if (target == null)
            {
                return;
            }
            this.removeAllEvent(target);
        }

        /// <summary>
        /// 移除目标的同类型事件
        /// </summary>
        public void removeEvent(string strType, object target)
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            List<BEventBridge> bridges = null;
            if (this._eventBridges.TryGetValue(strType, out bridges))
            {
                // Clears and detaches this target's single bridge for the type; other types keep
                // their bridges for the same target.
                int rmIndex = -1;
                for (int i = 0; i < bridges.Count; ++i)
                {
                    if (bridges[i]._target == target)
                    {
                        bridges[i].Clear();
                        rmIndex = i;
                        break;
                    }
                }
                if (rmIndex >= 0)
                {
                    bridges.RemoveAt(rmIndex);
                }
            }
        }

        /// <summary>
        /// 移除目标的同类型事件
        /// </summary>
        public void removeEvent(string strType, object target, BEventCallback0 callback)
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            List<BEventBridge> bridges = null;
            if (this._eventBridges.TryGetValue(strType, out bridges))
            {
                for (int i = 0; i < bridges.Count; i++)
                {
                    if (bridges[i]._target == target)
                    {
                        // Removes just this callback. The bridge stays in the list even if it ends
                        // up empty.
                        bridges[i].Remove(callback);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 移除目标的同类型事件
        /// </summary>
        public void removeEvent(string strType, object target, BEventCallback1 callback)
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            List<BEventBridge> bridges = null;
            if (this._eventBridges.TryGetValue(strType, out bridges))
            {
                for (int i = 0; i < bridges.Count; i++)
                {
                    if (bridges[i]._target == target)
                    {
                        bridges[i].Remove(callback);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 移除目标的所有事件
        /// </summary>
        public void removeAllEvent(object target)
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0 || target == null)
            {
                return;
            }
            foreach (var item in this._eventBridges.Values)
            {
                int rmIndex = -1;
                // Each list holds at most one bridge per target, so stopping at the first match
                // removes all of the target's callbacks for that type.
                for (int i = 0; i < item.Count; ++i)
                {
                    if (item[i]._target == target)
                    {
                        item[i].Clear();
                        rmIndex = i;
                        break;
                    }
                }
                if (rmIndex >= 0)
                {
                    item.RemoveAt(rmIndex);
                }
            }
        }

        /// <summary>
        /// 移除所有事件
        /// </summary>
        public void removeAllEvent()
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            // Clears every bridge before dropping the lists and the dictionary, so no bridge keeps
            // its callbacks.
            foreach (List<BEventBridge> value in this._eventBridges.Values)
            {
                foreach (BEventBridge item in value)
                {
                    item.Clear();
                }
                value.Clear();
            }
            this._eventBridges.Clear();
        }

        /// <summary>
        /// 事件分发
        /// </summary>
        public void dispatchEvent(string strType)
        {
            // Events are dropped when no type is registered at all. If any listener of any type
            // exists, the event is queued even if this type has none.
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            this._newEvents.Enqueue(new BEventData(false, strType, null));
        }

        /// <summary>
        /// 事件分发
        /// </summary>
        public void dispatchEvent(string strType, object data)
        {
            if (this._eventBridges == null || this._eventBridges.Count == 0)
            {
                return;
            }
            // _hasParam is true even when data is null, which makes Update call Dispatch(data)
            // instead of Dispatch().
            this._newEvents.Enqueue(new BEventData(true, strType, data));
        }

        /// <summary>
        /// Nothing reaches listeners until this method runs.
        /// </summary>
        public void Update()
        {
            if (_newEvents == null || _newEvents.Count == 0)
            {
                return;
            }
            // Moving the incoming queue first means callbacks that dispatch new events add to
            // _newEvents, which this call does not drain, so those events wait for the next
            // Update.
            while (_newEvents.Count > 0)
            {
                this._events.Enqueue(this._newEvents.Dequeue());
            }
            BEventData data;
            List<BEventBridge> bridges = null;

            while (this._events.Count > 0)
            {
                data = this._events.Dequeue();
                // Events whose type has no list are discarded.
                if (this._eventBridges.TryGetValue(data._eventType, out bridges) && bridges != null)
                {
                    if (data._hasParam == true)
                    {
                        // Iterating over a copy lets callbacks add or remove listeners without
                        // breaking the loop; such changes take effect from the next event.
                        foreach (var item in bridges.ToArray())
                        {
                            item.Dispatch(data._data);
                        }
                    }
                    else
                    {
                        foreach (var item in bridges.ToArray())
                        {
                            item.Dispatch();
                        }
                    }
                }
            }
        }
    }
}
