/*
 * Tests the game's account checks, play limits, debug tools, hot update and touch dispatch, mostly
 * in this process: the field initializers give each test instance a fresh data folder and engine,
 * and the console is redirected into log so tests can search what the game printed. Tests needing
 * windows call StartGame, then click, type and read UI dumps through UIDriver, stepping frames
 * between. The debug and test-scene tests instead run the built player as a child process. Dispose
 * hides any windows, restores the console and time zone and deletes the folder.
 */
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
using System.Threading.Tasks;
using FairyGUI;
using Newtonsoft.Json.Linq;
using PelbeRio;
using Table;
using UnityEngine;
using Xunit;

// Real-name check and play-time limits, phone sign-up, debug and GM tools, test scenes, hot update, touch dispatch.
// The real-name windows sit behind GameCfg.OpenCertification (off): they run in-process, in the game's scene made
// here, AuthorSDK's calls standing where LoadingUI would make them.
public class ToolsTests : IDisposable
{
    /// <summary>
    /// Initializers run before the constructor, so each test instance gets its own folder,
    /// GAME_DATA_DIR pointing at it and a reset engine.
    /// </summary>
    readonly string dir = PlayerRun.InProcess();
    readonly TextWriter stdout = Console.Out;
    /// <summary>
    /// Holds all console output of the test, searched for the game's log lines.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    bool game;

