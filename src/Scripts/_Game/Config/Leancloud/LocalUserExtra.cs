/*
 * Holds the per-user components keyed by type name and passes load, default, login and
 * client-export calls on to each of them. ParseFromString reads a JSON object whose keys are
 * component names, and ToJson writes the dictionary back in the same shape. GainReward and
 * PushUserMessage turn currency and item changes into property updates plus log entries held by
 * CompMessage, which LocalUser later sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRio;
using Table;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LocalUserExtra
{
    private LocalUser _userData;

    /// <summary>
    /// Keys are the component class names, which also serve as the JSON keys of the save.
    /// </summary>
    private  Dictionary<string, IUserComp> _comps;

    public LocalUserExtra(LocalUser user)
    {
        _userData = user;
        _comps = new Dictionary<string, IUserComp>();
        
        //组件注册
        RegisterComp<CompBattle>();
        RegisterComp<CompCity>();
        RegisterComp<CompReward>();
        RegisterComp<CompUpgrade>();
        RegisterComp<CompBag>();
        RegisterComp<CompMonster>();
        RegisterComp<CompMessage>();
        RegisterComp<CompOffline>();
        RegisterComp<CompShop>();
        RegisterComp<CompEgg>();
        RegisterComp<CompGuide>();
    }

    public void ParseFromString(string data)
    {
        // Empty data, data that is not a JSON object, and an empty object all fall back to
        // defaults for every component.
        if (string.IsNullOrEmpty(data))
        {
            SetDefaultData();
            return;
        }

        var jobj = JsonConvert.DeserializeObject(data);
        if (jobj == null)
        {
            SetDefaultData();
            return;
        }

        var realObj = jobj as JObject;
        if (realObj == null || realObj.Count <= 0)
        {
            SetDefaultData();
            return;
        }

        var isNextVersion = BSingleton<BStorage>.I.getBool(LocalKey.VERSION_1_0_8);
        // Defaults are applied first, so components missing from the save keep their defaults;
        // keys that match no registered name are skipped.
        SetDefaultData();//存档中没有的组件保持默认数据
        foreach (var item in realObj)
        {
            var key = item.Key;
            var value = item.Value.ToString();
            IUserComp comp;
            _comps.TryGetValue(key, out comp);
            
            if (comp != null)
            {
                comp.Parse(this._userData, value);
                // The version flag is read once before the loop. Until the flag is stored, each
                // parsed component gets SetNewVersion right after Parse, so the upgrade step runs
                // once per device storage. The flag is stored even when no key matched.
                if (!isNextVersion)
                {
                    comp.SetNewVersion();
                }
            }
        }

        BSingleton<BStorage>.I.setBool(LocalKey.VERSION_1_0_8, true);
    }

    public void SetDefaultData()
    {
        foreach (var item in _comps)
        {
            item.Value.SetDefaultData(_userData);
        }
    }

    public void LoginRefresh()
    {
        foreach (var item in _comps)
        {
            item.Value.FreshOnLogin(_userData);
        }
    }

    public void RegisterComp<T>() where T : IUserComp, new()
    {
        Type type = typeof(T);
        // Registering the same type again replaces the earlier instance.
        _comps[type.Name] = new T();
    }

    public T GetComp<T>() where T : IUserComp
    {
        Type type = typeof(T);
        // The dictionary indexer throws if the type was never registered.
        return (T) (_comps[type.Name]);
    }

    public void GainReward(int tp, int v, int c, string reason, DataChangeReason dataReason = DataChangeReason.NONE, int reasonEtcId = 0)
    {
        switch (tp)
        {
            case BasicType.GOLD:
                _userData.ChangedProperty<int>(PropertyType.Gold, v, reason);
                // Logs the change together with the new total, cast to int.
                PushUserMessage(PropertyType.Gold, dataReason, 0, v, (int) _userData._info.Gold, reasonEtcId);
                break;
            case BasicType.DIAMOND:
                _userData.ChangedProperty<int>(PropertyType.Diamond, v, reason);
                PushUserMessage(PropertyType.Diamond, dataReason, 0, v, (int) _userData._info.Diamond, reasonEtcId);
                break;
            case BasicType.ITEM:
                var comp = this.GetComp<CompBag>();
                // Items are logged only when AddItem reports a positive count, with the added
                // count and the new stack size; unhandled reward types change nothing.
                var added = comp.AddItem(v, c);
                if (added > 0)
                {
                    _userData.ChangedProperty<UserExtraInfo>(PropertyType.Tool, comp.GetClientInfo());
                    PushUserMessage(PropertyType.Tool, dataReason, v, added, comp.GetItem(v).num, reasonEtcId);
                }

                break;
        }
    }

    public void PushUserMessage(PropertyType tp, DataChangeReason rsn,int eId, int chgV,int curV,int rsnEtc = 0,string etc = "")
    {
        var comp = this.GetComp<CompMessage>();
        if (comp == null)
        {
            return;
        }
        DataMsgInfo info = new DataMsgInfo()
        {
            proType = tp,
            reason = (int)rsn,
            etcId = eId,
            changeV = chgV,
            currentV = curV,
            reasonEtc = rsnEtc,
            extra = etc,
        };
        comp.Add(info);
    }

    public List<DataMsgInfo> GetExtraMessageList()
    {
        var comp = this.GetComp<CompMessage>();
        if (comp == null)
        {
            return null;
        }
        return comp.GetMsgListSend(_userData);
    }

    #region Parse

    public string ToJson()
    {
        if (_comps == null)
        {
            return "";
        }
        JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
        jsonSetting.NullValueHandling = NullValueHandling.Ignore;
        // Serializes the whole dictionary, so each key holds that component's public state.
        return JsonConvert.SerializeObject(_comps, jsonSetting);
    }

    public UserExtraInfo ToClient()
    {
        UserExtraInfo ret = new UserExtraInfo();
        // All components write into the same object, each setting its own fields.
        foreach (var item in _comps)
        {
            item.Value.ParseToClient(_userData, ref ret);
        }

        return ret;
    }

    #endregion
}
