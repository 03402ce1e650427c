using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>The course navigation (scene Navi) during a round on みどり野 (golf course 1001, which has a map): hole map and
	/// distances, GPS and compass, aim point, shot points, hole stats; from Splash, as the player runs it.</summary>
	public class NaviTests : ServerTests
	{
		readonly StringWriter log = new StringWriter();

		public NaviTests() { server.Log = log; }

		const string OnHole1 = "gps 35.733196 139.344009 350";      // 150 m from hole 1's middle tee toward the green
		const string OnHole1Further = "gps 35.734525 139.343709";   // 300 m from it

		int MapDownloads { get { lock (log) return Regex.Matches(log.ToString(), "GET /img/golf/1001/").Count; } }

		/// <summary>A paid member (the store holds a purchase: app.Purchase()) on the navi of hole 1: the round started free is
		/// interrupted, and resumed after a restart that finds the purchase.</summary>
		static App PaidOnNavi(GolfServer.Server server, string name)
		{
			string dir;
			using (App app = ScoreTests.StartRound(server, name, "春の会", "みどり野"))
			{
				dir = app.DataDir;
				app.Run("send Save_Panel OnClick", "send RoundScore OnClickInterrupt", "popup ok");
			}
			App paid = new App(server, dir, purchase: true);
			paid.Run("send Top OnClickRound", "click Next_Button", "send MenuButton OnClickNavi");
			Assert.Equal("Navi", paid.Scene);
			return paid;
		}

		static object Location(App app) { return app.Engine("Input").GetField("location").GetValue(null); }

		[Fact]
		public void HoleMapShowsHoleParHazardsAndAdviceAndHidesDistancesFromAFreeMember()
		{
			using (App app = ScoreTests.StartRound(server, "山田", "春の会", "みどり野"))
			{
				Assert.Equal(18, Directory.GetFiles(Path.Combine(app.DataDir, "persistent", "files"), "1001_*.png").Length);
				string navi = app.Run("send MenuButton OnClickNavi", "show");
				Assert.Null(app.Popup);
				foreach (string s in new[] { "HoleNum_Text  Text \"1\"", "ParNum_Text  Text \"5\"", "CenterDistance  Text \"---\"", "FrontDistance  Text \"---\"",
					"FrontClub  Text \"--\"", "Guide_Text  Text \"左の池を越えずに2打目は刻むのが安全です。\"", "Guide_Button  Button",
					"Shot1_Button  Button\n", "Shot3_Button  Button (disabled)", "3打目地点登録(有料)" })
					Assert.Contains(s, navi.Replace("\r", ""));
				Assert.Equal(3, Regex.Matches(navi, "HazardText_Prefub\\(Clone\\)  HazardText, Text \"---\"").Count);
				Assert.DoesNotContain("Compass_Arrow", navi);  // no GPS for a free member
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void PaidMemberSeesDistancesFromTheTeeThenFromItsGpsPositionWithTheCompass()
		{
			using (App app = PaidOnNavi(server, "佐藤"))
			{
				Assert.Equal(18, MapDownloads);  // not again when the round is resumed
				string tee = app.Run("show");
				Assert.Contains("CenterDistance  Text \"520\"", tee);
				Assert.Contains("FrontDistance  Text \"507\"", tee);
				Assert.Equal(new[] { "511", "253", "159" }, Regex.Matches(tee, "\\(Clone\\)  HazardText, Text \"(\\d+)\"").Select(m => m.Groups[1].Value));
				string gps = app.Run(OnHole1, "show");
				Assert.Contains("CenterDistance  Text \"356\"", gps);
				Assert.Contains("FrontDistance  Text \"343\"", gps);
				Assert.Contains("FrontClub  Text \"1W\"", gps);
				Assert.Equal(true, app.Static("MapDisp", "InCurrentMAP"));
				Assert.Equal(2, app.Static("RoundData", "LocateFlg"));
				object arrow = app.Engine("GameObject").GetMethod("Find").Invoke(null, new object[] { "Compass_Arrow" });
				object transform = arrow.GetType().GetProperty("transform").GetValue(arrow);
				object angles = transform.GetType().GetProperty("eulerAngles").GetValue(transform);
				Assert.Equal(-360f, (float)angles.GetType().GetField("z").GetValue(angles), 1);  // heading 350 + the map's 10: toward the green
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void DragOnTheMapPlacesTheAimPointWithDistancesAndClubsAndClearRemovesIt()
		{
			using (App app = PaidOnNavi(server, "鈴木"))
			{
				string aim = app.Run(OnHole1, "drag 320 477 320 601", "show");
				Assert.Contains("NextPos", aim);
				Assert.Contains("GreenDistance_Image\n  Text  Text \"182\"", aim.Replace("\r", ""));  // aim point to the green
				Assert.Contains("NextDistance_Image\n  Text  Text \"174\"", aim.Replace("\r", ""));   // player to the aim point
				foreach (string s in new[] { "NextClub1  Text \"5W\"", "NextPower1  Text \"93%\"", "NextClub2  Text \"4U\"", "NextPower2  Text \"96%\"" })
					Assert.Contains(s, aim);
				string cleared = app.Run("send Navi OnClickClearButton", "show");
				Assert.DoesNotContain("NextPos", cleared);
				Assert.Contains("NextClub1  Text \"1W\"", cleared);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void ShotPointsAreRecordedDeletedAndUploadedAtTheRoundEnd()
		{
			using (App app = PaidOnNavi(server, "田中"))
			{
				app.Run(OnHole1, "send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 1");
				Assert.Equal("TeeShotSelect", app.Scene);
				Assert.Equal("Stopped", Location(app).GetType().GetProperty("status").GetValue(Location(app)).ToString());  // GPS stops with the navi
				app.Run("click Return_Button", OnHole1Further, "send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton2 10",
					"send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 3");
				string shots = app.Run("show");
				Assert.Contains("3打目登録削除", shots);
				Assert.Equal(3, Regex.Matches(shots, "ShotPosMark\\(Clone\\)").Count);
				Assert.Contains("3打目の地点登録を削除しますか？", app.Run("send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 3"));
				Assert.Contains("3打目地点登録\"", app.Run("popup yes", "show"));
				app.Run("send Navi OnClickScore", "send RoundScore OnClickInputScore");
				for (int h = 0; h < 18; h++) app.Run("send ScoreInput OnClickScore 1", "send ScoreInput OnClickHoleRight");
				app.Run("send ScoreInput OnClickEnter", "send RoundScore OnClickSaveAndEnd", "popup yes");
				var hole1 = (Dictionary<string, object>)server.UploadedShots((string)app.Static("OwnerData", "MemberID"))["1"];
				Func<string, string, string> shot = (s, key) => ((Dictionary<string, object>)hole1[s])[key].ToString();
				Assert.Equal(new[] { "1", "1", "0" }, new[] { shot("1", "flg"), shot("2", "flg"), shot("3", "flg") });
				Assert.Equal("164", shot("1", "yds"));  // 150 m to shot 2
				Assert.Equal("-44263.1", shot("1", "x").Substring(0, 8));
				Assert.Equal("10", ((string[])app.Static("RoundData", "FairClass"))[0]);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void HoleStatsCountAndWrapAndASwipeChangesTheHoleBackOnTheScore()
		{
			using (App app = ScoreTests.StartRound(server, "高橋", "春の会", "みどり野"))
			{
				app.Run("send MenuButton OnClickNavi", "send Navi OnClickBunkerButton", "send Navi OnClickObButton", "send Navi OnClickObButton");
				Assert.Contains("PenaButton_Text  Text \"5\"", app.Run(Enumerable.Repeat("send Navi OnClickPenaButton", 5).Append("show").ToArray()));
				string stats = app.Run("send Navi OnClickPenaButton", "show");
				Assert.Contains("PenaButton_Text  Text \"0\"", stats);  // past 5 it wraps to 0
				Assert.Contains("ObButton_Text  Text \"2\"", stats);
				Assert.True(((bool[])app.Static("RoundData", "GuardBunkerFlg"))[0]);
				string hole2 = app.Run("drag 480 1000 560 1000", "show");
				Assert.Contains("HoleNum_Text  Text \"2\"", hole2);
				Assert.Contains("ParNum_Text  Text \"3\"", hole2);
				Assert.Contains("ObButton_Text  Text \"0\"", hole2);
				Assert.Contains("グリーン左のバンカーに注意。", hole2);
				Assert.Contains("HoleNum_Text  Text \"18\"", app.Run("drag 560 1000 480 1000", "drag 560 1000 480 1000", "show"));  // back past hole 1
				Assert.Contains("HoleText  Text \"18\"", app.Run("send Navi OnClickScore", "show"));
				Assert.Equal("RoundScore", app.Scene);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void TeeShotClubIsPickedFromTheBagAndShownOnTheNaviAndBothScoreCards()
		{
			using (App app = ScoreTests.StartRound(server, "加藤", "春の会", "みどり野"))
			{
				app.Run("send MenuButton OnClickNavi", "send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 1");
				Assert.Equal("TeeShotSelect", app.Scene);
				string navi = app.Run("click ClubButtonPrefub(Clone)#5", "show").Replace("\r", "");  // the default bag's fifth club
				Assert.Contains("TeeShotClub_Image\n  Text  Text \"5U\"", navi);
				app.Run("drag 480 1000 560 1000", "send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 1", "click Return_Button");  // hole 2: no club
				Assert.Contains("TeeShotClub_Image\n  Text  Text \"--\"", app.Run("show").Replace("\r", ""));
				string card = app.Run("send Navi OnClickScore", "send RoundScore OnClickScoreCard", "show").Replace("\r", "");
				Assert.Contains("TeeShot1\n  Text  Text \"5U\"", card);
				Assert.Contains("TeeShot2\n  Text  Text \"\"", card);
				app.Run("send ScoreCard OnClickReturn");
				HistoryTests.PlayAndEnd(app, 0);
				string past = app.Run("send Top OnClickRoundHistory", "click ListButtonPrefub(Clone)#1", "send HistoryRound OnClickScoreButton", "show");
				Assert.Contains("TeeShot1\n  Text  Text \"5U\"", past.Replace("\r", ""));  // from the server
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void AMissingMapPictureIsReportedThenDownloadedAgainAndACourseWithoutMapHasNone()
		{
			string dir;
			using (App app = ScoreTests.StartRound(server, "伊藤", "春の会", "みどり野"))
			{
				dir = app.DataDir;
				File.Delete(Path.Combine(app.DataDir, "persistent", "files", "1001_1_1.png"));
				app.Run("send MenuButton OnClickNavi");
				Assert.Contains("マップ画像読み込みに失敗しました。", app.Popup);
				app.Run("popup ok", "send Navi OnClickScore", "send Save_Panel OnClick", "send RoundScore OnClickInterrupt", "popup ok");
			}
			using (App app = new App(server, dir))
			{
				app.Run("send Top OnClickRound", "click Next_Button");  // the round resumed: the missing picture is fetched again
				Assert.Equal(19, MapDownloads);
				string history = (string)app.Engine("PlayerPrefs").GetMethod("GetString").Invoke(null, new object[] { "mapHistory", "" });
				Assert.Equal(18, history.Split('\n', StringSplitOptions.RemoveEmptyEntries).Distinct().Count());
				Assert.Equal(19, history.Split('\n').Length);  // each file once, and the last line ends
			}
			using (App app = ScoreTests.StartRound(server, "渡辺", "秋の会", "しおさい"))
			{
				Assert.False((bool)app.Static("MapData", "MapDataEnable"));
				Assert.False(Directory.Exists(Path.Combine(app.DataDir, "persistent", "files")) && Directory.GetFiles(Path.Combine(app.DataDir, "persistent", "files")).Any());
				Assert.Equal(19, MapDownloads);
			}
		}
	}
}
