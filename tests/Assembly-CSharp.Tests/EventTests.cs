using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>Competitions: open competitions, search by code and password, sharing a round's leaderboard, round settings.</summary>
	public class EventTests : ServerTests
	{
		/// <summary>A round at みどり野 made by <paramref name="owner"/> with a password; its event code. Gives the owner's device.</summary>
		static string RoundWithPass(GolfServer.Server server, string owner, string pass, out string code)
		{
			using App app = StartTests.Register(server, owner, owner);
			string info = app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)",
				"send RoundCreate OnClickName", "type 秋の会", "send RoundCreate OnClickPass", "type " + pass, "send RoundCreate OnClickGolfCourse",
				"set SearchBar みどり", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)", "send GolfCourseSet OnClickEnter",
				"click Next_Button", "send CourseSetting OnClickNext", "popup cancel", "send MemberSetting OnClickEnter", "popup yes", "show");
			code = Regex.Match(info, "EventCodeText  Text \"(\\d\\d) (\\d{4}) (\\d{4})\"").Result("$1$2$3");
			return app.DataDir;
		}

		/// <summary>Registers <paramref name="name"/> and goes through round creation at <paramref name="course"/> to the search screen.</summary>
		static App AtSearch(GolfServer.Server server, string name, string course)
		{
			App app = StartTests.Register(server, name, name);
			app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)", "send RoundCreate OnClickGolfCourse",
				"set SearchBar " + course, "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)", "send GolfCourseSet OnClickEnter",
				"click Next_Button", "send CourseSetting OnClickNext", "popup yes");
			Assert.Equal("RoundSeach", app.Scene);
			return app;
		}

		[Fact]
		public void JoinOpenCompetitionWithoutPassword()
		{
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				string list = app.Run("send Top OnClickRound", "send RoundSelect OnClickOpenCompe", "show");
				Assert.Contains("ListTitleText  Text \"オープンコンペ(2)\"", list);
				Assert.Contains("EventNameText  Text \"みどり野会員杯\"", list);
				string share = app.Run("click ListButtonPrefub(Clone)#1", "show");
				foreach (string s in new[] { "Title_Text  Text \"オープンコンペ情報\"", "Text  Text \"参加する\"", "EventCodeText  Text \"90 0000 0001\"", "CreateText  Text \"大会事務局\"" })
					Assert.Contains(s, share);
				Assert.Contains("DrnearText  Text \"設定を見る\"", app.Run("send RoundShare OnClickShare", "show"));
				string info = app.Run("send CourseSetting OnClickNext", "send MemberSetting OnClickEnter", "popup yes", "show");
				Assert.Equal("RoundInfo", app.Scene);
				Assert.Contains("EventCodeText  Text \"90 0000 0001\"", info);
				Assert.Equal(new object[] { "90001", 2 }, new[] { app.Static("RoundData", "EventSeq"), app.Static("RoundData", "EventMode") });
				var drnear = (string[,])app.Static("RoundData", "DrNearList");
				Assert.Equal(new[] { "02", "03", "03", "01" }, new[] { drnear[0, 0], drnear[0, 1], drnear[1, 0], drnear[1, 1] });  // the competition's holes
				string setting = app.Run("click Next_Button", "send MenuButton OnClickSetting", "show");  // its event and sharing are the competition's
				Assert.Contains("Event_Button  Button (disabled)", setting);
				Assert.Contains("RoundShare_Button  Button (disabled)", setting);
				Assert.Empty(app.Errors);
			}
			using (App other = StartTests.Register(server, "鈴木", "すず"))
			{
				Assert.Contains("contentTextPrefub(Clone)  Text \"山田\"", other.Run("send Top OnClickRound", "send RoundSelect OnClickOpenCompe", "click ListButtonPrefub(Clone)#1", "show"));
			}
		}

		[Fact]
		public void SearchRoundByCodeAndPasswordAndShareItsLeaderboard()
		{
			string ownerDir = RoundWithPass(server, "佐藤", "abc123", out string code);
			using (App app = AtSearch(server, "鈴木", "みどり"))
			{
				string share = app.Run("send RoundSearch OnClickCode", "type " + code, "send RoundSearch OnClickPass", "type abc123", "send RoundSearch OnClickSearch", "show");
				Assert.Equal("RoundShare", app.Scene);
				foreach (string s in new[] { "Title_Text  Text \"共有設定\"", "Text  Text \"共有\"", "EventNameText  Text \"秋の会\"", "CreateText  Text \"佐藤\"" })
					Assert.Contains(s, share);
				string info = app.Run("send RoundShare OnClickShare", "send MemberSetting OnClickEnter", "popup yes", "show");
				Assert.Equal("RoundInfo", app.Scene);
				Assert.Contains("contentTextPrefub(Clone)  Text \"佐藤\"", info);  // both groups on one leaderboard
				Assert.Contains("contentTextPrefub(Clone)  Text \"鈴木\"", info);
			}
			using (App owner = new App(server, ownerDir))
				Assert.Contains("contentTextPrefub(Clone)  Text \"鈴木\"", owner.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click ListButtonPrefub(Clone)", "show"));
		}

		[Fact]
		public void SearchNeedsCodeRightPasswordAndSameGolfCourse()
		{
			RoundWithPass(server, "佐藤", "abc123", out string code);
			using (App app = AtSearch(server, "鈴木", "しおさい"))
			{
				Assert.Contains("イベントコードが入力されていません。", app.Run("send RoundSearch OnClickSearch"));
				Assert.Contains("イベントパスワードが間違っています。", app.Run("popup ok", "set CodeInputField " + code, "set PassInputField abc", "send RoundSearch OnClickSearch"));
				Assert.Contains("同じゴルフ場が選択されていない", app.Run("popup ok", "set PassInputField abc123", "send RoundSearch OnClickSearch"));
				// an open competition with a password: its code is given, the password asked for
				string search = app.Run("popup ok", "send RoundSearch OnClickReturn", "send CourseSetting OnClickReturn", "send RoundCreate OnClickReturn",
					"send RoundSelect OnClickOpenCompe", "click ListButtonPrefub(Clone)#2", "show");
				Assert.Contains("Title_Text  Text \"オープンコンペ参加\"", search);
				Assert.Contains("CodeInputField  InputField \"9000000002\"", search);
				Assert.Contains("イベントパスワードが間違っています。", app.Run("set PassInputField midor", "send RoundSearch OnClickSearch"));
				Assert.Contains("Text  Text \"参加する\"", app.Run("popup ok", "set PassInputField midori", "send RoundSearch OnClickSearch", "show"));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void ShareRunningRoundsLeaderboardAndUndoIt()
		{
			RoundWithPass(server, "佐藤", "abc123", out string code);
			using (App app = RoundSetupTests.CreateRound(server, "鈴木", "春の会", "みどり"))
			{
				app.Run("click Next_Button", "send MenuButton OnClickSetting", "send RoundSetting OnClickRoundJointSetting");
				Assert.Equal("RoundSeach", app.Scene);
				app.Run("set CodeInputField " + code, "set PassInputField abc123", "send RoundSearch OnClickSearch", "send RoundShare OnClickShare");
				Assert.Equal("RoundSetting", app.Scene);
				Assert.NotEqual(app.Static("RoundData", "CompeSeq"), app.Static("RoundData", "EventSeq"));
				string linked = app.Run("send RoundSetting OnClickRoundJointSetting", "show");
				foreach (string s in new[] { "Text  Text \"共有解除\"", "EventNameText  Text \"秋の会\"", "contentTextPrefub(Clone)  Text \"佐藤\"", "contentTextPrefub(Clone)  Text \"鈴木\"" })
					Assert.Contains(s, linked);
				app.Run("send RoundShare OnClickShare");
				Assert.Equal(app.Static("RoundData", "CompeSeq"), app.Static("RoundData", "EventSeq"));
				app.Run("send RoundSetting OnClickRoundJointSetting");
				Assert.Equal("RoundSeach", app.Scene);  // shared no more
				Assert.Null(app.Popup);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void RoundSettingsChangeEventCourseMembersAndPuttInput()
		{
			string dir;
			using (App app = RoundSetupTests.CreateRound(server, "田中", "春の会", "みどり"))
			{
				dir = app.DataDir;
				app.Run("click Next_Button", "send MenuButton OnClickSetting", "send RoundSetting OnClickEventSetting", "send RoundCreate OnClickName", "type 冬の会",
					"send RoundCreate OnClickPass", "type xyz9", "send RoundCreate OnClickReturn", "popup yes",
					"send RoundSetting OnClickCourseSetting", "send DefaultButton OnClickNext StartHall", "send StartHole OnClick10Hole",
					"send CourseSetting OnClickWeather", "send Weather OnClickWeather 2", "send Weather OnClickEnter", "send CourseSetting OnClickReturn", "popup yes");
				Assert.Equal("RoundSetting", app.Scene);
				// read back by getRound: the server took start hole "10" (a number) and weather "03"
				Assert.Equal(new object[] { 9, 2 }, new[] { app.Static("RoundData", "StartHole"), app.Static("RoundData", "WeatherClass") });
				app.Run("send RoundSetting OnClickMemberSetting", "send MemberSetting OnClickPlayer 1", "click addButtonPrefub(Clone)", "send FriendEntry OnClickInput",
					"type 鈴木", "send FriendEntry OnClickName", "send MemberSetting OnClickTeeSet 0", "click teeButtonPrefub(Clone)#3", "send MemberSetting OnClickReturn", "popup yes");
				Assert.Contains("設定を変更しました。", app.Popup);
				app.Run("popup ok", "send RoundSetting OnClickOtherPutt");
				Assert.Equal(new[] { "3", "鈴木" }, new[] { ((string[])app.Static("RoundData", "TeeID"))[0], ((string[])app.Static("RoundData", "MemberName"))[1] });  // as the server answered
				Assert.Empty(app.Errors);
			}
			using (App again = new App(server, dir))
			{
				Assert.Equal(true, again.Static("OwnerData", "InputOtherPuttFlg"));
				string info = again.Run("send Top OnClickRound", "show");  // the round in progress, as the server keeps it
				Assert.Contains("EventNameText  Text \"冬の会\"", info);
				Assert.Contains("EventPassText  Text \"xyz9\"", info);
				Assert.Contains("contentTextPrefub(Clone)  Text \"鈴木\"", info);
			}
		}
	}
}
