using System;
using System.IO;
using Xunit;

namespace AppTests
{
	/// <summary>My page, settings, data takeover, support and notices: from Splash, as the player runs it.</summary>
	public class MyPageTests : ServerTests
	{
		static string SetPassword(App app, string pw, string again)
		{
			return app.Run("send SuccessionPassword OnClickPass", "type " + pw, "send SuccessionPassword OnClickRePass", "type " + again,
				"send SuccessionPassword OnClickEnter");
		}

		static string TakeOver(App app, string no, string pw)
		{
			return app.Run("send DataSuccession OnClickIdButton", "type " + no, "send DataSuccession OnClickInputButton", "type " + pw,
				"send DataSuccession OnClickSuccession", "popup yes");
		}

		[Fact]
		public void MyPageShowsProfileAndRenames()
		{
			using (App app = StartTests.Register(server, "山田太郎", "たろう"))
			{
				string id = (string)app.Static("OwnerData", "OpenMemberID");
				string screen = app.Run("send MenuButton OnClickMyPage", "show");
				Assert.Contains("NameText  Text \"山田太郎\"", screen);
				Assert.Contains("NickNameText  Text \"たろう\"", screen);
				Assert.Contains("PlayerIDText  Text \"" + id.Substring(0, 3) + " " + id.Substring(3, 3) + " " + id.Substring(6) + "\"", screen);
				app.Run("send MyPage OnClickEdit", "send MyPage OnClickNameInputButton", "type 鈴木一郎");
				Assert.Contains("名前を変更しました", app.Run("send MyPage OnClickEdit"));
				Assert.Equal("鈴木一郎", app.Static("OwnerData", "Name"));
			}
		}

