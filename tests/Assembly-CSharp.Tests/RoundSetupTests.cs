using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace AppTests
{
	/// <summary>Round setup: round menu and lists, course search, course setup, members and tees, round info.</summary>
	public class RoundSetupTests : ServerTests
	{
		/// <summary>A round made through the player, left on RoundInfo: registers <paramref name="owner"/>, then RoundSelect →
		/// RoundList → RoundCreate (name) → GolfCourseSelect (first hit for <paramref name="course"/>) → GolfCourseSet →
		/// CourseSetting (as it starts) → MemberSetting: each of <paramref name="members"/> is a guest's name or a friend's player ID.</summary>
		public static App CreateRound(GolfServer.Server server, string owner, string eventName, string course, params string[] members)
		{
			App app = StartTests.Register(server, owner, owner);
			app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)",
				"send RoundCreate OnClickName", "type " + eventName, "send RoundCreate OnClickGolfCourse", "set SearchBar " + course,
				"send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)", "send GolfCourseSet OnClickEnter",
				"click Next_Button", "send CourseSetting OnClickNext", "popup cancel");
			for (int i = 0; i < members.Length; i++)
			{
				bool id = members[i].All(char.IsDigit);
				app.Run("send MemberSetting OnClickPlayer " + (i + 1), "click addButtonPrefub(Clone)", id ? "send FriendEntry OnClickIDInput"
					: "send FriendEntry OnClickInput", "type " + members[i], id ? "send FriendEntry OnClickID" : "send FriendEntry OnClickName");
			}
			app.Run("send MemberSetting OnClickEnter", "popup yes");
			if (app.Popup != null) app.Run("popup ok");  // the notice that members were invited
			Assert.Equal("RoundInfo", app.Scene);
			return app;
		}

		static string PlayerId(GolfServer.Server server, string name, out string dataDir)
		{
			using (App app = StartTests.Register(server, name, name))
			{
				dataDir = app.DataDir;
				return (string)app.Static("OwnerData", "OpenMemberID");
			}
		}

		[Fact]
		public void RoundMenuListsMadeAndInvitedRoundsAndDeletesThem()
		{
			string satoId = PlayerId(server, "佐藤", out string satoDir);
			using (App app = CreateRound(server, "山田", "秋の会", "しおさい", "鈴木", satoId))
			{
				string list = app.Run("send RoundInfo OnClickReturn", "send Top OnClickRound", "send RoundSelect OnClickCreate", "show");
				Assert.Contains("ListTitleText  Text \"あなたが作成したラウンド(1/10)\"", list);
				Assert.Contains("TitleText  Text \"秋の会\"", list);
				Assert.Contains("CourseText  Text \"OUTxIN\"", list);
				app.Run("send RoundList OnClickEdit", "click Lock_Button", "click ListDelet_Button");
				Assert.Contains("削除します", app.Popup);
				Assert.Contains("あなたが作成したラウンド(0/10)", app.Run("popup yes", "show"));
			}
			using (App sato = new App(server, satoDir))
			{
				Assert.DoesNotContain("InviteImage  Image (hidden)", sato.Run("show"));
				string list = sato.Run("send Top OnClickRound", "send RoundSelect OnClickInvite", "show");
				Assert.Contains("招待されているラウンド(1/10)", list);
				Assert.Contains("TitleText  Text \"秋の会\"", list);
				Assert.Contains("(0/10)", sato.Run("send InvitationRoundList OnClickEdit", "click Lock_Button", "click ListDelet_Button", "popup yes", "show"));
				Assert.Contains("InviteIcon  Image (hidden)", sato.Run("send InvitationRoundList OnClickReturn", "show"));
				Assert.Empty(sato.Errors);
			}
		}

		[Fact]
		public void FindGolfCourseShowsItsDetailAndKeepsItInHistory()
		{
			using (App app = StartTests.Register(server, "田中", "たな"))
			{
				app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)", "send RoundCreate OnClickGolfCourse",
					"send GolfCourseSelect OnClickSearchInput", "type ゴルフ", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)");
				string detail = app.Run("show");
				Assert.Contains("北山ヒルズゴルフクラブ\\n京都府北山市丘の上9-10\\n3152Y (EAST)\\n3189Y (WEST)\\n3226Y (SOUTH)", detail);
				Assert.Contains("Text \"075-000-1004\"", detail);
				string hour = DateTime.Now.ToString("HH"), map = app.Run("send GolfCourseSet OnClickMap", "popup yes");
				Assert.Matches("OpenURL: https://maps.google.co.jp/maps\\?daddr=%22%E5%8C%97.*&time=(" + hour + "|" + DateTime.Now.ToString("HH") + "):", map);
				Assert.Contains("OpenURL: tel:0750001004", app.Run("send GolfCourseSet OnClickTel", "popup yes"));
				string create = app.Run("send GolfCourseSet OnClickEnter", "show");
				Assert.Contains("GolfCourseText  Text \"北山ヒルズゴ…\"", create);
				Assert.DoesNotContain("Next_Button  Button (disabled)", create);
				string history = app.Run("send RoundCreate OnClickGolfCourse", "send GolfCourseSelect OnClickHistoryTab", "show");
				Assert.Single(history.Split('\n'), l => l.Contains("AddressText"));
				Assert.Contains("AddressText  Text \"京都府北山市…\"", history);
			}
		}

		[Fact]
		public void NextWaitsForACourseAndSearchNeedsAWordThatHits()
		{
			using (App app = StartTests.Register(server, "小林", "こば"))
			{
				string create = app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)", "click Next_Button", "show");
				Assert.Contains("(Next_Button is disabled)", create);
				Assert.Contains("GolfCourseText  Text \"ゴルフ場選択\"", create);
				Assert.Equal("RoundCreate", app.Scene);
				Assert.Contains("検索語句が空です。", app.Run("send RoundCreate OnClickGolfCourse", "send GolfCourseSelect OnClickSearch"));
				Assert.Contains("検索結果が0件です。", app.Run("popup ok", "set SearchBar zzz", "send GolfCourseSelect OnClickSearch"));
				string found = app.Run("popup ok", "set SearchBar 長野", "send GolfCourseSelect OnClickSearch", "show");  // by address; the closed course is not listed
				Assert.Single(found.Split('\n'), l => l.Contains("AddressText"));
				Assert.Contains("ひばり高原", found);
			}
		}

		[Fact]
		public void CourseHistoryKeepsTheLastTenNewestFirst()
		{
			string dir = Directory.CreateTempSubdirectory("golfapp").FullName;
			App.Made.Add(dir);
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", dir);
			foreach (int id in Enumerable.Range(1, 12).Append(5))
				Util.SaveGolfCourseSelectData(new Dictionary<string, string> { ["golf_course_id"] = id.ToString() });
			var history = (List<object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("golfCourseSelectData"));
			Assert.Equal(new[] { "5", "12", "11", "10", "9", "8", "7", "6", "4", "3" }, history.Select(h => ((Dictionary<string, object>)h)["golf_course_id"]));
		}

		[Fact]
		public void CreateRoundWithCourseSetupGuestFriendAndTee()
		{
			string satoId = PlayerId(server, "佐藤", out _);
			using (App app = StartTests.Register(server, "山田", "やま"))
			{
				string setup = app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)",
					"send RoundCreate OnClickName", "type 秋の会", "send RoundCreate OnClickPass", "type abc123", "send RoundCreate OnClickInfo", "type 8時集合",
					"send RoundCreate OnClickGolfCourse", "set SearchBar しおさい", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)",
					"send GolfCourseSet OnClickEnter", "click Next_Button",
					"send CourseSetting OnClickWeather", "send Weather OnClickWeather 2", "send Weather OnClickWind 3", "send Weather OnClickEnter",
					"send DefaultButton OnClickNext CourseSelect", "click lightGrayButtonPrefub(Clone)#4", "send CourseSelect OnClickEnter",
					"send DefaultButton OnClickNext StartHall", "send StartHole OnClick10Hole",
					"send DefaultButton OnClickNext PlayDay", "send PlayDay OnClickNextMonth", "send PlayDay OnClickDay 20",
					"send CourseSetting OnClickDN", "send DrivingSet OnClickDN 1", "send DrivingSet OnClickDN 11", "send DrivingSet OnClickEnter", "show");
				foreach (string s in new[] { "CourseText  Text \"OUTxWEST\"", "WindText  Text \"中風\"", "StartHoleText  Text \"10ホール\"",
					"PlayDateText  Text \"" + DateTime.Today.AddMonths(1).ToString("yyyy-MM-"), "DrnearText  Text \"設定あり\"" })
					Assert.Contains(s, setup);
				int[] yds = (int[])app.Static("RoundData", "Yds");
				Assert.Equal(new[] { 3152, 3226 }, new[] { yds.Take(9).Sum(), yds.Skip(9).Sum() });  // OUT and WEST, regular tee, A green
				app.Run("send CourseSetting OnClickNext", "popup cancel",
					"send MemberSetting OnClickPlayer 1", "click addButtonPrefub(Clone)", "send FriendEntry OnClickInput", "type 鈴木", "send FriendEntry OnClickName",
					"send MemberSetting OnClickPlayer 2", "click addButtonPrefub(Clone)", "send FriendEntry OnClickIDInput", "type " + satoId, "send FriendEntry OnClickID",
					"send MemberSetting OnClickTeeSet 1", "click teeButtonPrefub(Clone)#3");
				Assert.Equal("4", ((string[])app.Static("MemberSetting", "MemberTeeID"))[1]);  // 鈴木 plays from the ladies' tee
				app.Run("send MemberSetting OnClickEnter", "popup yes");
				Assert.Contains("招待しました", app.Popup);
				string info = app.Run("popup ok", "show");
				foreach (string s in new[] { "EventNameText  Text \"秋の会\"", "EventPassText  Text \"abc123\"", "InfoText  Text \"8時集合\"",
					"Text \"WEST\"", "Text \"10ホール\"", "Text \"山田\"", "Text \"鈴木\"", "Text \"佐藤\"" })
					Assert.Contains(s, info);
				var drnear = (string[,])app.Static("RoundData", "DrNearList");
				Assert.Equal(new[] { "03", "03", "01" }, new[] { drnear[0, 1], drnear[2, 2], drnear[2, 0] });  // only hole 2 of OUT and 3 of WEST
				Assert.Equal(new object[] { 2, 3, 9 }, new[] { app.Static("RoundData", "WeatherClass"), app.Static("RoundData", "WindClass"), app.Static("RoundData", "StartHole") });
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void TwoCourseClubLocksTheCoursePairAndOffersItsGreens()
		{
			using (App app = StartTests.Register(server, "中村", "なか"))
			{
				string setup = app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)", "send RoundCreate OnClickGolfCourse",
					"set SearchBar ひばり", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)", "send GolfCourseSet OnClickEnter", "click Next_Button", "show");
				Assert.Contains("Course_Button\n  Button  Button (disabled)", setup);
				Assert.Contains("Green_Button\n  Button  Button\n", setup);
				Assert.Contains("GreenText  Text \"Bグリーン\"", app.Run("send DefaultButton OnClickNext GreenSet", "click buttonPrefub(Clone)#2", "show"));
				Assert.Equal(3177, ((int[])app.Static("RoundData", "Yds")).Take(9).Sum());  // OUT from the regular tee to the B green
			}
		}

		[Fact]
		public void RoundInfoShowsTheEventAndInvitesByMail()
		{
			using (App app = CreateRound(server, "<山田>", "春の<会>", "ひばり", "鈴木"))
			{
				string info = app.Run("show");
				Assert.Matches("EventCodeText  Text \"\\d\\d \\d{4} \\d{4}\"", info);
				Assert.Contains("EventPassText  Text \"\"", info);
				Assert.Contains("CreateText  Text \"<山田>\"", info);
				Assert.Contains("PlayDateText  Text \"" + DateTime.Today.ToString("yyyy-MM-dd") + "\"", info);
				string mail = Uri.UnescapeDataString(app.Run("click Mail_Button"));
				foreach (string s in new[] { "mailto:?subject=GOLFGEAR「ラウンド招待のお知らせ」", "あなたは＜山田＞からラウンドに招待されました。",
					"コース名:ひばり高原ゴルフコース", "イベントパスワード:設定なし", "イベント名:春の＜会＞", "INコース名:IN\nスタート:1ホール\n[ラウンドメンバー]\n＜山田＞\n鈴木" })
					Assert.Contains(s, mail);
			}
		}
	}
}
