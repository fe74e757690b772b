using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using FairyGUI;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;

// Real-name check and play-time limits, phone sign-up, debug and GM tools, test scenes, hot update, touch dispatch.
// The real-name windows sit behind GameCfg.OpenCertification (off): they run in-process, the game's scene made here,
// AuthorSDK's calls standing where LoadingUI would make them.
public class ToolsTests : IDisposable
{
    readonly string dir = PlayerRun.NewDataDir();
    readonly TextWriter stdout = Console.Out;
    readonly StringWriter log = new StringWriter();
    bool game;

    public ToolsTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineLoop.Reset();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        if (game)
        {
            BSingleton<UIManager>.I.HideAllUI();
            EngineLoop.Steps(30);
        }
        Console.SetOut(stdout);
        SetHour(-1);
        Directory.Delete(dir, true);
    }

    void StartGame()
    {
        game = true;
        new GameObject("MainLoop").AddComponent<MainLoop>();
        EngineLoop.Steps(60);
    }

    static void Click(string path)
    {
        Assert.True(UIDriver.Click(path), path);
        EngineLoop.Steps(15);
    }

    static void Type(string path, string text) => Assert.True(UIDriver.Type(path, text), path);

    // the local clock shows this hour (a whole-hour time zone); -1 puts the zone back
    static void SetHour(int hour)
    {
        int off = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
        off = off > 12 ? off - 24 : off;
        Environment.SetEnvironmentVariable("TZ", hour < 0 ? null : off == 0 ? "Etc/UTC" : "Etc/GMT" + (off > 0 ? "-" : "+") + Math.Abs(off));
        TimeZoneInfo.ClearCachedData();
    }

    // an ID number (region 110105) of someone born in the year that makes this age, with its check digit
    static string Id(int age)
    {
        string id = "110105" + (DateTime.Now.Year - age) + "0615" + "001";
        int[] w = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        return id + "10X98765432"[id.Select((c, i) => (c - '0') * w[i]).Sum() % 11];
    }

    static void StoreAuthor(float online, float today) =>
        BStorage.I.setObject(LocalKey.AuthorKey, new AuthorData { lastLoginTime = DateTime.Now, onlineTime = online, todayOnlineTime = today });

    static object Private(string name, object value = null)
    {
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        MethodInfo method = typeof(AuthorSDK).GetMethod(name, flags);
        if (method != null)
            return method.Invoke(AuthorSDK.I, null);
        FieldInfo field = typeof(AuthorSDK).GetField(name, flags);
        if (value != null)
            field.SetValue(AuthorSDK.I, value);
        return field.GetValue(AuthorSDK.I);
    }

    // what AuthorSDK.Update does each frame with the switch on: the time checks, kept as the current limit
    static AutherLimitType CheckLimits() => (AutherLimitType)Private("curLimitType", Private("CheckTimeLimit"));

    static void Run(IEnumerator routine)
    {
        bool done = false;
        IEnumerator Wrap() { yield return routine; done = true; }
        ResUpdate.I.StartCoroutine(Wrap());
        for (int i = 0; i < 500 && !done; i++)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done);
    }

    [Fact]
    public void VisitorGoesOnWithTheTimeLeftAndVerificationTakesOnlyAValidId()
    {
        StartGame();
        AuthorSDK.I.Login(true);
        EngineLoop.Steps(15);
        Assert.Contains("txt_left_time [Text] \"游客体验剩余时间：01:00:00\"", UIDriver.Dump());
        Click("AuthenticationTip/RegisterPop/btn_cancel");
        Assert.Contains("用户登录成功：账号:default_accout", log.ToString());
        Assert.Contains("MainUI [Window]", UIDriver.Dump());

        ((GComponent)UIDriver.Find("MainUI")).GetController("author").selectedIndex = 1; // as MainUI.CheckAuthor with the switch on
        EngineLoop.Step();
        Assert.Contains("btn_author [Button:AuthenticationBtn] \"01:00:00\"", UIDriver.Dump());
        Click("MainUI/btn_author");
        Type("AuthenticationUI/n6", "王小明");
        Type("AuthenticationUI/n7", Id(30).Remove(17) + "0");
        Click("AuthenticationUI/RegisterPop/btn_register");
        Assert.Contains("\"请输入正确的身份证号码\"", UIDriver.Dump());
        Type("AuthenticationUI/n7", Id(30));
        Click("AuthenticationUI/RegisterPop/btn_register");
        Assert.Contains("\"认证成功\"", UIDriver.Dump());
        Assert.DoesNotContain("AuthenticationUI [Window]", UIDriver.Dump());
        Assert.True(AuthorSDK.I.IsAdult());
        AuthorSDK.I.Login(true);
        Assert.Contains("已经实名认证，直接进入游戏", log.ToString());
    }

    [Theory]
    [InlineData(12, 3600f, 0f, 0, "未实名账号受限", "已经超过1小时", "btn_ok", "AuthenticationUI")]
    [InlineData(23, 0f, 0f, 0, "未实名账号受限", "由于您的账号未进行实名，暂时不能进入游戏", "btn_ok", "AuthenticationUI")]
    [InlineData(12, 0f, 5400f, 15, "未成年人受限", "已经超过1.5小时", "btn_ok", "LoadingUI")]
    [InlineData(23, 0f, 0f, 15, "未成年人受限", "暂时不能进入游戏，根据防沉迷规则", "btn_cancal", "LoadingUI")]
    public void LimitsBringUpTimeLimitPopWhoseButtonsLeadOn(int hour, float online, float today, int age, string title, string desc, string button, string next)
    {
        SetHour(hour);
        StoreAuthor(online, today);
        StartGame();
        if (age > 0)
            Assert.True(AuthorSDK.I.Verification("张三", Id(age)));
        else
            CheckLimits();
        AuthorSDK.I.EnterGame();
        EngineLoop.Steps(15);
        string ui = UIDriver.Dump();
        Assert.Contains("TimeLimitPop [Window] type=" + (age > 0 ? "minor" : "visitor"), ui);
        Assert.Contains("title [Text] \"" + title + "\"", ui);
        Assert.Contains(desc, ui);
        Click("TimeLimitPop/" + button);
        EngineLoop.Steps(30);
        Assert.Contains(next + " [Window]", UIDriver.Dump());
        Assert.DoesNotContain("用户登录成功", log.ToString());
    }

    [Fact]
    public void VisitorWithTheHourUsedUpIsKeptOut()
    {
        StoreAuthor(3600f, 0f);
        StartGame();
        AuthorSDK.I.Login(true);
        EngineLoop.Steps(15);
        Assert.Contains("txt_left_time [Text] \"游客体验剩余时间：00:00:00\"", UIDriver.Dump());
        Click("AuthenticationTip/RegisterPop/btn_close");
        Assert.Contains("\"未实名认证，体验时间不足\"", UIDriver.Dump());
        Assert.DoesNotContain("用户登录成功", log.ToString());
    }

    [Fact]
    public void PhoneSignUpSendsACodeWaitsToResendAndGoesOnToLogin()
    {
        StartGame();
        AuthorSDK.I.Login(false);
        EngineLoop.Steps(15);
        Type("PhoneRegisterUI/n4", "23800138000");
        Click("PhoneRegisterUI/btn_send");
        Assert.Contains("\"请输入正确的手机号\"", UIDriver.Dump());
        Type("PhoneRegisterUI/n4", "13800138000");
        Click("PhoneRegisterUI/btn_send");
        string ui = UIDriver.Dump();
        Assert.Contains("PhoneRegisterUI [Window] timer=wait", ui);
        Assert.Contains("btn_send [Button] grayed", ui);
        Assert.Contains("txt_timer [Text] \"59 s\"", ui);
        Type("PhoneRegisterUI/n5", "x");
        Click("PhoneRegisterUI/RegisterPop/btn_register");
        Assert.Contains("[Sms] commit code for 86 13800138000: wrong code", log.ToString());
        EngineLoop.Steps(60 * 30);
        Assert.Contains("PhoneRegisterUI [Window] timer=send", UIDriver.Dump());
        Click("PhoneRegisterUI/btn_send");
        string code = Regex.Matches(log.ToString(), @"\[Sms\] code for 86 13800138000: (\d+)").Last().Groups[1].Value;
        Type("PhoneRegisterUI/n5", code);
        Click("PhoneRegisterUI/RegisterPop/btn_register");
        Assert.Contains("手机号注册成功", log.ToString());
        Assert.DoesNotContain("PhoneRegisterUI [Window]", UIDriver.Dump());
        Click("AuthenticationTip/RegisterPop/btn_register");
        Type("AuthenticationUI/n6", "王小明");
        Type("AuthenticationUI/n7", Id(30));
        Click("AuthenticationUI/RegisterPop/btn_register");
        EngineLoop.Steps(30);
        Assert.Contains("用户登录成功", log.ToString());
        Assert.Contains("MainUI [Window]", UIDriver.Dump());
    }

    [Theory]
    [InlineData("张三", "11010519491231002X", UserType.Adult)]
    [InlineData("欧阳娜娜", "11010519491231002x", UserType.Adult)]
    [InlineData("张三", "110105194912310021", UserType.None)] // check digit
    [InlineData("张三", "990105194912310023", UserType.None)] // region
    [InlineData("张三", "110105194913310021", UserType.None)] // month 13
    [InlineData("张三", "110105194902300020", UserType.None)] // 30 February
    [InlineData("张三", "1101051949123100", UserType.None)]
    [InlineData("Tom", "11010519491231002X", UserType.None)]
    [InlineData("张", "11010519491231002X", UserType.None)]
    [InlineData("欧阳娜娜娜", "11010519491231002X", UserType.None)]
    [InlineData("张三", "19", UserType.Adult)]
    [InlineData("张三", "18", UserType.Young)]
    [InlineData("张三", "17", UserType.Young)]
    [InlineData("张三", "16", UserType.Teen)]
    [InlineData("张三", "9", UserType.Teen)]
    [InlineData("张三", "8", UserType.Child)]
    public void IdNumberIsCheckedAndItsBirthYearSetsTheAgeBand(string name, string id, UserType band)
    {
        id = id.Length < 3 ? Id(int.Parse(id)) : id;
        Assert.Equal(band != UserType.None, AuthorSDK.I.Verification(name, id));
        Assert.Equal(band, ((AuthorData)Private("_data")).userType);
        Assert.Equal(band == UserType.Adult, AuthorSDK.I.IsAdult());
    }

    [Theory]
    [InlineData(21, 3599f, 0f, 0, AutherLimitType.None)]
    [InlineData(21, 3600f, 0f, 0, AutherLimitType.VisitorLimit)]
    [InlineData(22, 0f, 0f, 0, AutherLimitType.UnadultNightLimit)]
    [InlineData(7, 0f, 0f, 0, AutherLimitType.UnadultNightLimit)]
    [InlineData(8, 0f, 0f, 0, AutherLimitType.None)]
    [InlineData(23, 99999f, 99999f, 30, AutherLimitType.None)]
    [InlineData(22, 0f, 0f, 17, AutherLimitType.UnadultNightLimit)]
    [InlineData(7, 0f, 0f, 8, AutherLimitType.UnadultNightLimit)]
    [InlineData(8, 0f, 5399f, 17, AutherLimitType.None)]
    [InlineData(21, 0f, 5400f, 8, AutherLimitType.UnadultTimeLimit)]
    public void LimitsFollowTheHoursAndThePlayTime(int hour, float online, float today, int age, AutherLimitType limit)
    {
        SetHour(hour);
        StoreAuthor(online, today);
        if (age > 0)
            Assert.True(AuthorSDK.I.Verification("张三", Id(age)));
        Assert.Equal(limit, age > 0 ? AuthorSDK.I.LimitType : CheckLimits());
    }

    const string Unlock = "click MainUI/top_node/btn_setting\nframes 20\n";

    static string Taps(string path, int n) => string.Concat(Enumerable.Repeat("click " + path + "\n", n));

    [Fact]
    public void TapsUnlockDebugWhoseGmCommandsWorkAndWhoseToggleAndClearingLeadBackToLogin()
    {
        string[] gm = { "addGold 500", "addGem 30", "addItem 3001 5", "openAllCity", "openAllEgg", "openAllItem", "openAllMonster" };
        string first = PlayerRun.Run(PlayerRun.Login + Unlock + Taps("SettingUI", 20) + Taps("MainUI/top_node/node/btn_gold", 19) + "ui\n"
            + Taps("MainUI/top_node/node/btn_gold", 1) + "ui\nclick DebugSwitch\nframes 20\n"
            + string.Concat(gm.Select(c => "type DebugUI/gm/txt_input " + c + "\nclick DebugUI/gm/btn_send\nframes 3\n"))
            + "ui\nclick DebugUI/debugOptions/list/InputAccount\nclick DebugUI/btn_back_login\nframes 40\nui\n"
            + "type LoadingUI/txt_input tester\nclick LoadingUI/btn_start\nframes 40\nui\n", dir);
        string[] dumps = first.Split("> ui");
        Assert.DoesNotContain("DebugSwitch", dumps[1]);
        Assert.Contains("DebugSwitch [Button]", dumps[2]);
        foreach (string c in gm)
            Assert.Contains("\"[ " + c + " ] 操作成功\"", dumps[3]);
        Assert.Contains("btn_gold [Button] \"500\"", dumps[3]);
        Assert.Contains("Debug 设置 InputAccount 状态 True", first);
        Assert.Contains("LoadingUI [Window] visible=account", dumps[4]);
        Assert.Contains("用户登录成功：账号:tester,登录天数:1,金币:0", dumps[4]);
        Assert.Contains("MainUI [Window]", dumps[5]);

        var strings = JObject.Parse(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")))["string"];
        var save = JObject.Parse((string)strings[LocalKey.DATA_KEY + "guest"]);
        var extra = JObject.Parse((string)save["Extra"]);
        Assert.Equal((500, 30), ((int)save["Gold"], (int)save["Diamond"]));
        var tables = DataCache.Init();
        while (tables.MoveNext()) { }
        foreach (var (comp, list, ids) in new[] { ("CompCity", "cityOwns", DataCache.GetTable<TableMap>().Select(t => t.id)),
            ("CompEgg", "eggList", DataCache.GetTable<TableEgg>().Select(t => t.id)), ("CompMonster", "monsterOwns", DataCache.GetTable<TableMonster>().Select(t => t.id)),
            ("CompBag", "items", DataCache.GetTable<TableItem>().Select(t => t.id)) })
            Assert.Equal(ids.OrderBy(i => i), extra[comp][list].Select(o => (int)o["id"]).OrderBy(i => i));
        Assert.Equal(6, (int)extra["CompBag"]["items"].First(o => (int)o["id"] == 3001)["num"]);

        string second = PlayerRun.Run("frames 60\nui\nclick LoadingUI/btn_start\nframes 40\n" + Unlock + Taps("SettingUI", 20)
            + Taps("MainUI/top_node/node/btn_gold", 20) + "click DebugSwitch\nframes 20\nui\nclick DebugUI/btn_clear_data\n"
            + "click DebugUI/btn_back_login\nframes 40\nui\nclick LoadingUI/btn_start\nframes 40\n", dir);
        dumps = second.Split("> ui");
        Assert.Contains("txt_input [Input] \"tester\"", dumps[1]);
        Assert.Contains("InputAccount [Button:DebugBoxButton] \"InputAccount\" selected", dumps[2]);
        Assert.Contains("LoadingUI [Window] visible=start", dumps[3]);
        Assert.Contains("用户登录成功：账号:guest,登录天数:1,金币:0,钻石0", dumps[3]);
    }

    [Theory]
    [InlineData("addGold 500", 0, "")]
    [InlineData("addGem 0", 1, "")]
    [InlineData("addGold x", 1, "")]
    [InlineData("addItem 3001 x", 0, "")]
    [InlineData("addItem", 3, "输入道具id为空")]
    [InlineData("addItem 99999 2", 2, "道具 99999 不存在")]
    [InlineData("openBattleWin", 1, "暂不支持，后续添加")]
    [InlineData("addgold 5", 1, "GM指令不存在")]
    [InlineData("", 3, "参数错误")]
    public void GmCommandsAreParsed(string command, int result, string error)
    {
        var tables = DataCache.Init();
        while (tables.MoveNext()) { }
        LocalData.ClearData(false);
        S2CGMResponse got = null;
        BEventMgr.I.addEvent(GameEvent.NetGMRep, this, d => got = Util.NetObjToClient<S2CGMResponse>(d));
        NetUtils.SendGM(command);
        BEventMgr.I.Update();
        BEventMgr.I.removeEvent(this);
        Assert.Equal((command, result, error), (got.gmMsg, got.result, got.errMsg));
    }

    [Fact]
    public void TestScenesPoolPrefabsPrintLogLinesAndCutTheInputToTenBytes()
    {
        string output = PlayerRun.Run("scene LoadExample,LogPrint,StringLimitCheck\nframes 10\nui\nwait 2.5\nui\nwait 2\n"
            + "type StringLimitCheck/inputField 龙的传说abcdef\ntype StringLimitCheck/inputField abc\nui\n");
        string[] dumps = output.Split("> ui");
        Assert.Contains("PelbeRio.ResMgr\n  Sphere2(Clone)\n  Capsule1(Clone)\n", dumps[1]);
        Assert.Contains("PelbeRio.ResMgr\n  Sphere2(Clone)\n  Capsule1(Clone) (inactive)\n", dumps[2]);
        Assert.Contains("PelbeRio.ResMgr\n  Sphere2(Clone)\n", dumps[3]);
        Assert.DoesNotContain("Capsule1", dumps[3]);
        Assert.Matches("logLabel \"\\\\nCopy file from path:.*sourceJsonInfo.json.*\\\\nstring limit = True\\\\nstring limit = False\"", dumps[3]);
        Assert.Contains("inputField \"abc\"", dumps[3]);
        Assert.Contains("> type StringLimitCheck/inputField 龙的传说abcdef\nstring limit = True", output);
    }

    [Fact]
    public void HotUpdateDownloadsWhatChangedChecksItsMd5AndRecordsIt()
    {
        var files = new Dictionary<string, string> { ["a.ab"] = "first", ["b.ab"] = "second" };
        var server = new HttpListener();
        var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        server.BeginGetContext(Serve, null);
        void Serve(IAsyncResult r)
        {
            if (!server.IsListening) return;
            var context = server.EndGetContext(r);
            server.BeginGetContext(Serve, null);
            byte[] body = Encoding.UTF8.GetBytes(files[context.Request.Url.AbsolutePath.Trim('/')]);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        List<ResUpdate.ResFileInfo> List() => files.Select(f => new ResUpdate.ResFileInfo(f.Key, "http://127.0.0.1:" + port + "/" + f.Key,
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(f.Value))).ToLower(), f.Value.Length)).ToList();
        try
        {
            float size = -1;
            Run(ResUpdate.I.CheckUpdateSize(List(), s => size = s));
            Assert.Equal(11, size);
            var progress = new List<string>();
            Run(ResUpdate.I.Download((p, text) => progress.Add(p + " " + text)));
            Assert.Equal(new[] { "50 正在更新资源文件...（1/2）", "100 正在更新资源文件...（2/2）" }, progress);
            Assert.False(ResUpdate.I.CheckHotFixDownList(List()));

            files["b.ab"] = "second, changed";
            Assert.True(ResUpdate.I.CheckHotFixDownList(List()));
            Run(ResUpdate.I.CheckUpdateSize(List(), s => size = s));
            Assert.Equal(15, size);
            Run(ResUpdate.I.Download(null));
            Assert.Equal("second, changed", File.ReadAllText(Path.Combine(dir, "b.ab")));
            Assert.Equal(List()[1].md5, ResRecord.CheckRecordFileTime("b.ab"));
            Assert.False(ResUpdate.I.CheckHotFixDownList(List()));
        }
        finally
        {
            server.Stop();
        }
    }

    class TouchPump : MonoBehaviour
    {
        void Update() => TouchManager.Update();
    }

    [Fact]
    public void TouchesReachTheHandlersOfTheirAreaByPriorityUntilOneSwallows()
    {
        var got = new List<string>();
        TouchDelegate Make(string name, int priority, float width, bool swallow)
        {
            var d = new TouchDelegate(1, priority) { swallow = swallow };
            d.setTouchArea(0, 0, width, Screen.height);
            d.setHandler(TouchHandlerType.OnTouchDown, t => got.Add(name + " down " + t.x));
            d.setHandler(TouchHandlerType.OnTouchMove, t => got.Add(name + " move " + t.deltaX));
            d.setHandler(TouchHandlerType.OnTouchUp, t => got.Add(name + " up " + t.x));
            return d;
        }
        var all = new[] { Make("late", 2, Screen.width, false), Make("whole", 1, Screen.width, false), Make("left", 0, 300, true) };
        new GameObject("touch").AddComponent<TouchPump>();
        try
        {
            foreach (float x in new[] { 100f, 120f, -1f, 500f, -1f })
            {
                if (x >= 0)
                    Input.Touch(x, 400);
                EngineLoop.Step();
            }
            Assert.Equal(new[] { "left down 100", "left move 20", "left up 120", "whole down 500", "late down 500", "whole up 500", "late up 500" }, got);
        }
        finally
        {
            foreach (var d in all)
                TouchManager.removeListener(d);
        }
    }
}
