/*
 * Runs the built player as a separate process on short scripts and checks what it prints: the
 * loading bar giving way to the start page, a first sign-in whose gold a second run in the same
 * folder reads back, and Escape ending the program.
 */
using System.Text.RegularExpressions;
using Xunit;

// Start, sign-in and exit, run through the player as a person would.
public class StartTests
{
	[Fact]
	public void LoadingShowsItsBarThenTheStartPage()
	{
		string output = PlayerRun.Run("frames 3\nui\nframes 60\nui\n");
		// Index 1 holds what follows the first ui command, index 2 what follows the second.
		string[] dumps = output.Split("> ui");
		Assert.Contains("LoadingUI [Window] visible=loading", dumps[1]);
		Assert.Contains("bar [Image]", dumps[1]);
		Assert.Contains("LoadingUI [Window] visible=start", dumps[2]);
		Assert.Contains("btn_start [Button]", dumps[2]);
	}

	[Fact]
	public void SignInShowsTheMainScreenAndASecondRunFindsTheSameSave()
	{
		string dir = PlayerRun.NewDataDir();
		string first = PlayerRun.Run(PlayerRun.Login + "ui\nsleep 11\nclick MainUI/btn_collect\nframes 30\n", dir);
		Assert.Contains("QuickSDK返回第三方登录成功: uid = guest", first);
		Assert.Contains("MainUI [Window]", first);
		Assert.Contains("btn_gold [Button] \"0\"", first);
		Assert.Contains("btn_diamond [Button] \"0\"", first);
		Assert.Contains("url=icon/city/head_2001", first);
		// Gold after collecting, read from the log, is the number the second run must report.
		string gold = Regex.Match(first, "最终金币(\\d+)").Groups[1].Value;
		Assert.True(int.Parse(gold) > 0);
		Assert.DoesNotContain("[exception]", first);
		Assert.DoesNotContain("[error]", first);

		string second = PlayerRun.Run(PlayerRun.Login + "ui\n", dir);
		Assert.Contains("用户登录成功：账号:guest,登录天数:1,金币:" + gold, second);
		Assert.Contains("btn_gold [Button] \"" + gold + "\"", second);
		Assert.DoesNotContain("createRole", second);
	}

	[Fact]
	public void EscapeOnTheMainScreenEndsTheProgram()
	{
		string output = PlayerRun.Run(PlayerRun.Login + "key Escape\nframes 5\nui\n");
		Assert.Contains("QuickSDK调用自己退出方法", output);
		Assert.Contains("QuickSDK返回第三方退出成功", output);
		// The program ends before reaching the final ui command, so that command's echo never
		// appears.
		Assert.DoesNotContain("> ui", output);
	}
}
