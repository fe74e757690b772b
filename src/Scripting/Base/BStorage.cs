/*
 * Wraps PlayerPrefs as a singleton store for ints, bools, strings and JSON-serialized objects.
 * Every setter calls PlayerPrefs.Save straight away, so a write is flushed before the call returns
 * instead of waiting for the application to quit.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace PelbeRio
{
    /// <summary>
    /// 本地存储，基于PlayerPrefs，对象以json保存
    /// </summary>
    public class BStorage : BSingleton<BStorage>
    {
        public int getInt(string key, int def = 0)
        {
            return PlayerPrefs.GetInt(key, def);
        }

        public void setInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public bool getBool(string key)
        {
            // A key that was never set reads as 0, and so as false.
            return getInt(key) != 0;
        }

        public void setBool(string key, bool value)
        {
            setInt(key, value ? 1 : 0);
        }

        public string getString(string key, string def = "")
        {
            return PlayerPrefs.GetString(key, def);
        }

        public void setString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public T getObject<T>(string key)
        {
            string json = getString(key);
            // A missing key yields the string default, so an object that was never saved comes
            // back as default(T), which is null for classes.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }

        public void setObject(string key, object value)
        {
            setString(key, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// 清除所有本地数据（同全新安装）
        /// </summary>
        public void clear()
        {
            // Removes every PlayerPrefs key of the app, including keys not written through this
            // class.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
