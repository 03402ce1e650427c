using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>Round history: the list (HistoryList), stats, a past round (HistoryRound) with its score card, deletion and edit,
	/// the round memo (RoundMemo) and the per-hole map view (HistoryNavi); from Splash, as the player runs it.</summary>
	public class HistoryTests : ServerTests
	{
		static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

		/// <summary>On RoundScore: row 0 plays all 18 holes at par + <paramref name="over"/> (2 putts), then saves and ends: left on Top.</summary>
		internal static void PlayAndEnd(App app, int over)
		{
			app.Run("send RoundScore OnClickInputScore");
			for (int h = 0; h < 18; h++) app.Run("send ScoreInput OnClickScore " + (over + 1), "send ScoreInput OnClickHoleRight");
			app.Run("send ScoreInput OnClickEnter", "send RoundScore OnClickSaveAndEnd", "popup yes", "popup ok");
			Assert.Equal("Top", app.Scene);
		}

		/// <summary>山田 plays 春の会 at しおさい at par (with the guest 鈴木, whose strokes at hole 1 are entered and cleared, the
		/// others left out), then 秋の会 at ひばり in bogeys (<paramref name="autumnSetting"/>: commands on its CourseSetting): left on Top
		/// with two finished rounds.</summary>
		public static App TwoRounds(GolfServer.Server server, params string[] autumnSetting)
		{
			App app = ScoreTests.StartRound(server, "山田", "春の会", "しおさい", "鈴木");
			app.Run("send RoundScore OnClickInputScore");
			app.Run(Enumerable.Repeat("send ScoreInput OnClickScoreLeft 1", 4).Append("send ScoreInput OnClickEnter").ToArray());  // 3, 2, 1, クリア
			PlayAndEnd(app, 0);
			app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "click CreateButtonPrefub(Clone)", "send RoundCreate OnClickName", "type 秋の会",
				"send RoundCreate OnClickGolfCourse", "set SearchBar ひばり", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)",
				"send GolfCourseSet OnClickEnter", "click Next_Button");
			app.Run(autumnSetting);
			app.Run("send CourseSetting OnClickNext", "popup cancel", "send MemberSetting OnClickEnter", "popup yes", "click Next_Button");
			PlayAndEnd(app, 1);
			return app;
		}

		/// <summary>The device's app again, its store now holding a paid membership (the purchase goes through androidPurchase).</summary>
		static App Paid(GolfServer.Server server, App app)
		{
			string dir = app.DataDir;
			app.Dispose();
			App paid = new App(server, dir, purchase: true);
			Assert.Equal(false, paid.Static("OwnerData", "NonBillingFlg"));
			return paid;
		}

		/// <summary>Posts JSON to the server as the member's device would.</summary>
		static JsonElement Post(GolfServer.Server server, App app, string path, object body)
		{
			var d = JsonSerializer.Deserialize<Dictionary<string, object>>(JsonSerializer.Serialize(body));
			d["mem_no"] = app.Static("OwnerData", "MemberID");
			d["device_id"] = app.AppType("Util").GetMethod("GetDeviceID").Invoke(null, null);
			using (var http = new HttpClient())
				return JsonDocument.Parse(http.PostAsync("http://127.0.0.1:" + server.Port + "/" + path, new StringContent(JsonSerializer.Serialize(d), Encoding.UTF8,
					"application/json")).Result.Content.ReadAsStringAsync().Result).RootElement;
		}

		/// <summary>The texts of each list row (a prefab's clone) as the player shows them, joined by spaces; only <paramref name="list"/>'s rows if given.</summary>
		static string[] Rows(string show, string list = null)
		{
			show = show.Replace("\r", "");
			if (list != null) show = Regex.Match(show, "  " + list + @"\n((?:    .*\n)*)").Groups[1].Value;
			return Regex.Matches(show, @"\(Clone\).*\n((?:      .*\n)+)")
				.Select(m => string.Join(" ", Regex.Matches(m.Groups[1].Value, "Text \"(.*)\"").Select(t => t.Groups[1].Value))).ToArray();
		}

		[Fact]
		public void HistoryListsRoundsLatestFirstSortsByScoreAndFiltersByGolfCourse()
		{
			using (App app = TwoRounds(server))
			{
				string autumn = "90 36 " + Today + " 秋の会 ひばり高原ゴ… OUT×IN", spring = "72 36 " + Today + " 春の会 しおさいベイ… OUT×IN";
				Assert.Equal(new[] { autumn, spring }, Rows(app.Run("send Top OnClickRoundHistory", "show")));
				Assert.Equal(new[] { spring, autumn }, Rows(app.Run("send HistoryList OnClickSortScoreButton", "show")));
				string filtered = app.Run("send HistoryList OnClickGolfCourse", "set SearchBar ひばり", "send GolfCourseSelect OnClickSearch",
					"click lightGrayButton(Clone)", "show");
				Assert.Equal(new[] { autumn }, Rows(filtered));
				Assert.Contains("GolfCourse_Button\n  Text  Text \"ひばり高原ゴ…\"", filtered.Replace("\r", ""));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void PeriodSettingChoosesThePlayDaysTheListShows()
		{
			// 秋の会 is played four months ago (a day past the 13th: the 20th button), 春の会 today
			using (App app = TwoRounds(server, "send DefaultButton OnClickNext PlayDay", "send PlayDay OnClickPrevMonth", "send PlayDay OnClickPrevMonth",
				"send PlayDay OnClickPrevMonth", "send PlayDay OnClickPrevMonth", "send PlayDay OnClickDay 20"))
			{
				Assert.Equal(2, Rows(app.Run("send Top OnClickRoundHistory", "show")).Length);  // 6ヶ月
				string month = app.Run("send HistoryList OnClickPeriodButton", "click 1Month_Button", "show");
				Assert.Equal(new[] { "72 36 " + Today + " 春の会 しおさいベイ… OUT×IN" }, Rows(month));
				Assert.Contains("EditText  Text \"1ヶ月\"", month);
				Assert.Equal(2, Rows(app.Run("send HistoryList OnClickPeriodButton", "click All_Button", "show")).Length);
				app.Run("send HistoryList OnClickPeriodButton", "click Return_Button");
				Assert.Equal("0", app.Static("HistoryList", "strPeriodCode"));  // returned with no change
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void PastRoundStatsAskAFreeMemberToJoinAndShowAPaidMemberThatRoundsFigures()
		{
			App app = ScoreTests.StartRound(server, "山田", "春の会", "しおさい");
			app.Run("send RoundScore OnClickInputScore", "send ScoreInput OnClickScore 0");  // a birdie on hole 1, then bogeys, 2 putts a hole
			for (int h = 1; h < 18; h++) app.Run("send ScoreInput OnClickHoleRight", "send ScoreInput OnClickScore 2");
			app.Run("send ScoreInput OnClickEnter", "send RoundScore OnClickSaveAndEnd", "popup yes", "popup ok");
			app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "load HistoryRoundStats");  // the server's answer for a free member
			Assert.Contains("有料会員登録が必要です", app.Popup);
			using (App paid = Paid(server, app))
			{
				string stats = paid.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickStatsButton", "show");
				Assert.Equal("HistoryRoundStats", paid.Scene);
				// 88 on par 72: par on, par kept and a birdie on 1 hole of 18 (6%); handicap (88 - 72) x 0.8
				foreach (string s in new[] { "Round\n    Player  Text \"1\"", "BestScore\n    Player  Text \"88\"", "Average\n    Player  Text \"88.0\"",
					"Handi\n    Player  Text \"12.8\"", "Par_On\n    Player  Text \"6%\"", "Par_Keep\n    Player  Text \"6%\"", "Birdy\n    Player  Text \"6%\"",
					"Eagle\n    Player  Text \"0%\"", "Pat\n    Player  Text \"2.00\"", "Recover\n    Player  Text \"0%\"" })
					Assert.Contains(s, stats.Replace("\r", ""));
				paid.Run("click Return_Button");
				Assert.Equal("HistoryRound", paid.Scene);
				Assert.Empty(paid.Errors);
			}
		}

		[Fact]
		public void StatsAskAFreeMemberToJoinAndShowAPaidMembersAverages()
		{
			App app = TwoRounds(server);
			app.Run("send Top OnClickRoundHistory", "send HistoryList OnClickStatsTab");
			Assert.Contains("有料会員登録が必要です", app.Popup);
			app.Run("popup yes");
			Assert.Equal("MemberEntryiPhone", app.Scene);
			using (App paid = Paid(server, app))
			{
				string stats = paid.Run("send Top OnClickRoundHistory", "send HistoryList OnClickStatsTab", "show").Replace("\r", "");
				Assert.DoesNotContain("Score_Panel", stats);
				// 72 and 90: par-on on every hole of the first (par in 2 putts), on none of the second
				foreach (string s in new[] { "Round\n      Player  Text \"2\"", "BestScore\n      Player  Text \"72\"", "Average\n      Player  Text \"81.0\"",
					"Handi\n      Player  Text \"7.2\"", "Par_On\n      Player  Text \"50%\"", "Par_Keep\n      Player  Text \"50%\"", "Pat\n      Player  Text \"2.00\"",
					"Average\n      Player  Text \"81.0\"\n      Course  Text \"81.0\"" })
					Assert.Contains(s, stats);
				Assert.Empty(paid.Errors);
			}
		}

		[Fact]
		public void PastRoundShowsItsSummaryAndScoreCardAndIsDeleted()
		{
			using (App app = TwoRounds(server))
			{
				string round = app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#2", "show");
				foreach (string s in new[] { "Score_Text  Text \"72\"", "Putt_Text  Text \"36\"", "Date_Text  Text \"" + Today, "Event_Text  Text \"春の会\"",
					"Links_Text  Text \"しおさいベイ…\"", "Course_Text  Text \"OUT×IN\"" })
					Assert.Contains(s, round);
				string card = app.Run("send HistoryRound OnClickScoreButton", "show");
				Assert.Equal("ScoreCard", app.Scene);
				foreach (string s in new[] { "NameText0  Text \"山田\"", "TotalScoreText0  Text \"72\"", "NameText1  Text \"鈴木\"", "TotalScoreText1  Text \"0\"" })
					Assert.Contains(s, card);
				app.Run("send ScoreCard OnClickReturn", "send HistoryRound OnClickMapButton");
				Assert.Contains("有料会員登録が必要です", app.Popup);  // the map history is for paid members
				app.Run("popup cancel", "send HistoryRound OnClickDeleteButton");
				Assert.Contains("このラウンド履歴を削除します。", app.Popup);
				string list = app.Run("popup yes", "show");
				Assert.Equal("HistoryList", app.Scene);
				Assert.Equal(new[] { "90 36 " + Today + " 秋の会 ひばり高原ゴ… OUT×IN" }, Rows(list));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void PastRoundsLeaderboardShowsItsBoardItsContestsAndTheCourseRanking()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "春の会", "しおさい", "鈴木"))
			{
				// hole 1 (par 5) made a drive hole and hole 2 (par 3) a near-pin hole during play; 鈴木 drives 230 yards at hole 1
				app.Run("send MenuButton OnClickSetting", "send RoundSetting OnClickCourseSetting", "send CourseSetting OnClickDN", "send DrivingSet OnClickDN 0",
					"send DrivingSet OnClickDN 1", "send DrivingSet OnClickEnter", "send CourseSetting OnClickReturn", "popup yes", "send MenuButton OnClickLeaderBoard",
					"send LeaderBoard OnClickDracon", "send LeaderBoardDN OnClickMember 1", "send LeaderBoardDN OnClickDNInput", "type 230",
					"send LeaderBoardDN OnClickInputDN", "send MenuButton OnClickScore");
				PlayAndEnd(app, 0);
				string board = app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickLeaderBoardButton", "show");
				string[] gross = Rows(board, "Gross_ScrollList");
				Assert.Equal(new[] { "1 山田 ±0 72", "2 鈴木 ±0 [S]" }, gross);
				foreach (string s in new[] { "PlayerCount_Text  Text \"2\"", "Average_Text  Text \"±0\"", "MyDataBoard\n  Rank_Text  Text \"1\"" })
					Assert.Contains(s, board.Replace("\r", ""));
				string near = app.Run("send HistoryLeaderBoard OnClickNearPinButton", "show");
				Assert.Empty(Rows(near, "DN_ScrollList"));
				Assert.Contains("Hole1_Button  Button\n  Text  Text \"2\"", near.Replace("\r", ""));
				string drive = app.Run("send HistoryLeaderBoard OnClickDrConButton", "show");
				Assert.Equal(new[] { "1 鈴木 230" }, Rows(drive, "DN_ScrollList"));
				Assert.Contains("Hole1_Button  Button\n  Text  Text \"1\"", drive.Replace("\r", ""));
				Assert.Equal(gross, Rows(app.Run("send HistoryLeaderBoard OnClickGrossButton", "show"), "Gross_ScrollList"));  // not drawn twice
				string ranking = app.Run("send HistoryLeaderBoard OnClickRankTab", "show");
				Assert.Equal(new[] { "1 山田 ±0 72" }, Rows(ranking, "Ranking_ScrollList"));  // the guest with no strokes has no round to rank
				Assert.Equal(gross, Rows(app.Run("send HistoryLeaderBoard OnClickEventTab", "show"), "Gross_ScrollList"));
				app.Run("send HistoryLeaderBoard OnClickReturnButton");
				Assert.Equal("HistoryRound", app.Scene);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void RankingTabOpensAfterTheBoardFailedToLoad()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "春の会", "しおさい"))
			{
				PlayAndEnd(app, 0);
				app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1");
				// the leaderboard button, frame by frame, and the server out of reach once the board's screen is up
				object round = app.Engine("GameObject").GetMethod("Find").Invoke(null, new object[] { "HistoryRound" });
				round.GetType().GetMethod("SendMessage", new[] { typeof(string) }).Invoke(round, new object[] { "OnClickLeaderBoardButton" });
				while (app.Scene != "HistoryLeaderBoard") app.Run("frames 1");
				System.Reflection.PropertyInfo address = app.AppType("APIData").GetProperty("Address");
				object online = address.GetValue(null);
				address.SetValue(null, "127.0.0.1:1/");
				Assert.Contains("通信エラーが発生しました。", app.Run("frames 100"));
				address.SetValue(null, online);
				Assert.Empty(Rows(app.Run("popup ok", "show"), "Gross_ScrollList"));  // no board, so no row of mine
				Assert.Equal(new[] { "1 山田 ±0 72" }, Rows(app.Run("send HistoryLeaderBoard OnClickRankTab", "show"), "Ranking_ScrollList"));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void RoundEditSavesChangedStrokesAndAClearedScoreStepsDownToOne()
		{
			using (App app = TwoRounds(server))
			{
				app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#2", "send HistoryRound OnClickRoundEditButton");
				Assert.Contains("EditText  Text \"終了\"", app.Run("show"));
				Assert.Contains("ScoreText10  Text \"クリア\"", app.Run("send RoundScore OnClickInputScore", "show"));  // 鈴木's cleared hole 1
				string hole = app.Run("send ScoreInput OnClickScoreLeft 1", "send ScoreInput OnClickScore 0", "send ScoreInput OnClickEnter", "show");
				Assert.Contains("ScoreText0  Text \"4\"", hole);
				Assert.Contains("ScoreText1  Text \"1\"", hole);
				app.Run("send RoundScore OnClickSimulationEnd");
				Assert.Contains("ラウンド編集を保存して終了しますか？", app.Popup);
				Assert.Contains("Score_Text  Text \"71\"", app.Run("popup yes", "popup ok", "show"));
				Assert.Equal("HistoryRound", app.Scene);
				Assert.Contains("71 36 " + Today + " 春の会 しおさいベイ… OUT×IN", Rows(app.Run("send HistoryRound OnClickReturnButton", "show")));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void MemoIsForPaidMembersKeepsSixteenLinesAndAnUnsavedSameLengthEditAsksFirst()
		{
			App app = ScoreTests.StartRound(server, "山田", "春の会", "しおさい");
			PlayAndEnd(app, 0);
			app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickMemoButton");
			Assert.Contains("有料会員登録が必要です", app.Popup);
			string kept = string.Join("\n", Enumerable.Range(1, 16)), edited = kept.Replace("16", "61");
			using (App paid = Paid(server, app))
			{
				string memo = paid.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickMemoButton",
					"set InputField " + string.Join("\n", Enumerable.Range(1, 20)), "show");
				Assert.Contains("Text  Text \"" + kept.Replace("\n", "\\n") + "\"", memo);
				Assert.Contains("Billboard_Text  Text \"メモ *\"", memo);
				paid.Run("send RoundMemo OnClickSaveButton", "send HistoryRound OnClickMemoButton");
				Assert.Contains("Billboard_Text  Text \"メモ *\"", paid.Run("set InputField " + edited, "show"));  // as long as the saved memo, still a change
				paid.Run("send RoundMemo OnClickReturnButton");
				Assert.Contains("変更を保存せずにメモを終了しますか？", paid.Popup);
				paid.Run("popup cancel", "send RoundMemo OnClickSaveButton");
				Assert.Equal("HistoryRound", paid.Scene);
			}
			using (App again = new App(server, app.DataDir, purchase: true))
			{
				string memo = again.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickMemoButton", "show");
				Assert.Contains("Text  Text \"" + edited.Replace("\n", "\\n") + "\"", memo);  // from the server
				Assert.Contains("Billboard_Text  Text \"メモ  \"", memo);
				Assert.Empty(again.Errors);
			}
		}

		[Fact]
		public void MapHistoryShowsAPaidMemberEachHolesStatsAndASwipeTurnsTheHole()
		{
			App app = ScoreTests.StartRound(server, "山田", "春の会", "みどり野");
			string compe = (string)app.Static("RoundData", "CompeSeq");
			app.Run("send MenuButton OnClickNavi", "send Navi OnClickBunkerButton", "send Navi OnClickObButton", "send Navi OnClickPenaButton", "send Navi OnClickScore");
			PlayAndEnd(app, 0);
			// hole 1's tee shot as the navi's shot points would send it
			Post(server, app, "v2RoundScore/inputScore", new { compe_seq = compe, group_id = "A", member_list = new[] { new { mem_no = app.Static("OwnerData", "MemberID"),
				score_list = new Dictionary<string, object> { ["1"] = new { tee_off_club_class = "1", fair_class = "20", dr_yds = "245" } } } } });
			using (App paid = Paid(server, app))
			{
				string hole1 = paid.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickMapButton", "show");
				Assert.Equal("HistoryNavi", paid.Scene);
				foreach (string s in new[] { "HoleNum_Text  Text \"1\"", "Driving_Text  Text \"245\"", "Score_Text  Text \"5\"", "Putt_Text  Text \"2\"",
					"TeeShot_Text  Text \"1W\"", "Fairway_Text  Text \"◎\"", "ParOn_Text  Text \"◎\"", "SandSave_Text  Text \"×\"", "Penalty_Text  Text \"1\"", "OB_Text  Text \"1\"" })
					Assert.Contains(s, hole1);
				string hole2 = paid.Run("drag 480 900 560 900", "show");
				foreach (string s in new[] { "HoleNum_Text  Text \"2\"", "Score_Text  Text \"3\"", "TeeShot_Text  Text \"\"", "SandSave_Text  Text \"\"", "OB_Text  Text \"\"" })
					Assert.Contains(s, hole2);
				paid.Run("send HistoryNavi OnClickReturnButton");
				Assert.Equal("HistoryRound", paid.Scene);
				Assert.Empty(paid.Errors);
			}
		}

		[Fact]
		public void NextHundredRowLoadsTheRoundsPastTheFirstHundred()
		{
			using (App app = StartTests.Register(server, "田中", "たな"))
			{
				// 101 rounds held out through the server's own paths (as other devices' rounds would be)
				for (int i = 1; i <= 101; i++)
				{
					string compe = Post(server, app, "v2RoundSet/inputRound", new { golf_course_id = "1002", out_course_id = "1", in_course_id = "2", compe_name = "練習" + i,
						play_date = Today, member_list = new[] { new { mem_no = app.Static("OwnerData", "MemberID"), mem_name = "田中", tee_id = "2" } } })
						.GetProperty("compe_seq").GetString();
					Post(server, app, "v2RoundEnd/holeoutRound", new { compe_seq = compe, group_id = "A" });
				}
				string[] first = Rows(app.Run("send Top OnClickRoundHistory", "scroll ListPanel 11500", "show"));
				Assert.Contains("    次の100件 ", first);
				Assert.Contains("0 -- " + Today + " 練習2 しおさいベイ… OUT×IN", first);
				Assert.DoesNotContain(first, r => r.Contains("練習1 "));
				Assert.Contains("0 -- " + Today + " 練習1 しおさいベイ… OUT×IN", Rows(app.Run("click ListButtonPrefub(Clone)#1", "show")));
				Assert.Empty(app.Errors);
			}
		}
	}
}
