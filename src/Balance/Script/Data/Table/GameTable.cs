/*
 * Reads one config table from a Resources JSON array into a list, then finds rows by predicate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Tools
{
    // 一张配置表：Resources 下 path + 表名 的 json 数组
    public class GameTable<T>
    {
        public List<T> _list = new List<T>();

        public void Load(string path)
        {
            // Path and type name are joined with no separator, so "Table/" with TableMap gives
            // "Table/TableMap".
            TextAsset asset = Resources.Load<TextAsset>(path + typeof(T).Name);
            _list = JsonConvert.DeserializeObject<List<T>>(asset.text);
        }

        public T Get(Predicate<T> match)
        {
            return _list.Find(match);
        }

        public int GetIndex(Predicate<T> match)
        {
            return _list.FindIndex(match);
        }
    }
}
