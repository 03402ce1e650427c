using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>Leaderboards during a round: the event board (LeaderBoard), the course ranking (LeaderBoardRanking), the drive and
	/// near-pin contests (LeaderBoardDN); from Splash, as the player runs it.</summary>
	public class BoardTests : ServerTests
	{
		/// <summary>The texts of each list row (a prefab's clone) as the player shows them, joined by spaces.</summary>
		static string[] Rows(string show)
		{
			return Regex.Matches(show.Replace("\r", ""), @"\(Clone\)\n((?:    .*\n)+)")
				.Select(m => string.Join(" ", Regex.Matches(m.Groups[1].Value, "Text \"(.*)\"").Select(t => t.Groups[1].Value))).ToArray();
		}

		/// <summary>How far the board's list is scrolled down (Scroll_List's anchoredPosition.y; a row is 56).</summary>
		static float Scroll(App app)
		{
			object list = app.Engine("GameObject").GetMethod("Find").Invoke(null, new object[] { "Scroll_List" });
			object rect = list.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(list, new object[] { app.Engine("RectTransform") });
			object pos = rect.GetType().GetProperty("anchoredPosition").GetValue(rect);
			return (float)pos.GetType().GetField("y").GetValue(pos);
		}

		/// <summary>A new player joins the open competition みどり野オープン (hole 1 of its out course a drive hole), starts the round
		/// and opens the drive contest from the leaderboard.</summary>
		static App AtOpenDriveContest(GolfServer.Server server, string name)
		{
			App app = StartTests.Register(server, name, name);
			app.Run("send Top OnClickRound", "send RoundSelect OnClickOpenCompe", "click ListButtonPrefub(Clone)#1", "send RoundShare OnClickShare",
				"send CourseSetting OnClickNext", "send MemberSetting OnClickEnter", "popup yes", "click Next_Button",
				"send MenuButton OnClickLeaderBoard", "send LeaderBoard OnClickDracon");
			Assert.Equal("LeaderBoardDN", app.Scene);
			return app;
		}

		[Fact]
		public void EventBoardRanksPlayersTogglesAndOpensTheScoreCard()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "秋の会", "しおさい", "鈴木", "田中"))
			{
				ScoreTests.EnterStrokes(app, 7, 5);  // hole 1, par 5; 田中 has no strokes yet
				app.Run("send RoundScore OnClickRightHole");
				ScoreTests.EnterStrokes(app, 5, 2);  // hole 2, par 3
				string board = app.Run("send MenuButton OnClickLeaderBoard", "show");
				Assert.Equal(new[] { "1 鈴木 -1 2", "2 山田 +4 2", "--- 田中 ±0 S" }, Rows(board));
				Assert.Contains("PlayerCountText  Text \"3\"", board);
				Assert.Contains("AverageText  Text \"+2\"", board);  // 田中's row is left out of the average
				Assert.Contains("SortCenter_Button  Button (disabled)", board);  // no drive or near-pin holes in this round
				Assert.Equal(56, Scroll(app));  // my row
				app.Run("send LeaderBoard OnClickTopRank");
				Assert.Equal(0, Scroll(app));
				app.Run("send LeaderBoard OnClickMyRank");
				Assert.Equal(56, Scroll(app));
				string card = app.Run("send LeaderBoard OnClickScoreCard", "show");
				Assert.Equal("ScoreCard", app.Scene);
				Assert.Contains("TotalScoreText0  Text \"12\"", card);
				Assert.Contains("TotalScoreText1  Text \"7\"", card);
				app.Run("send ScoreCard OnClickReturn");
				Assert.Equal("LeaderBoard", app.Scene);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void CourseRankingInsertsMyRoundAmongFinishedOnesAndGoesBack()
		{
			using (App sato = ScoreTests.StartRound(server, "佐藤", "春の会", "しおさい", "高橋"))
			{
				sato.Run("send RoundScore OnClickInputScore");
				for (int h = 0; h < 18; h++) sato.Run("send ScoreInput OnClickScore 1", "send ScoreInput OnClickScore 13", "send ScoreInput OnClickHoleRight");
				sato.Run("send ScoreInput OnClickEnter", "send RoundScore OnClickSaveAndEnd", "popup yes", "popup ok");  // 佐藤 72, 高橋 108
			}
			using (App app = ScoreTests.StartRound(server, "山田", "秋の会", "しおさい"))
			{
				ScoreTests.EnterStrokes(app, 6);
				app.Run("send RoundScore OnClickRightHole");
				ScoreTests.EnterStrokes(app, 3);  // +1 over two holes: 81 over 18
				string ranking = app.Run("send MenuButton OnClickLeaderBoard", "send LeaderBoard OnClickMonthlyRanking", "show");
				Assert.Equal(new[] { "1 佐藤 ±0 72", "2 山田 +9 81", "3 高橋 +36 108" }, Rows(ranking));
				foreach (string s in new[] { "MyRankText  Text \"2\"", "MyGrossText  Text \"81\"", "PlayerCountText  Text \"3\"", "AverageText  Text \"+15\"" })
					Assert.Contains(s, ranking);
				string board = app.Run("send LeaderBoardRanking OnClickEvent", "show");
				Assert.Equal("LeaderBoard", app.Scene);
				Assert.Equal(new[] { "1 山田 +1 2" }, Rows(board));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void RankingOfManyRoundsDrawsTheRowsAroundMine()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "秋の会", "しおさい"))
			{
				app.Run("send MenuButton OnClickLeaderBoard", "send LeaderBoard OnClickMonthlyRanking");
				// 150 rounds as listAllLeaderboard gives them, gross 0..149; 山田's gross is par 72 before any hole
				var rounds = Enumerable.Range(0, 150).Select(i => (object)new Dictionary<string, object>
				{
					["ranking"] = i + 1, ["ranking_rate"] = i + 1, ["mem_no"] = "-1", ["mem_name"] = "P" + i, ["score"] = i - 72, ["gross"] = i, ["tee_id"] = "",
				}).ToList();
				Type ranking = app.AppType("LeaderBoardRanking");
				ranking.GetField("leaderBoardList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, rounds);
				ranking.GetProperty("WasInputPlayerData").SetValue(null, false);
				string[] rows = Rows(app.Run("send LeaderBoardRanking OnClickMyRank", "show"));
				Assert.Equal(99, rows.Length);  // 49 rows above mine and 49 below
				Assert.Equal(new[] { "24 P23 -49 23", "73 山田 ±0 72", "122 P120 +48 120" }, new[] { rows[0], rows[49], rows[98] });
				Assert.Equal(56 * 49, Scroll(app));
			}
		}

		[Fact]
		public void DriveContestListsTheEventsRecordsBestFirstAndDeletesThisRoundsOne()
		{
			using (App sato = AtOpenDriveContest(server, "佐藤"))
				sato.Run("send LeaderBoardDN OnClickMember 0", "send LeaderBoardDN OnClickDNInput", "type 250", "send LeaderBoardDN OnClickInputDN");
			using (App app = AtOpenDriveContest(server, "山田"))
			{
				Assert.Equal(new[] { "1 佐藤 250" }, Rows(app.Run("show")));  // another round of the competition
				string list = app.Run("send LeaderBoardDN OnClickMember 0", "send LeaderBoardDN OnClickDNInput", "type 2x705", "send LeaderBoardDN OnClickInputDN", "show");
				Assert.Equal(new[] { "1 山田 270", "--- 佐藤 250" }, Rows(list));  // digits only, at most 3
				Assert.Contains("DN_InputField  InputField \"270\"", list);
				Assert.Equal(new[] { "1 佐藤 250" }, Rows(app.Run("send LeaderBoardDN OnClickDeleteDN", "show")));
				app.Run("send LeaderBoardDN OnClickGross");
				Assert.Equal("LeaderBoard", app.Scene);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void ContestNeedsAPlayerAndARecordToDelete()
		{
			using (App app = AtOpenDriveContest(server, "山田"))
			{
				Assert.Contains("プレイヤーが選択されていません。", app.Run("send LeaderBoardDN OnClickDNInput", "type 250", "send LeaderBoardDN OnClickInputDN"));
				Assert.Contains("削除できる記録が存在しません。", app.Run("popup ok", "send LeaderBoardDN OnClickDeleteDN"));
				Assert.Empty(Rows(app.Run("popup ok", "show")));
			}
		}

		[Fact]
		public void RecordMadeOfflineIsKeptAndResentByTheNextSync()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "秋の会", "しおさい", "鈴木"))
			{
				// hole 1 (par 5) made a drive hole during play: RoundSetting → CourseSetting → DrivingSet
				app.Run("send MenuButton OnClickSetting", "send RoundSetting OnClickCourseSetting", "send CourseSetting OnClickDN", "send DrivingSet OnClickDN 0",
					"send DrivingSet OnClickEnter", "send CourseSetting OnClickReturn", "popup yes", "send MenuButton OnClickLeaderBoard", "send LeaderBoard OnClickDracon");
				PropertyInfo address = app.AppType("APIData").GetProperty("Address");
				object online = address.GetValue(null);
				address.SetValue(null, "127.0.0.1:1/");  // the server cannot be reached
				app.Run("send LeaderBoardDN OnClickMember 1", "send LeaderBoardDN OnClickDNInput", "type 230", "send LeaderBoardDN OnClickInputDN");
				Assert.Contains("通信エラーが発生しました。", app.Popup);
				Assert.Equal(new[] { "1 鈴木 230" }, Rows(app.Run("popup ok", "show")));  // shown from the kept record
				string prefs = Path.Combine(app.DataDir, "persistent", "PlayerPrefs.json");
				Assert.Contains("failDraconJson", File.ReadAllText(prefs));
				address.SetValue(null, online);
				app.Run("send LeaderBoardDN OnClickGross", "send LeaderBoard OnClickDracon");
				Assert.DoesNotContain("failDraconJson", File.ReadAllText(prefs));
				Assert.Equal(new[] { "1 鈴木 230" }, Rows(app.Run("show")));  // now from the server
				// opened on the near pin, which has no hole here, then switched to the drive contest
				Assert.Contains("InputButton  Button (disabled)", app.Run("send LeaderBoardDN OnClickGross", "send LeaderBoard OnClickNearPin", "show"));
				Assert.Contains("InputButton  Button\n", app.Run("send LeaderBoardDN OnClickDracon", "show").Replace("\r", ""));
			}
		}
	}
}
