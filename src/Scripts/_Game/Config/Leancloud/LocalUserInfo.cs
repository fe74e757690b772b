using System;
using UnityEngine;

public class LocalUserInfo
{
    /// <summary>
    /// 注册时间
    /// </summary>
    public DateTime RegisterTime { set; get; }

    /// <summary>
    /// 上一次登录时间
    /// </summary>
    public DateTime LoginTime { set; get; }

    /// <summary>
    /// 登录的次数
    /// </summary>
    public int LoginCount { set; get; }

    /// <summary>
    /// 累计登录天数
    /// </summary>
    public int LoginDayNum { set; get; }

    /// <summary>
    /// 玩家名字
    /// </summary>
    public string RoleName { set; get; }

    public long Gold { set; get; }

    public long Diamond { set; get; }

    public string Extra { set; get; }
}
