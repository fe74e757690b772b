/*
 * Keeps reusable copies of one model GameObject under one parent. _items holds every instance made
 * by Create, in use or idle, while _idles holds only those ready to hand out: Get pops one or
 * creates a new one, and Recovery pushes it back. Release destroys all instances and empties both
 * collections, so the pool can be filled again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// GameObject 对象池，一个资源路径一个池子
    /// </summary>
    public class BPool
    {
        private string _path;
        private GameObject _model;
        private Transform _parent;
        private List<BPoolable> _items = new List<BPoolable>();    //所有实例
        private Stack<BPoolable> _idles = new Stack<BPoolable>();  //空闲实例

        public BPool(string path, GameObject model, Transform parent)
        {
            _path = path;
            _model = model;
            _parent = parent;
        }

        public GameObject Get()
        {
            BPoolable item = _idles.Count > 0 ? _idles.Pop() : Create();
            item.gameObject.SetActive(true);
            return item.gameObject;
        }

        /// <summary>
        /// 预创建实例，直到池子里有 count 个
        /// </summary>
        public void Preload(int count)
        {
            // Counts every instance, in use or idle: with 3 handed out, none idle and count 5,
            // only 2 new idle ones are made.
            while (_items.Count < count)
            {
                BPoolable item = Create();
                item.gameObject.SetActive(false);
                _idles.Push(item);
            }
        }

        public void Recovery(BPoolable item)
        {
            item.gameObject.SetActive(false);
            // Passing false keeps the item's local position, rotation and scale values as they are
            // under the new parent.
            item.transform.SetParent(_parent, false);
            _idles.Push(item);
        }

        /// <summary>
        /// 销毁所有实例
        /// </summary>
        public void Release()
        {
            foreach (var item in _items)
            {
                // Unity's null check is also true for an instance destroyed elsewhere, so such an
                // instance is skipped.
                if (item != null)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }
            _items.Clear();
            _idles.Clear();
        }

        BPoolable Create()
        {
            GameObject go = GameObject.Instantiate(_model);
            go.transform.SetParent(_parent, false);
            // A model that already carries BPoolable keeps that component; otherwise one is added
            // so the instance can carry its pool path.
            BPoolable item = go.GetComponent<BPoolable>();
            if (item == null)
            {
                item = go.AddComponent<BPoolable>();
            }
            item.path = _path;
            _items.Add(item);
            return item;
        }
    }
}
