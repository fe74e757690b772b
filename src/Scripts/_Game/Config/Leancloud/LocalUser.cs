/*
 * Represents one player's save: base fields in LocalUserInfo plus component data in
 * LocalUserExtra, serialized together as JSON with the components nested as a string in Extra.
 * Property changes made during play collect in _dirtyDatas, and SendPropChange sends them along
 * with the accumulated message log. Login updates the counters and runs each component's login
 * refresh, then drops the pending changes.
 */
using System;
using PelbeRio;
using UnityEngine;
using Newtonsoft.Json;

public class LocalUser
{
    public string _account;
    public LocalUserInfo _info;
    public LocalUserExtra _extra;
    
    public PropertyMaker _dirtyDatas = new PropertyMaker();

    #region Init

    /// <summary>
    /// Any failure reading the save discards it entirely and starts a new default profile, which
    /// also logs the register event and creates the role.
    /// </summary>
    public LocalUser(string name, string content)
    {
        _account = name;
        //监测是否需要重新生成存档内容
        if (string.IsNullOrEmpty(content))
        {
            //生成玩家初始存档
            InitDefaultData(name);
            return;
        }

        try
        {
            _info = JsonConvert.DeserializeObject<LocalUserInfo>(content);
            _extra = new LocalUserExtra(this);
            _extra.ParseFromString(_info.Extra);
        }
        catch (Exception e)
        {
            BLog.Log(e.Message);
            InitDefaultData(name);
        }
        
    }

    public void InitDefaultData(string name)
    {
        BMonoSingleton<SdkMgr>.I.LogEvent(RecordEvent.RegisterUser);

        _info = new LocalUserInfo();
        _info.RoleName = name;
        _info.RegisterTime = DateTime.Now;
        _info.LoginTime = DateTime.Now;
        _info.LoginDayNum = 1;
        _info.LoginCount = 0;
        _info.Gold = 0;
        _info.Diamond = 0;
        _info.Extra = "";

        _extra = new LocalUserExtra(this);
        _extra.SetDefaultData();

        BSingleton<QuickMgr>.I.CreateRole();
        BSingleton<BStorage>.I.setInt(LocalKey.CONTROL_KEY,(int)ControlMode.SingleTouch);
    }

    #endregion
    
    public string toJson()
    {
        // Extra must be rebuilt first, or the saved string would still hold the component data
        // from the last load.
        _info.Extra = _extra.ToJson();
        JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
        jsonSetting.NullValueHandling = NullValueHandling.Ignore;
        return JsonConvert.SerializeObject(_info,jsonSetting);
    }

    public void Login()
    {
        _info.LoginCount++;
        SetLastLoginTime(DateTime.Now);
        //刷新登陆数据
        _extra.LoginRefresh();
        // Changes made by the login refreshes are cleared here rather than sent.
        if (_dirtyDatas.IsDirty)
        {
            _dirtyDatas.Clear();
        }
    }

    public void SetLastLoginTime(DateTime lastLoginTime)
    {
        // Compares against the stored login time before it is overwritten; if the order were
        // swapped, a new day would never be counted.
        if (!Util.IsSameDay(DateTime.Now, _info.LoginTime))
        {
            _info.LoginDayNum++;
        }
        _info.LoginTime = lastLoginTime;
    }

    public void ChangeNick(string nick)
    {
        _info.RoleName = nick;
    }

    public void ChangedProperty<T>(PropertyType tp, T v, string reason = "")
    {
        // Null values are ignored; reference types such as UserExtraInfo also pass through here.
        if (v == null)
        {
            return;
        }

        switch (tp)
        {
            case PropertyType.Gold:
                // Gold and diamond treat v as a change parsed from its text, so it must be an
                // integer type. The dirty set receives the new total, not the change, while other
                // property types store v itself.
                _info.Gold = Util.ValueChangeLimit(_info.Gold, long.Parse(v.ToString()), Int64.MaxValue);
                _dirtyDatas.AddProp(tp, _info.Gold);
                break;
            case PropertyType.Diamond:
                _info.Diamond = Util.ValueChangeLimit(_info.Diamond, long.Parse(v.ToString()), Int64.MaxValue);
                _dirtyDatas.AddProp(tp, _info.Diamond);
                break;
            default:
                _dirtyDatas.AddProp(tp, v);
                break;
        }
    }

    public void SendPropChange()
    {
        //变更
        if (_dirtyDatas.IsDirty)
        {
            _dirtyDatas.Send(this);
        }

        //差值日志
        var list = _extra.GetExtraMessageList();
        if (list != null && list.Count > 0)
        {
            var announceMsg = new S2CUserMsgAnnounce();
            announceMsg.list = list;
            SendMessage(GameEvent.NetMsgAnnounce, announceMsg);
        }
    }

    public UserBaseInfo ParseToUserInfo()
    {
        return new UserBaseInfo()
        {
            name = _info.RoleName,
            gold = _info.Gold,
            diamond = _info.Diamond,
            loginDay = _info.LoginDayNum
        };
    }

    #region S2C

    public void SendMessage(string title, NetMessageBase message)
    {
        BSingleton<BEventMgr>.I.dispatchEvent(title, message.ToString());
    }

    #endregion
}