		[Fact]
		public void RenameRefusesEmptyOrBlankName()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("send MenuButton OnClickMyPage", "send MyPage OnClickEdit", "send MyPage OnClickNameInputButton", "type");
				Assert.Contains("名前を入力してください。", app.Run("send MyPage OnClickEdit"));
				app.Run("popup ok", "send MyPage OnClickNameInputButton", "type 　\u2600");  // the emoji is stripped: a blank is left
				Assert.Contains("名前に空白文字だけを登録することはできません", app.Run("send MyPage OnClickEdit"));
				Assert.Equal("山田", app.Static("OwnerData", "Name"));
			}
		}

		[Fact]
		public void SharePlayerIdByMailAndOpenFriendsAndMembership()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("send MenuButton OnClickMyPage");
				string mail = app.Run("send MyPage OnClickSendPlayerID");
				Assert.Contains("OpenURL: mailto:?subject=", mail);
				Assert.Contains("%3A" + app.Static("OwnerData", "OpenMemberID") + "%0A", mail);
				app.Run("send MyPage OnClickFriend");
				Assert.Equal("FriendList", app.Scene);
				app.Run("popup ok", "load MyPage", "send MyPage OnClickMemberInfo");
				Assert.Equal("MemberEntryiPhone", app.Scene);
				app.Run("key escape");  // the back key leaves the membership page for the page that opened it
				Assert.Equal("MyPage", app.Scene);
			}
		}

		[Fact]
		public void PuttModeIsSavedToTheServer()
		{
			string dir;
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				dir = app.DataDir;
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickOtherPutt");
				Assert.Equal(true, app.Static("OwnerData", "InputOtherPuttFlg"));
			}
			using (App again = new App(server, dir))
			{
				Assert.Equal(true, again.Static("OwnerData", "InputOtherPuttFlg"));
				again.Run("send MenuButton OnClickSetting", "send Setting OnClickMyPutt");
			}
			using (App third = new App(server, dir)) Assert.Equal(false, third.Static("OwnerData", "InputOtherPuttFlg"));
		}

		[Fact]
		public void TakeoverPasswordIsSetAndOtherDeviceTakesTheMemberOver()
		{
			string oldDir, no;
			using (App app = StartTests.Register(server, "山田太郎", "たろう"))
			{
				oldDir = app.DataDir;
				no = (string)app.Static("OwnerData", "SucceedID");
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickSuccessionPassword");
				Assert.Contains("期限は" + DateTime.Now.AddDays(30).ToString("yyyy-MM-dd"), SetPassword(app, "abcd1234", "abcd1234"));
				app.Run("popup ok");
				Assert.Equal("Setting", app.Scene);
			}
			string newDir;
			using (App app = new App(server))
			{
				newDir = app.DataDir;
				app.Run("send FirstScene OnClickDataTransfer");
				Assert.Contains("データは引継がれました。", TakeOver(app, no, "abcd1234"));
				app.Run("popup ok");
				Assert.Equal("Top", app.Scene);
				Assert.Equal("山田太郎", app.Static("OwnerData", "Name"));
				Assert.Empty(app.Errors);
			}
			using (App again = new App(server, newDir)) Assert.Equal("山田太郎", again.Static("OwnerData", "Name"));
			using (App old = new App(server, oldDir)) Assert.Equal("FirstScene", old.Scene);
		}

		[Fact]
		public void TakeoverPasswordRefusesEmptyShortOrDifferent()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickSuccessionPassword");
				Assert.Contains("パスワードが入力されていません。", app.Run("send SuccessionPassword OnClickEnter"));
				app.Run("popup ok");
				Assert.Contains("パスワードの文字が少なすぎます。", SetPassword(app, "abc1234", "abc1234"));
				app.Run("popup ok");
				Assert.Contains("パスワードの文字が一致しません。", SetPassword(app, "abcd1234", "abcd1235"));
			}
		}

		[Fact]
		public void TakeoverRefusesEmptyFieldAndWrongPassword()
		{
			string no;
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				no = (string)app.Static("OwnerData", "SucceedID");
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickSuccessionPassword");
				SetPassword(app, "abcd1234", "abcd1234");
			}
			using (App app = new App(server))
			{
				app.Run("send FirstScene OnClickDataTransfer", "send DataSuccession OnClickIdButton", "type " + no);
				Assert.Contains("ID、パスワードが入力されていません。", app.Run("send DataSuccession OnClickSuccession"));
				app.Run("popup ok");
				Assert.Contains("引継ぎID、またはパスワードが異なります。", TakeOver(app, no, "abcd9999"));
				Assert.Equal("DataSuccession", app.Scene);
			}
		}

		[Fact]
		public void ResetDeletesLocalDataAndReturnsToFirstScene()
		{
			string dir;
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				dir = app.DataDir;
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickDelete", "popup yes", "popup yes");
				Assert.Equal("FirstScene", app.Scene);
				Assert.DoesNotContain("memberID", File.ReadAllText(Path.Combine(dir, "persistent", "PlayerPrefs.json")));
			}
			using (App again = new App(server, dir)) Assert.Equal("FirstScene", again.Scene);
		}

		[Fact]
		public void SupportShowsNoticesOpensLinksAndSendsInquiry()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("send MenuButton OnClickSupport", "send Support OnClickCopyright");
				Assert.Contains("(C) GolfServer stand-in", app.Run("show"));
				app.Run("key escape", "send Support OnClickUpdateInfo");
				Assert.Contains("はじめてのリリースです", app.Run("show"));
				app.Run("send TextInfo OnClickReturn");
				Assert.Contains("OpenURL: http://127.0.0.1:" + server.Port + "/help", app.Run("send Support OnClickHelp"));
				Assert.Contains("OpenURL: http://127.0.0.1:" + server.Port + "/terms", app.Run("send Support OnClickAgreement"));
				string mail = app.Run("send Support OnClickInquiry");
				string no = server.ContactLogs[0].Split("問い合わせ番号=")[1].Substring(0, 32);
				Assert.Contains("mailto:mobilesupport@golfapp-maker.example", mail);
				Assert.Contains(no, mail);
			}
		}

		[Fact]
		public void NoticeWithoutTitleOnlyShowsPopup()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("load TextInfo");
				Assert.Contains("タイトルが設定されていません。", app.Popup);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void MenuBarAndBackKeyMoveBetweenScreens()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				app.Run("send MenuButton OnClickMyPage", "send MenuButton OnClickSetting", "send MenuButton OnClickSupport");
				Assert.Equal("Support", app.Scene);
				app.Run("key escape");
				Assert.Equal("Top", app.Scene);
				app.Run("send MenuButton OnClickSetting", "send Setting OnClickSuccessionPassword", "key escape");
				Assert.Equal("Setting", app.Scene);
				app.Run("send Setting OnClickDelete", "key escape");
				Assert.Equal("Setting", app.Scene);  // a popup shows: the back key does nothing
				app.Run("popup cancel", "key escape");
				Assert.Equal("Top", app.Scene);
			}
		}
	}
}
