/*
 * Drives the Menu scene through typed commands and checks what it shows, stores and loads. Each
 * test starts a fresh Menu scene in the constructor. Through Play, each test also gets its own
 * temp folder, which is set as the persistent and backend data paths. SignUp fills the
 * registration fields and clicks the register method, and most tests build on it. Stats reads the
 * status Text where backend replies appear.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Utils;
using Xunit;

public class MenuTests : Play
{
	/// <summary>
	/// xUnit creates one instance per test, so every test begins on a newly started Menu.
	/// </summary>
	public MenuTests() => Commands.Start("Menu");

	static string Stats => Find<Text>("Stats").text;

	static void SignUp(string user, string password) => Do("text UserName " + user, "text Password " + password, "click BacktoryLogin.RegisterUser");

	[Fact]
	public void SignUpSavesTheUserAndShowsTheMainPanel()
	{
		// Pressing KeypadEnter with Password focused must submit the sign-up just as the register
		// click does.
		Do("text UserName ali", "text Password 1234", "focus Password", "press KeypadEnter");
		Assert.Equal("با موفقیت ثبت نام شدید: ali", Stats);
		Assert.Equal("ali", PlayerPrefs.GetString("user"));
		Assert.Equal("1234", PlayerPrefs.GetString("pass"));
		// Login is swapped for Main only after a delay, so these checks must follow the wait.
		Do("wait 2.1");
		Assert.Null(GameObject.Find("Login"));
		Assert.NotNull(GameObject.Find("Main"));
	}

	[Fact]
	public void LogInWelcomesASignedUpUser()
	{
		SignUp("sara", "pw");
		// Removing the stored user shows that the login writes it back, rather than it surviving
		// from sign-up.
		PlayerPrefs.DeleteKey("user");
		Do("text LoginUserName sara", "text LoginPassword pw", "focus LoginPassword", "press KeypadEnter");
		Assert.Equal("sara خوش آمدید!", Stats);
		Assert.Equal("sara", PlayerPrefs.GetString("user"));
		Do("wait 2.1");
		Assert.NotNull(GameObject.Find("Main"));
	}

	[Fact]
	public void BackendRefusalsGiveTheirLines()
	{
		SignUp("ali", "1234");
		// Reusing a name is refused, an empty name gets the generic error prefix, and a wrong
		// password or unknown user both give the same line.
		SignUp("ali", "other");
		Assert.Equal("نام کاربری: ali قبلا وجود داشته", Stats);
		SignUp("", "1234");
		Assert.StartsWith("خطا: ", Stats);
		Do("text LoginUserName ali", "text LoginPassword wrong", "click BacktoryLogin.LoginUser");
		Assert.Equal("رمز عبور یا نام کاربری اشتباه است یا قبلا وجود داشته", Stats);
		Do("text LoginUserName nobody", "click BacktoryLogin.LoginUser");
		Assert.Equal("رمز عبور یا نام کاربری اشتباه است یا قبلا وجود داشته", Stats);
	}

	[Fact]
	public void RightShiftXLogsOut()
	{
		SignUp("ali", "1234");
		Do("wait 2.1");
		Assert.Equal("خروج از حساب", Find<Text>("LoginLogout").text);
		Do("hold RightShift", "press X", "release RightShift");
		Assert.False(PlayerPrefs.HasKey("user") || PlayerPrefs.HasKey("pass"));
		Assert.NotNull(GameObject.Find("Login"));
		Assert.Null(GameObject.Find("Main"));
		Assert.Equal("ورود به حساب", Find<Text>("LoginLogout").text);
	}

	[Fact]
	public void ServerStatusShowsTheIpOnceSignedUp()
	{
		Assert.Equal("برای ورود عضو شوید", Find<InputField>("ServerIp").text);
		SignUp("ali", "1234");
		// The server status arrives some time after sign-up, so the check waits before reading the
		// IP field.
		Do("wait 5");
		Assert.Equal("127.0.0.1", Find<InputField>("ServerIp").text);
		Assert.True(Find<Image>("Up").enabled);
		Assert.False(Find<Image>("Down").enabled);
	}

	[Theory]
	[InlineData("{\"59c6503b59102f0001314dc0\": {\"ip\": \"1.2.3.4\", \"isDown\": true, \"reason\": \"تعمیر\"}}", "تعمیر")]
	[InlineData("{}", "خطا در ارتباط")]
	public void ServerDownOrMissingShowsTheDownImage(string serverIp, string shown)
	{
		// Writes ServerIP.json into the backend folder before sign-up. A server marked down shows
		// its reason, while an empty object shows the connection-error text.
		File.WriteAllText(Directory.CreateDirectory(folder + "/backtory").FullName + "/ServerIP.json", serverIp);
		SignUp("ali", "1234");
		Do("wait 5");
		Assert.Equal(shown, Find<InputField>("ServerIp").text);
		Assert.True(Find<Image>("Down").enabled);
		Assert.False(Find<Image>("Up").enabled);
	}

	[Fact]
	public void ChangeToSceneLoadsByIndexAndName()
	{
		Do("click ChangeToScene.ChangeTo 1");
		Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// Loading Game left the Menu, so it is restarted before the second load.
		Commands.Start("Menu");
		Do("click ChangeToScene.ChangeToString Gallery");
		Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void IntroCameraAnimatesFadesAndTurnsShadowsOn()
	{
		var intro = Object.FindObjectOfType<CameraControl>();
		// Checks at 4.4 s, then at 4.6 s after Escape, bracket the point where the animator and
		// shadows switch on.
		Do("wait 4.4");
		Assert.False(intro.anim.enabled);
		Assert.Equal(0, QualitySettings.shadowDistance);
		Do("wait 0.2", "press Escape");
		Assert.True(intro.anim.enabled);
		Assert.Equal(20, QualitySettings.shadowDistance);
		Do("wait 1.3");
		// white2 is still transparent here and more than half opaque one second later, which shows
		// the fade-in.
		Assert.Equal(0, intro.white2.color.a);
		Do("wait 1");
		Assert.True(intro.white2.color.a > 0.5f && intro.white.color.a > 0);
	}

	[Fact]
	public void PersianTitleIsShapedRightToLeft()
	{
		Assert.Equal("!ﻦﺘﻣ ﺮﯿﯿﻐﺗ ﻪﺑ ﺯﺎﯿﻧ ﻥﻭﺪﺑ ﻡﺎﻠﺳ", Find<TextMesh>("Title").text);
		// The title mesh holds the shaped, reversed form, while the console holds the plain text.
		Assert.Contains("سلام بدون نیاز به تغییر متن!", console.ToString());
	}

	[Fact]
	public void RtlFixShapesLettersAndKeepsLatinAndDigitRuns()
	{
		Assert.Equal("\uFEAD\uFEAA\uFB58", "پدر".RtlFix());
		Assert.Equal("\uFE8F \uFE90\uFE92\uFE91", "ببب ب".RtlFix());
		// Persian letters are shaped and reversed, while Latin and digit runs keep their own
		// order.
		Assert.Equal("\uFEE1\uFE8E\uFEE0\uFEB3 2024 Unity", "Unity 2024 سلام".RtlFix());
		// A newline splits the text into lines that are fixed separately, and the line order is
		// kept.
		Assert.Equal("\uFEAD\uFEAA\uFB58\n\uFE8F", UPersianUtils.RtlFix("پدر\nب"));
	}
}
