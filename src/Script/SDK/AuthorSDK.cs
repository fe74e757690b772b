/*
 * Implements real-name registration and play-time limits. It keeps an AuthorData record in
 * BStorage holding the phone number, name, ID number, user type and online times. Login,
 * ResigterAccount and Verification move the player through phone registration and identity checks,
 * opening UI screens or calling EnterGame, which logs in only when no time limit applies. Update
 * accumulates total and same-day online time, saves every five seconds and recomputes the limit
 * while none is active, announcing changes through BEventMgr. Saving and per-frame tracking are
 * skipped when GameCfg.OpenCertification is false.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PelbeRio
{
    public class AuthorSDK : BMonoSingleton<AuthorSDK>
    {
        /// <summary>
        /// Seconds between automatic saves in Update.
        /// </summary>
        private readonly float SaveTime = 5f;
        /// <summary>
        /// Zone code passed to the SMS calls.
        /// </summary>
        private string zone = "86";
        private string tempCode = "";
        private AuthorData _data;
        private float _timer;
        /// <summary>
        /// Set only by Update and Verification, and read by EnterGame and LimitType.
        /// </summary>
        private AutherLimitType curLimitType;
        /// <summary>
        /// Set once CheckPopAuthentication has shown the prompt, so the prompt appears at most once
        /// per instance.
        /// </summary>
        private bool _popAuthentication;

        /// <summary>
        /// Allowed two-digit prefixes for ID numbers, separated by 'x'. CheckIDCard18 looks up the
        /// number's first two digits here.
        /// </summary>
        string _IDAddress = "11x22x35x44x53x12x23x36x45x54x13x31x37x46x61x14x32x41x50x62x15x33x42x51x63x21x34x43x52x64x65x71x81x82x91";
        
        public float OnlineTime
        {
            get
            {
                if (_data != null)
                {
                    return _data.onlineTime;
                }

                return 0;
            }
        }

        public AutherLimitType LimitType
        {
            get
            {
                return curLimitType;
            }
        }

        public override void Awake()
        {
            base.Awake();
            _timer = SaveTime;
            ParseData();
        }

        /// <summary>
        /// Resets the record in memory only. Nothing is stored until SaveData runs, and
        /// curLimitType keeps its value.
        /// </summary>
        public void Clear()
        {
            if (_data != null)
            {
                _data.lastLoginTime = DateTime.Now;
                _data.userType = UserType.None;
                _data.onlineTime = 0f;
                _data.todayOnlineTime = 0f;
                _data.telNum = "";
                _data.userName = "";
                _data.userIDCard = "";
            }
        }

        void ParseData()
        {
            // Loads the stored record. When none exists, a fresh one is created and saved, and
            // that save only persists when OpenCertification is on.
            _data = BSingleton<BStorage>.I.getObject<AuthorData>(LocalKey.AuthorKey);
            if (_data == null)
            {
                _data = new AuthorData
                {
                    lastLoginTime = System.DateTime.Now,
                    userType = UserType.None,
                    onlineTime = 0,
                    todayOnlineTime = 0
                };
                SaveData();
            }
        }


        public bool HasAuthentication()
        {
            return _data != null && _data.userType != UserType.None;
        }

        public bool IsAdult()
        {
            return _data != null && _data.userType == UserType.Adult;
        }

        public bool Verification(string name, string IDCard)
        {
            if (string.IsNullOrEmpty(name))
            {
                UIUtil.ShowTip("名字不能为空");
                return false;
            }
            if (string.IsNullOrEmpty(IDCard))
            {
                UIUtil.ShowTip("身份证号不能为空");
                return false;
            }
            if (!CheckName(name))
            {
                return false;
            }
            if (!CheckIDCard18(IDCard))
            {
                UIUtil.ShowTip("请输入正确的身份证号码");
                return false;
            }
            // Positions 6 to 13 hold the birth date as yyyyMMdd. Inserting at 6 before 4 keeps the
            // indexes valid: yyyyMMdd becomes yyyyMM-dd, then yyyy-MM-dd.
            string birthday = IDCard.Substring(6, 8).Insert(6, "-").Insert(4, "-");
            DateTime time = new DateTime();
            if (!DateTime.TryParse(birthday, out time))
            {
                UIUtil.ShowTip("请输入正确的身份证号码");
                return false;
            }
            // Reloads the record from storage before writing to it, so in-memory changes not yet
            // saved, such as recent online time, are replaced by the stored copy.
            ParseData();
            // Computes age in whole years: subtract the birth year, then subtract one more if this
            // year's birthday has not arrived yet.
            int age = DateTime.Now.Year - time.Year;
            if (DateTime.Now < time.AddYears(age))
            {
                age--;
            }
            _data.userType = GetTypeByAge(age);
            _data.userName = name;
            _data.userIDCard = IDCard;
            SaveData();
            UIUtil.ShowTip("认证成功");
            // Recomputes the limit at once, because Update only re-evaluates it while no limit is
            // active.
            curLimitType = CheckTimeLimit();
            BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.AuthenticationSuccess);
            return true;
        }

        /// <summary>
        /// Age bands are: 18 and over is Adult, 17 is Young, 9 to 16 is Teen, and 8 or under is
        /// Child.
        /// </summary>
        UserType GetTypeByAge(int age)
        {
            UserType type = UserType.None;
            if (age >= 18)
            {
                type = UserType.Adult;
            }
            else if (age > 16)
            {
                type = UserType.Young;
            }
            else if (age > 8)
            {
                type = UserType.Teen;
            }
            else
            {
                type = UserType.Child;
            }
            return type;
        }

        public bool IsMobilePhone(string input)
        {
            // Matches eleven digits: a 1, then one of 3, 4, 5, 7 or 8, then nine more digits.
            Regex regex = new Regex("^1[34578]\\d{9}$");
            return regex.IsMatch(input);
        }

        bool CheckName(string name)
        {
            if (!IsCN(name))
            {
                UIUtil.ShowTip("请输入真实名字");
                return false;
            }

            return true;
        }

        private bool IsCN(string strInput)
        {
            // Accepts two to four characters, all in the CJK range U+4E00 to U+9FA5; spaces or
            // other scripts fail.
            Regex reg = new Regex(@"^[\u4e00-\u9fa5]{2,4}$");
            return (reg.IsMatch(strInput));
        }

        bool CheckIDCard18(string IDCard)
        {
            if (IDCard.Length != 18)
            {
                BLog.Log("请输入正确的身份证号长度");
                return false;
            }
            long n = 0;
            // The first 17 characters must parse as a number of at least 10^16, so the first digit
            // cannot be 0. The whole string must also parse after x and X become 0, so only the
            // last character may be x.
            if (long.TryParse(IDCard.Remove(17), out n) == false
                || n < Math.Pow(10, 16) || long.TryParse(IDCard.Replace('x', '0').Replace('X', '0'), out n) == false)
            {
                BLog.Log("数字验证失败");
                return false;
            }
            // IndexOf searches the whole string, but because the prefix is two digits and entries
            // are split by 'x', any hit is a full entry.
            if (_IDAddress.IndexOf(IDCard.Remove(2)) == -1)
            {
                BLog.Log("省份验证失败");
                return false;
            }
            string birth = IDCard.Substring(6, 8).Insert(6, "-").Insert(4, "-");
            DateTime time = new DateTime();
            if (DateTime.TryParse(birth, out time) == false)
            {
                BLog.Log("生日日期验证失败");
                return false;
            }
            string[] arrVarifyCode = ("1,0,x,9,8,7,6,5,4,3,2").Split(',');
            string[] Wi = "7,9,10,5,8,4,2,1,6,3,7,9,10,5,8,4,2".Split(',');
            char[] Ai = IDCard.Remove(17).ToCharArray();
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                // Each of the first 17 digits is multiplied by its weight and the products are
                // summed. The remainder mod 11 indexes arrVarifyCode: for example, a sum of 200
                // leaves 2, so the 18th character must be x or X.
                sum += int.Parse(Wi[i]) * int.Parse(Ai[i].ToString());
            }
            int y = -1;
            Math.DivRem(sum, 11, out y);
            // ToLower lets an uppercase X match the table's x.
            if (arrVarifyCode[y] != IDCard.Substring(17, 1).ToLower())
            {
                BLog.Log("校验码验证失败");
                return false;
            }
            return true;
        }

        public void SaveData()
        {
            // With certification off nothing is written, so the record never persists.
            if (GameCfg.OpenCertification)
            {
                BSingleton<BStorage>.I.setObject(LocalKey.AuthorKey, _data);
            }
        }

        void Update()
        {
            if (_data != null && GameCfg.OpenCertification)
            {
                // The daily counter resets when the stored login date differs from today;
                // lastLoginTime moves to now only at that point.
                if (_data.lastLoginTime.Date != DateTime.Now.Date)
                {
                    _data.todayOnlineTime = 0;
                    _data.lastLoginTime = DateTime.Now;
                }

                _timer -= Time.deltaTime;
                _data.onlineTime += Time.deltaTime;
                _data.todayOnlineTime += Time.deltaTime;
                if (_timer <= 0)
                {
                    SaveData();
                    _timer = SaveTime;
                }

                // Limits are only raised here. Once curLimitType is not None, Update stops
                // checking, and only Verification recomputes it.
                if (curLimitType == AutherLimitType.None)
                {
                    AutherLimitType newType = CheckTimeLimit();
                    if (curLimitType != newType)
                    {
                        curLimitType = newType;
                        BLog.Log("当前限制类型：" + newType);
                        // Listeners are told only when the limit changes from None to something
                        // else.
                        BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.TimeLimitEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Guests are limited by total online time or, failing that, by the 22:00 to 08:00 window.
        /// Authenticated minors are limited by that window first, then by today's online time.
        /// Adults are never limited.
        /// </summary>
        AutherLimitType CheckTimeLimit()
        {
            AutherLimitType limitType = AutherLimitType.None;
            if (!HasAuthentication())
            {
                // Guests are measured by the all-time onlineTime, not the daily total.
                if (_data.onlineTime >= GameCfg.VisitorTime)
                {
                    BLog.Log("未实名认证，累计在线时长已达到一小时");
                    limitType = AutherLimitType.VisitorLimit;
                }
                else
                {
                    int hour = DateTime.Now.Hour;
                    if (hour >= 22 || hour < 8)
                    {
                        BLog.Log("未实名在晚上22点到早上8点之前不能进入游戏");
                        limitType = AutherLimitType.UnadultNightLimit;
                    }
                }
            }
            else if (!IsAdult())
            {
                int hour = DateTime.Now.Hour;
                if (hour >= 22 || hour < 8)
                {
                    BLog.Log("未成年在晚上22点到早上8点之前不能进入游戏");
                    limitType = AutherLimitType.UnadultNightLimit;
                }
                else if (_data.todayOnlineTime >= GameCfg.UnadultTime)
                {
                    BLog.Log("未成年，当日在线时长已达到1.5小时");
                    limitType = AutherLimitType.UnadultTimeLimit;
                }
            }
            return limitType;
        }

        /// <param name="isVisitor">true:游客模式 false:实名认证模式</param>
        public void Login(bool isVisitor)
        {
            // A guest login enters directly if the player is already verified, otherwise it shows
            // the verification prompt. A phone login first requires a stored number, then
            // verification, and passes true to the prompt.
            if (isVisitor)
            {
                if (HasAuthentication())
                {
                    BLog.Log("已经实名认证，直接进入游戏");
                    this.EnterGame();
                }
                else
                {
                    //弹出 防沉迷认证界面
                    UIUtil.ShowUI(UIId.AuthenticationTip);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_data.telNum))
                {
                    BLog.Log("尚未注册账号，弹出 手机注册界面");
                    UIUtil.ShowUI(UIId.PhoneRegisterUI);
                }
                else
                {
                    if (HasAuthentication())
                    {
                        this.EnterGame();
                    }
                    else
                    {
                        UIUtil.ShowUI(UIId.AuthenticationTip, true);
                    }
                }
            }
        }

        /// <summary>
        /// 开始游戏
        /// </summary>
        public void EnterGame()
        {
            // Logs in only when the last computed limit is None; otherwise the time-limit popup is
            // shown.
            if (curLimitType == AutherLimitType.None)
            {
                //进入游戏
                NetUtils.AccountLogin("");
            }
            else
            {
                //弹出 防沉迷界面
                UIUtil.ShowUI(UIId.TimeLimitPop);
            }
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        public void GetPhoneCode(string phone)
        {
            // Results come back through onComplete and onError, which only forward the action code
            // as event data.
            Sms.SmsSdk.GetCode(zone, phone, onComplete, onError);
        }

        /// <summary>
        /// 验证手机验证码
        /// </summary>
        public void CommitPhoneCode(string phone, string code)
        {
            Sms.SmsSdk.CommitCode(zone, phone, code, onComplete, onError);
        }

        /// <summary>
        /// Only the number's format is checked here before it is stored and saved.
        /// </summary>
        public void ResigterAccount(string telNumber)
        {
            if (!IsMobilePhone(telNumber))
            {
                UIUtil.ShowTip("请输入正确的手机号");
                return;
            }
            _data.telNum = telNumber;
            SaveData();
            BLog.Log("手机号注册成功");
            if (HasAuthentication())
            {
                this.EnterGame();
            }
            else
            {
                UIUtil.ShowUI(UIId.AuthenticationTip, true);
            }
        }

        /// <summary>
        /// 检查是否弹出认证界面
        /// </summary>
        public void CheckPopAuthentication()
        {
            // 如果已经认证过 或者 已经弹出过认证界面 或者 没有注册
            if (HasAuthentication() || _popAuthentication || string.IsNullOrEmpty(_data.telNum))
            {
                return;
            }
            // Marking the flag before showing the prompt keeps it to one appearance even if this
            // is called again while the prompt is open.
            _popAuthentication = true;
            UIUtil.ShowUI(UIId.AuthenticationTip);
        }

        public void onComplete(int action, object resp)
        {
            // The SMS action code is sent as the payload, so listeners receive it through
            // Dispatch(data).
            BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.PhoneRegisterSuccess, action);
        }

        public void onError(int action, object resp)
        {
            BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.PhoneRegisterFailed, action);
        }

        /// <summary>
        /// Formats seconds as HH:MM:SS. Negative input becomes 0 and the float is rounded to whole
        /// seconds by Convert.ToInt32, so 3725 gives 01:02:05, 125 gives 00:02:05 and 5 gives
        /// 00:00:05.
        /// </summary>
        public static string sec_to_hms(float duration)
        {
            duration = duration > 0 ? duration : 0;
            TimeSpan timeSpan = new TimeSpan(0, 0, Convert.ToInt32(duration));
            string str = "";
            // TimeSpan.Hours excludes whole days, so 90000 seconds (one day and one hour) shows as
            // 01:00:00.
            if (timeSpan.Hours > 0)
            {
                str = string.Format("{0:00}", timeSpan.Hours) + ":" + string.Format("{0:00}", timeSpan.Minutes) + ":" + string.Format("{0:00}", timeSpan.Seconds);
            }
            if (timeSpan.Hours == 0 && timeSpan.Minutes > 0)
            {
                str = "00" + ":" + string.Format("{0:00}", timeSpan.Minutes) + ":" + string.Format("{0:00}", timeSpan.Seconds);
            }
            if (timeSpan.Hours == 0 && timeSpan.Minutes == 0)
            {
                str = "00" + ":" + "00" + ":" + string.Format("{0:00}", timeSpan.Seconds);
            }
            return str;
        }
    }
}