    public ToolsTests()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        if (game)
            BSingleton<UIManager>.I.HideAllUI();
        EngineLoop.Steps(game ? 60 : 0);
        Console.SetOut(stdout);
        // Clears TZ so later tests see the machine's own zone.
        SetHour(-1);
        Directory.Delete(dir, true);
    }

    void StartGame()
    {
        game = true;
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>().orthographic = true;
        cam.AddComponent<AmplifyColorEffect>();
        new GameObject("MainLoop").AddComponent<MainLoop>();
        EngineLoop.Steps(60);
    }

    static string Ui => UIDriver.Dump();
    static void Type(string path, string text) => Assert.True(UIDriver.Type(path, text), path);
    static void Click(string path)
    {
        // Fails with the path as message; the 15 frames let the click's effects reach the next
        // dump.
        Assert.True(UIDriver.Click(path), path);
        EngineLoop.Steps(15);
    }

    // the local clock shows this hour (a whole-hour time zone); -1 puts the zone back
    static void SetHour(int hour)
    {
        // Hour difference from UTC folded into -12..11: local 21 at UTC 13 gives (8 + 36) % 24 -
        // 12 = 8; local 2 at UTC 20 gives (-18 + 36) % 24 - 12 = 6, and 20 + 6 wraps to 2.
        int off = ((hour - DateTime.UtcNow.Hour) % 24 + 36) % 24 - 12;
        // Etc/GMT names carry the reversed sign, so an offset of +8 becomes Etc/GMT-8.
        Environment.SetEnvironmentVariable("TZ", hour < 0 ? null : "Etc/GMT" + (off > 0 ? "-" : "+") + Math.Abs(off));
        TimeZoneInfo.ClearCachedData();
    }

    // an ID number (region 110105) of someone who turns this age today (or that many days later), with its check digit
    static string Id(int age, int days = 0)
    {
        // Region, birth date as yyyyMMdd and sequence 001 make 17 characters; days = 1 puts the
        // birthday tomorrow.
        string id = "110105" + DateTime.Today.AddYears(-age).AddDays(days).ToString("yyyyMMdd") + "001";
        // ISO 7064 MOD 11-2 weights, as used for 18-digit resident ID numbers.
        int[] w = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        // For 11010519491231002 the weighted sum is 167, and 167 % 11 = 2 picks X.
        return id + "10X98765432"[id.Select((c, i) => (c - '0') * w[i]).Sum() % 11];
    }

    /// <summary>
    /// Seeds the stored AuthorData with these online and today seconds and the last login set to
    /// now, so the limit checks start from them.
    /// </summary>
    static void StoreAuthor(float online, float today) =>
        BStorage.I.setObject(LocalKey.AuthorKey, new AuthorData { lastLoginTime = DateTime.Now, onlineTime = online, todayOnlineTime = today });

    internal const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    // what AuthorSDK.Update does each frame with the switch on: the time checks, kept as the current limit
    static AutherLimitType CheckLimits()
    {
        // Tests call this in place of a frame of Update, before EnterGame or an assert reads the
        // limit.
        object limit = typeof(AuthorSDK).GetMethod("CheckTimeLimit", Hidden).Invoke(AuthorSDK.I, null);
        typeof(AuthorSDK).GetField("curLimitType", Hidden).SetValue(AuthorSDK.I, limit);
        return (AutherLimitType)limit;
    }

    [Fact]
    public void VisitorGoesOnWithTheTimeLeftAndVerificationTakesOnlyAValidId()
    {
        StartGame();
        AuthorSDK.I.Login(true);
        EngineLoop.Steps(15);
        Assert.Contains("txt_left_time [Text] \"游客体验剩余时间：01:00:00\"", Ui);
        Click("AuthenticationTip/RegisterPop/btn_cancel");
        Assert.Contains("用户登录成功：账号:default_accout", log.ToString());
        Assert.Contains("MainUI [Window]", Ui);

        ((GComponent)UIDriver.Find("MainUI")).GetController("author").selectedIndex = 1; // as MainUI.CheckAuthor with the switch on
        EngineLoop.Step();
        Assert.Contains("btn_author [Button:AuthenticationBtn] \"01:00:00\"", Ui);
        Click("MainUI/btn_author");
        Type("AuthenticationUI/n6", "王小明");
        // Index 16 is the last digit of 001; raising it by one adds its weight 2 to the sum, so
        // the check character no longer fits.
        Type("AuthenticationUI/n7", Id(30).Remove(16, 1).Insert(16, "2"));
        Click("AuthenticationUI/RegisterPop/btn_register");
        Assert.Contains("\"请输入正确的身份证号码\"", Ui);
        Type("AuthenticationUI/n7", Id(30));
        Click("AuthenticationUI/RegisterPop/btn_register");
        Assert.Contains("\"认证成功\"", Ui);
        Assert.DoesNotContain("AuthenticationUI [Window]", Ui);
        AuthorSDK.I.Login(true);
        Assert.Contains("已经实名认证，直接进入游戏", log.ToString());
        Assert.DoesNotContain("[exception]", log.ToString());
    }

    /// <summary>
    /// At 12 with 3600 s online a visitor's hour is used up, and at 23 the missing real name stops
    /// a visitor; a 15-year-old is capped by 5400 s today at 12 and by the night rule at 23. No row
    /// reaches a login.
    /// </summary>
    [Theory]
    [InlineData(12, 3600f, 0f, 0, "未实名账号受限", "已经超过1小时", "btn_ok", "AuthenticationUI")]
    [InlineData(23, 0f, 0f, 0, "未实名账号受限", "由于您的账号未进行实名", "btn_ok", "AuthenticationUI")]
    [InlineData(12, 0f, 5400f, 15, "未成年人受限", "已经超过1.5小时", "btn_ok", "LoadingUI")]
    [InlineData(23, 0f, 0f, 15, "未成年人受限", "\"暂时不能进入游戏，根据防沉迷规则，在每日22:00", "btn_cancal", "LoadingUI")]
    public void LimitsBringUpTimeLimitPopWhoseButtonsLeadOn(int hour, float online, float today, int age, string title, string desc, string button, string next)
    {
        SetHour(hour);
        StoreAuthor(online, today);
        StartGame();
        // Verifying a minor sets the limit itself; a visitor's limit comes from CheckLimits.
        if (age > 0)
            Assert.True(AuthorSDK.I.Verification("张三", Id(age)));
        else
            CheckLimits();
        AuthorSDK.I.EnterGame();
        EngineLoop.Steps(15);
        Assert.Contains("TimeLimitPop [Window] type=" + (age > 0 ? "minor" : "visitor"), Ui);
        Assert.Contains("title [Text] \"" + title + "\"", Ui);
        Assert.Contains(desc, Ui);
        Click("TimeLimitPop/" + button);
        EngineLoop.Steps(30);
        Assert.Contains(next + " [Window]", Ui);
        Assert.DoesNotContain("用户登录成功", log.ToString());
    }

    [Fact]
    public void VisitorWithTheHourUsedUpIsKeptOut()
    {
        // The visitor hour is already used, so nothing is left.
        StoreAuthor(3600f, 0f);
        StartGame();
        AuthorSDK.I.Login(true);
        EngineLoop.Steps(15);
        Assert.Contains("txt_left_time [Text] \"游客体验剩余时间：00:00:00\"", Ui);
        // Closing the tip then keeps the player out instead of logging in.
        Click("AuthenticationTip/RegisterPop/btn_close");
        Assert.Contains("\"未实名认证，体验时间不足\"", Ui);
        Assert.DoesNotContain("用户登录成功", log.ToString());
    }

    [Fact]
    public void PhoneSignUpSendsACodeWaitsToResendAndGoesOnToLogin()
    {
        StartGame();
        AuthorSDK.I.Login(false);
        EngineLoop.Steps(15);
        // A number starting with 2 is refused before any code is sent.
        Type("PhoneRegisterUI/n4", "23800138000");
        Click("PhoneRegisterUI/btn_send");
        Assert.Contains("\"请输入正确的手机号\"", Ui);
        Type("PhoneRegisterUI/n4", "13800138000");
        Click("PhoneRegisterUI/btn_send");
        Assert.Matches("PhoneRegisterUI \\[Window\\] timer=wait\n(  .*\n)*  btn_send \\[Button\\] grayed\n  txt_timer \\[Text\\] \"59 s\"", Ui);
        Type("PhoneRegisterUI/n5", "x");
        Click("PhoneRegisterUI/RegisterPop/btn_register");
        Assert.Contains("[Sms] commit code for 86 13800138000: wrong code", log.ToString());
        // Enough frames for the countdown to end and sending to return.
        EngineLoop.Steps(60 * 30);
        Assert.Contains("PhoneRegisterUI [Window] timer=send", Ui);
        Click("PhoneRegisterUI/btn_send");
        // Each send logs a new code; the last match is the resend's.
        Type("PhoneRegisterUI/n5", Regex.Matches(log.ToString(), @"\[Sms\] code for 86 13800138000: (\d+)").Last().Groups[1].Value);
        Click("PhoneRegisterUI/RegisterPop/btn_register");
        Assert.Contains("手机号注册成功", log.ToString());
        Assert.DoesNotContain("PhoneRegisterUI [Window]", Ui);
        Click("AuthenticationTip/RegisterPop/btn_register");
        Type("AuthenticationUI/n6", "王小明");
        Type("AuthenticationUI/n7", Id(30));
        Click("AuthenticationUI/RegisterPop/btn_register");
        EngineLoop.Steps(30);
        Assert.Contains("用户登录成功", log.ToString());
        Assert.Contains("MainUI [Window]", Ui);
        Assert.DoesNotContain("[exception]", log.ToString());
    }

    [Theory]
    [InlineData("张三", "11010519491231002X", UserType.Adult)]
    [InlineData("张三", "110105194912310021", UserType.None)] // check digit
    [InlineData("张三", "990105194912310023", UserType.None)] // region
    [InlineData("张三", "110105194913310021", UserType.None)] // month 13
    [InlineData("张三", "1101051949123100", UserType.None)]
    [InlineData("Tom", "11010519491231002X", UserType.None)]
    [InlineData("张三", "19", UserType.Adult)]
    [InlineData("张三", "18", UserType.Adult)]
    [InlineData("张三", "18", UserType.Young, 1)] // turns 18 tomorrow
    [InlineData("张三", "16", UserType.Teen)]
    [InlineData("张三", "8", UserType.Child)]
    public void IdNumberIsCheckedAndItsBirthDateSetsTheAgeBand(string name, string id, UserType band, int days = 0)
    {
        // Two-character ids are ages turned into valid numbers by Id; Verification passes exactly
        // when a band is expected. The days = 1 row, turning 18 tomorrow, is still Young.
        Assert.Equal(band != UserType.None, AuthorSDK.I.Verification(name, id.Length < 3 ? Id(int.Parse(id), days) : id));
        // The band is read from the private _data record by reflection.
        Assert.Equal(band, ((AuthorData)typeof(AuthorSDK).GetField("_data", Hidden).GetValue(AuthorSDK.I)).userType);
        Assert.Equal(band == UserType.Adult, AuthorSDK.I.IsAdult());
    }

    /// <summary>
    /// A visitor at 21 is limited from 3600 s online, not at 3599; at 22 the night limit hits
    /// visitors too; age 30 is never limited; 17 gets the night limit at 22 but not 5399 s at 8; 8
    /// hits the time limit at 5400 s.
    /// </summary>
    [Theory]
    [InlineData(21, 3599f, 0f, 0, AutherLimitType.None)]
    [InlineData(21, 3600f, 0f, 0, AutherLimitType.VisitorLimit)]
    [InlineData(22, 0f, 0f, 0, AutherLimitType.UnadultNightLimit)]
    [InlineData(23, 99999f, 99999f, 30, AutherLimitType.None)]
    [InlineData(22, 0f, 0f, 17, AutherLimitType.UnadultNightLimit)]
    [InlineData(8, 0f, 5399f, 17, AutherLimitType.None)]
    [InlineData(21, 0f, 5400f, 8, AutherLimitType.UnadultTimeLimit)]
    public void LimitsFollowTheHoursAndThePlayTime(int hour, float online, float today, int age, AutherLimitType limit)
    {
        SetHour(hour);
        StoreAuthor(online, today);
        if (age > 0)
            Assert.True(AuthorSDK.I.Verification("张三", Id(age)));
        // Verified users read LimitType as Verification left it; visitors use CheckLimits.
        Assert.Equal(limit, age > 0 ? AuthorSDK.I.LimitType : CheckLimits());
    }

    // from the main screen: the settings window tapped 20 times, then the gold button; the debug button opens DebugUI
    static string Unlock(int goldTaps, string between = "") => "click MainUI/top_node/btn_setting\nframes 20\n"
        + string.Concat(Enumerable.Repeat("click SettingUI\n", 20)) + string.Concat(Enumerable.Repeat("click MainUI/top_node/node/btn_gold\n", goldTaps))
        + between + "click MainUI/top_node/node/btn_gold\nui\nclick DebugSwitch\nframes 20\n";

    [Fact]
    public void TapsUnlockDebugWhoseGmCommandsWorkAndWhoseToggleAndClearingLeadBackToLogin()
    {
        string[] gm = { "addGold 500", "addGem 30", "addItem 3001 5", "openAllCity", "openAllEgg", "openAllItem", "openAllMonster" };
        // Unlock(18, between) taps gold 18 times, once more before dumps[1] and a twentieth time
        // before dumps[2]; then each GM command is sent, the account toggle and back-to-login are
        // tried, and tester logs in.
        string[] dumps = PlayerRun.Run(PlayerRun.Login + Unlock(18, "click MainUI/top_node/node/btn_gold\nui\n")
            + string.Concat(gm.Select(c => "type DebugUI/gm/txt_input " + c + "\nclick DebugUI/gm/btn_send\nframes 3\n"))
            + "ui\nclick DebugUI/debugOptions/list/InputAccount\nclick DebugUI/btn_back_login\nframes 40\nui\n"
            + "type LoadingUI/txt_input tester\nclick LoadingUI/btn_start\nframes 40\nui\n", dir).Split("> ui");
        // Nineteen gold taps are not enough; the twentieth shows the switch.
        Assert.DoesNotContain("DebugSwitch", dumps[1]);
        Assert.Contains("DebugSwitch [Button]", dumps[2]);
        foreach (string c in gm)
            Assert.Contains("\"[ " + c + " ] 操作成功\"", dumps[3]);
        Assert.Contains("btn_gold [Button] \"500\"", dumps[3]);
        Assert.Contains("Debug 设置 InputAccount 状态 True", dumps[3]);
        Assert.Contains("LoadingUI [Window] visible=account", dumps[4]);
        Assert.Contains("用户登录成功：账号:tester,登录天数:1,金币:0", dumps[4]);
        Assert.Contains("MainUI [Window]", dumps[5]);

        var (_, save, extra) = PlayerRun.ReadSave(dir);
        // The save on disk agrees: 500 gold, 30 diamonds and 6 of item 3001.
        Assert.Equal((500, 30, 6), ((int)save["Gold"], (int)save["Diamond"], (int)extra["CompBag"]["items"].First(o => (int)o["id"] == 3001)["num"]));
        // Tables loaded here give the full id lists the open-all commands must have written.
        PlayerRun.LoadTables();
        // Compares the sorted ids of every table row with the sorted ids in the save's list.
        void Owns<T>(string comp, string list, Func<T, int> id) =>
            Assert.Equal(DataCache.GetTable<T>().Select(id).OrderBy(i => i), extra[comp][list].Select(o => (int)o["id"]).OrderBy(i => i));
        Owns<TableMap>("CompCity", "cityOwns", t => t.id);
        Owns<TableEgg>("CompEgg", "eggList", t => t.id);
        Owns<TableMonster>("CompMonster", "monsterOwns", t => t.id);
        Owns<TableItem>("CompBag", "items", t => t.id);

        // Same folder again: dumps[1] is the start page, dumps[2] follows the twentieth tap of
        // Unlock(19), dumps[3] is the debug window, and dumps[4] covers clearing and the login
        // after it.
        dumps = PlayerRun.Run("frames 60\nui\nclick LoadingUI/btn_start\nframes 40\n" + Unlock(19) + "ui\nclick DebugUI/btn_clear_data\n"
            + "click DebugUI/btn_back_login\nframes 40\nui\nclick LoadingUI/btn_start\nframes 40\n", dir).Split("> ui");
        // The account name and the InputAccount toggle both carried over between runs.
        Assert.Contains("txt_input [Input] \"tester\"", dumps[1]);
        Assert.Contains("InputAccount [Button:DebugBoxButton] \"InputAccount\" selected", dumps[3]);
        Assert.Contains("LoadingUI [Window] visible=start", dumps[4]);
        // Clearing data returns to the guest account with 0 gold and 0 diamonds.
        Assert.Contains("用户登录成功：账号:guest,登录天数:1,金币:0,钻石0", dumps[4]);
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
        // Tables let addItem check item ids; ClearData resets local data before sending.
        PlayerRun.LoadTables();
        LocalData.ClearData(false);
        BEventMgr.I.removeAllEvent(); // listeners other tests' singletons left behind
        S2CGMResponse got = null;
        BEventMgr.I.addEvent(GameEvent.NetGMRep, this, d => got = Util.NetObjToClient<S2CGMResponse>(d));
        NetUtils.SendGM(command);
        // The reply is delivered on Update, so got is read after it.
        BEventMgr.I.Update();
        BEventMgr.I.removeEvent(this);
        // The reply echoes the command with a result code and error text, e.g. addItem 99999 2
        // gives 2 and 道具 99999 不存在.
        Assert.Equal((command, result, error), (got.gmMsg, got.result, got.errMsg));
    }

    [Fact]
    public void TestScenesPoolPrefabsPrintLogLinesAndCutTheInputToTenBytes()
    {
        string output = PlayerRun.Run("scene LoadExample,LogPrint,StringLimitCheck\nframes 10\nui\nwait 2.5\nui\nwait 2\n"
            + "type StringLimitCheck/inputField 龙的传说abcdef\ntype StringLimitCheck/inputField abc\nui\n");
        string[] dumps = output.Split("> ui");
        Assert.Contains("PelbeRio.ResMgr\n  Sphere2(Clone)\n  Capsule1(Clone)\n", dumps[1]);
        // After 2.5 s the pooled capsule is inactive; two seconds later only the sphere clone
        // remains.
        Assert.Contains("PelbeRio.ResMgr\n  Sphere2(Clone)\n  Capsule1(Clone) (inactive)\n", dumps[2]);
        Assert.EndsWith("PelbeRio.ResMgr\n  Sphere2(Clone)\n", dumps[3]);
        Assert.Matches("logLabel \"\\\\nCopy file from path:.*sourceJsonInfo.json.*\\\\nstring limit = True\\\\nstring limit = False\"", dumps[3]);
        Assert.Contains("inputField \"abc\"", dumps[3]);
        Assert.Contains("> type StringLimitCheck/inputField 龙的传说abcdef\nstring limit = True", output);
    }

    static void Run(IEnumerator routine)
    {
        bool done = false;
        // done turns true only after the nested routine has run to its end.
        IEnumerator Wrap() { yield return routine; done = true; }
        ResUpdate.I.StartCoroutine(Wrap());
        // At most 500 steps with 5 ms sleeps between, giving downloads time; the assert fails if
        // the routine never finished.
        for (int i = 0; i < 500 && !done; i++, System.Threading.Thread.Sleep(5))
            EngineLoop.Step();
        Assert.True(done);
    }

    [Fact]
    public void HotUpdateDownloadsWhatChangedChecksItsMd5AndRecordsIt()
    {
        var files = new Dictionary<string, string> { ["a.ab"] = "first", ["b.ab"] = "second" };
        // Port 0 lets the system pick a free port, released again so HttpListener can take it.
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        Task.Run(() =>
        {
            // Serves each known file's body by path, 404 otherwise, closing every response.
            for (HttpListenerContext c; (c = server.GetContext()) != null; c.Response.Close())
                if (files.TryGetValue(c.Request.Url.AbsolutePath.Trim('/'), out string body))
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                else
                    c.Response.StatusCode = 404;
        });
        // Update list from the current files: lowercase hex MD5 and the body's length as size.
        List<ResUpdate.ResFileInfo> List() => files.Select(f => new ResUpdate.ResFileInfo(f.Key, url + f.Key,
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(f.Value))).ToLower(), f.Value.Length)).ToList();
        try
        {
            float size = -1;
            Run(ResUpdate.I.CheckUpdateSize(List(), s => size = s));
            // 11 = 5 bytes of first + 6 of second, nothing being on disk yet.
            Assert.Equal(11, size);
            var progress = new List<string>();
            Run(ResUpdate.I.Download((p, text) => progress.Add(p + " " + text)));
            Assert.Equal(new[] { "50 正在更新资源文件...（1/2）", "100 正在更新资源文件...（2/2）" }, progress);
            Assert.False(ResUpdate.I.CheckHotFixDownList(List()));

            files["b.ab"] = "second, changed";
            Assert.True(ResUpdate.I.CheckHotFixDownList(List()));
            Run(ResUpdate.I.CheckUpdateSize(List(), s => size = s));
            // Only the changed file counts now: second, changed is 15 bytes.
            Assert.Equal(15, size);
            Run(ResUpdate.I.Download(null));
            Assert.Equal("second, changed", File.ReadAllText(Path.Combine(dir, "b.ab")));
            // The record holds the new MD5 of b.ab.
            Assert.Equal(List()[1].md5, ResRecord.CheckRecordFileTime("b.ab"));
            Assert.False(ResUpdate.I.CheckHotFixDownList(List()));

            // a copy whose md5 never matches (tried twice), a file the server lacks, one that can't be written: none is done
            var bad = new List<ResUpdate.ResFileInfo> { new ResUpdate.ResFileInfo("c.ab", url + "a.ab", List()[1].md5, 5),
                new ResUpdate.ResFileInfo("d.ab", url + "d.ab", List()[0].md5, 5), new ResUpdate.ResFileInfo("e/a.ab", url + "a.ab", List()[0].md5, 5) };
            Assert.True(ResUpdate.I.CheckHotFixDownList(bad));
            progress.Clear();
            Run(ResUpdate.I.Download((p, text) => progress.Add(p + " " + text)));
            // Four reports, all at 0 of 3: no file counts as done.
            Assert.Equal(Enumerable.Repeat("0 正在更新资源文件...（0/3）", 4), progress);
            Assert.True(ResUpdate.I.CheckHotFixDownList(bad));
            progress.Clear();
            // DownloadDllFile on the MD5-mismatched copy ends in a failure report at 0.
            Run(ResUpdate.I.DownloadDllFile(bad[0], (p, text) => progress.Add(p + " " + text)));
            Assert.Equal("0 下载失败", progress.Last());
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
        // Each covers x from 0 to width at full screen height and records name, phase, x and
        // deltaX for every phase.
        TouchDelegate Make(string name, int priority, float width, bool swallow)
        {
            var d = new TouchDelegate(1, priority) { swallow = swallow };
            d.setTouchArea(0, 0, width, Screen.height);
            foreach (TouchHandlerType type in new[] { TouchHandlerType.OnTouchDown, TouchHandlerType.OnTouchMove, TouchHandlerType.OnTouchUp })
                d.setHandler(type, t => got.Add(name + " " + type + " " + t.x + " " + t.deltaX));
            return d;
        }
        // left is 300 wide, swallows and has priority 0; whole and late cover the screen with 1
        // and 2.
        var all = new List<TouchDelegate> { Make("late", 2, Screen.width, false), Make("whole", 1, Screen.width, false), Make("left", 0, 300, true) };
        new GameObject("touch").AddComponent<TouchPump>();
        try
        {
            // -1 steps with no touch, ending the current one: down at 100, move by 20, release;
            // then down at 500 and release.
            foreach (float x in new[] { 100f, 120f, -1f, 500f, -1f })
            {
                if (x >= 0)
                    Input.Touch(x, 400);
                EngineLoop.Step();
            }
            // At 100 only left is called, lowest priority value first, and its swallow hides the
            // touch from whole and late; at 500, outside left, whole runs before late.
            Assert.Equal(new[] { "left OnTouchDown 100 0", "left OnTouchMove 120 20", "left OnTouchUp 120 0", "whole OnTouchDown 500 0",
                "late OnTouchDown 500 0", "whole OnTouchUp 500 0", "late OnTouchUp 500 0" }, got);

            // a handler that opens a panel (a new listener) as the touch goes down: the later ones still get it
            all[1].setHandler(TouchHandlerType.OnTouchDown, t => all.Add(new TouchDelegate()));
            got.Clear();
            Input.Touch(500, 400);
            EngineLoop.Steps(2);
            // whole's down handler now records nothing, yet late still gets the down after the
            // list grew.
            Assert.Equal(new[] { "late OnTouchDown 500 0", "whole OnTouchUp 500 0", "late OnTouchUp 500 0" }, got);
        }
        finally
        {
            // All are removed, the added one too, so none outlives the test.
            foreach (var d in all)
                TouchManager.removeListener(d);
        }
    }
}
