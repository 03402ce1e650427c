using System;
using System.IO;
using Xunit;

namespace AppTests
{
	/// <summary>The start: from Splash, as the player runs it, against an in-process GolfServer.</summary>
	public class StartTests : ServerTests
	{
		/// <summary>A new device registers a player: Splash → FirstScene → NameEntry → Top.</summary>
		public static App Register(GolfServer.Server server, string name, string nick, string dataDir = null)
		{
			App app = new App(server, dataDir);
			app.Run("send FirstScene OnClickFirstUse",
				"send NameEntry OnClickNameInputButton", "type " + name,
				"send NameEntry OnClickNickNameInputButton", "type " + nick,
				"send NameEntry OnClickRegist");
			Assert.Equal("Top", app.Scene);
			return app;
		}

		[Fact]
		public void NewDeviceDownloadsCourseDatabaseAndShowsFirstUse()
		{
			using (App app = new App(server))
			{
				Assert.Equal("FirstScene", app.Scene);
				Assert.True(File.Exists(Path.Combine(app.DataDir, "cache", "golfdb.db")));
				Assert.Null(app.Popup);
			}
		}

		[Fact]
		public void RegisterRefusesBlankNameThenReachesTopUnpaid()
		{
			using (App app = new App(server))
			{
				app.Run("send FirstScene OnClickFirstUse", "send NameEntry OnClickNameInputButton", "type 　 ");
				Assert.Contains("名前を入力してください。", app.Run("send NameEntry OnClickRegist"));
				app.Run("popup ok", "send NameEntry OnClickNameInputButton", "type 山田太郎", "send NameEntry OnClickRegist");
				Assert.Equal("Top", app.Scene);
				Assert.Equal(true, app.Static("OwnerData", "NonBillingFlg"));
				Assert.Equal("山田太郎", app.Static("OwnerData", "Name"));
			}
		}

		[Fact]
		public void RegisteredPlayerRestartsStraightToTop()
		{
			string dir;
			using (App first = Register(server, "佐藤花子", "はなこ")) dir = first.DataDir;
			using (App again = new App(server, dir))
			{
				Assert.Equal("Top", again.Scene);
				Assert.Equal("佐藤花子", again.Static("OwnerData", "Name"));
			}
		}
	
		[Fact]
		public void HomeShowsVersionNewsAndFreeIconAndSavesClubDistances()
		{
			string dir;
			using (App app = Register(server, "高橋", "たか"))
			{
				string screen = app.Run("show");
				Assert.Contains("VersionText  Text \"Ver:1.0.0\"", screen);
				Assert.Contains(server.NewInfo.Replace("\n", "\\n"), screen);
				Assert.Contains("InterruptImage  Image (hidden)", screen);
				Assert.Contains("InviteImage  Image (hidden)", screen);
				Assert.Contains("\"clubDist1W\"", File.ReadAllText(Path.Combine(app.DataDir, "persistent", "PlayerPrefs.json")));
				Assert.Empty(app.Errors);
				dir = app.DataDir;
			}
			server.AppVersion = "0.9.0.1";  // the app (1.0.0) is newer than the store's
			using (App again = new App(server, dir)) Assert.Null(again.Popup);
			server.AppVersion = "1.0.0.1";
			using (App again = new App(server, dir)) Assert.Contains("ストアに最新バージョンがあります。", again.Popup);
		}

		[Fact]
		public void ContactVersionUpReportAndQuitByBackKey()
		{
			using (App app = new App(server))
			{
				Assert.Contains("OpenURL: mailto:", app.Run("send FirstScene OnClickInquiry"));
				app.Run("send FirstScene OnClickVersionUp");
				Assert.Contains("mailto:", app.Run("popup yes"));
				Assert.Single(server.ContactLogs);
				app.Run("key escape");
				Assert.Contains("終了します", app.Popup);
				Assert.Contains("Application.Quit", app.Run("popup yes"));
			}
		}

		[Fact]
		public void MemberStaysFreeUnlessTheStoreHoldsAPurchase()
		{
			string dir;
			using (App first = Register(server, "伊藤", "いと"))
			{
				dir = first.DataDir;
				Assert.Equal(true, first.Static("OwnerData", "NonBillingFlg"));
			}
			using (App again = new App(server, dir, purchase: true))
			{
				Assert.Equal("Top", again.Scene);
				Assert.Equal(false, again.Static("OwnerData", "NonBillingFlg"));
			}
		}
	}
}
