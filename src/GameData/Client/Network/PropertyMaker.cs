/*
 * Collects pending property changes and sends them to the client in one sync message. Property
 * types below 3 are kept once each as plain strings, and a later value overwrites an earlier one.
 * Other types are appended every time as JSON that leaves out null fields. Send clears the list
 * after delivering it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PropertyMaker
{
    public List<PropInfo> _datas = new List<PropInfo>();


    public bool IsDirty {
        get {
            return _datas.Count > 0;
        }
    }


    public void AddProp<T>(PropertyType tp, T v) {
        // Example: adding type 1 twice leaves one entry holding the second value, while adding
        // type 5 twice leaves two entries.
        if ((int)tp < 3) {
            PropInfo target = _datas.Find(t => t.propType == tp);
            if (target == null) {
                target = new PropInfo();
                target.propType = tp;
                target.value = v.ToString();
                _datas.Add(target);
            } else {
                target.value = v.ToString();
            }
        } else {
            PropInfo tar = new PropInfo();
            tar.propType = tp;
            tar.value = JsonConvert.SerializeObject(v, new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore
            });
            _datas.Add(tar);
        }
    }
    

    public bool IsEmpty() {
        return _datas.Count <= 0;
    }

    public void Clear() {
        _datas.Clear();
    }


    public void Send(LocalUser role) {
        if (_datas.Count > 0) {
            role.SendMessage(GameEvent.NetPropChange, new S2CSyncProperty { list = _datas });
            Clear();
        }
    }
}
