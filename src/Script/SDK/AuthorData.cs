using System;

namespace PelbeRio
{
    /// <summary>
    /// 实名认证、防沉迷数据（BStorage 以json保存）
    /// </summary>
    public class AuthorData
    {
        public DateTime lastLoginTime;
        /// <summary>
        /// A new AuthorData starts as None, the unverified type.
        /// </summary>
        public UserType userType;
        public float onlineTime;        //累计在线时长
        public float todayOnlineTime;   //今日在线时长
        public string telNum;
        public string userName;
        public string userIDCard;
    }

    // 用户年龄类型
    public enum UserType
    {
        None = 0,   //未认证
        Adult,      //成年
        Young,      //17岁
        Teen,       //9-16岁
        Child,      //8岁及以下
    }

    // 防沉迷限制类型
    public enum AutherLimitType
    {
        None = 0,
        VisitorLimit,       //游客时长限制
        UnadultNightLimit,  //夜间限制
        UnadultTimeLimit,   //未成年每日时长限制
    }
}
