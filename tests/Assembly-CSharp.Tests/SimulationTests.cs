using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>The simulation round: setup (SimulationStart and its pickers), play on みどり野 (golf course 1001, which has a map)
	/// with the power gauge on the Navi, and SimulationSetting; from Splash, as the player runs it.</summary>
	public class SimulationTests : ServerTests
	{
		static readonly string[] PickGolfCourse = { "send SimulationStart OnClickGolfCourse", "set SearchBar {0}", "send GolfCourseSelect OnClickSearch", "click lightGrayButton(Clone)" };

		/// <summary>A registered player on SimulationStart with <paramref name="golfCourse"/> picked.</summary>
		static App Setup(GolfServer.Server server, string name, string golfCourse)
		{
			App app = StartTests.Register(server, name, name);
			app.Run("send Top OnClickSimulation");
			app.Run(Array.ConvertAll(PickGolfCourse, c => string.Format(c, golfCourse)));
			app.Run("send GolfCourseSet OnClickEnter");
			return app;
		}

		/// <summary>On the Navi after the tee shot point: full-bar shots, each landing registered as the next shot point, until
		/// the hole is cleared (at most shot 6); gives the last shot number.</summary>
		static int PlayToTheGreen(App app)
		{
			int shot = 1;
			while (!(bool)app.Static("PowerGage", "SimulationClearDispFlag") && shot < 6)
			{
				shot++;
				app.Run("click Shot_Button", "frames 19", "tap 600 60", "frames 250", "send Navi OnClickGpsEntryButton",
					shot == 2 ? "send Navi OnClickSetPointButton2 10" : "send Navi OnClickSetPointButton " + shot);
			}
			return shot;
		}

		static App OnTheTee(GolfServer.Server server, string name, bool autoScore)
		{
			App app = Setup(server, name, "みどり野");
			app.Run("send SimulationStart OnClickAutoInput " + autoScore, "click Next_Button");
			Assert.Equal("RoundScore", app.Scene);
			Assert.Equal(18, Directory.GetFiles(Path.Combine(app.DataDir, "persistent", "files"), "1001_*.png").Length);
			app.Run("send MenuButton OnClickNavi", "send Navi OnClickGpsEntryButton", "send Navi OnClickSetPointButton 1", "click Return_Button");
			return app;
		}

		[Fact]
		public void SetupPicksGreenCoursePairStartHoleTeeAndContestHolesAndStartsOnACourseWithoutMap()
		{
			string dir;
			using (App app = Setup(server, "山田", "みどり野"))
			{
				dir = app.DataDir;
				Assert.Contains("GreenText  Text \"Bグリーン\"", app.Run("send SimulationStart OnClickGreen", "click buttonPrefub(Clone)#2", "show"));
				app.Run(Array.ConvertAll(PickGolfCourse, c => string.Format(c, "しおさい")));  // another golf course starts the setup anew
				string setup = app.Run("send GolfCourseSet OnClickEnter", "send SimulationStart OnClickCourse", "click lightGrayButtonPrefub(Clone)#4", "send CourseSelect OnClickEnter",
					"send SimulationStart OnClickStartHole", "send StartHole OnClick10Hole", "send SimulationStart OnClickPlayerTee", "click teeButtonPrefub(Clone)#3",
					"send SimulationStart OnClickDN", "send DrivingSet OnClickDN 1", "send DrivingSet OnClickDN 11", "send DrivingSet OnClickEnter",
					"send SimulationStart OnClickAutoInput true", "show");
				Assert.Equal("SimulationStart", app.Scene);
				foreach (string s in new[] { "CourseText  Text \"OUTxWEST\"", "StartHoleText  Text \"10ホール\"", "DrNearText  Text \"設定あり\"", "GreenText  Text \"Aグリーン\"",
					"Green_Button\n  Button  Button (disabled)", "Next_Button  Button\n" })  // one green only
					Assert.Contains(s, setup.Replace("\r", ""));
				Assert.Contains("マップデータがないため", app.Run("click Next_Button"));
				var tees = (Dictionary<string, string>[])app.AppType("DBUtil").GetMethod("GetTeeList").Invoke(null, new object[] { "1002" });
				Assert.Equal(tees[2]["tee_id"], ((string[])app.Static("RoundData", "TeeID"))[0]);  // the third tee
				string round = app.Run("popup ok", "show");
				Assert.Equal("RoundScore", app.Scene);
				Assert.Contains("HoleText  Text \"10\"", round);
				Assert.Equal(new[] { "1", "3" }, new[] { (string)app.Static("RoundData", "OutCourseID"), (string)app.Static("RoundData", "InCourseID") });
				Assert.Empty(app.Errors);
			}
			using (App again = new App(server, dir))  // auto score was stored in the profile
			{
				again.Run("send Top OnClickSimulation");
				Assert.Equal(true, again.Static("SimulationStart", "AutoInputFlg"));
			}
		}

		[Fact]
		public void ShotsFlyTowardTheGreenAreRecordedAndTheGreenClearsTheHoleWithTheAutoScore()
		{
			using (App app = OnTheTee(server, "佐藤", true))
			{
				Assert.Contains("PowerGage_Canvas  Canvas\n", app.Run("show").Replace("\r", ""));
				object tee = app.Static("MapDisp", "MyWorldX");
				app.Run("click Shot_Button", "tap 100 60", "frames 250");  // away from the Shot button: no shot
				Assert.Equal(tee, app.Static("MapDisp", "MyWorldX"));
				int shots = PlayToTheGreen(app);
				Assert.Equal(shots, ((int[])app.Static("ShotPosition", "ShotPositionMax"))[0]);
				double[,] length = (double[,])app.Static("ShotPosition", "ShotDistance");
				for (int s = 1; s < shots; s++) Assert.InRange(length[0, s], 1, ((int[])app.Static("ClubData", "ClubDataDist"))[0]);  // at most 1W's carry
				string board = app.Run("show");
				Assert.Contains("HoleClear_Canvas  Canvas\n", board.Replace("\r", ""));
				Assert.Contains("PowerGage_Canvas  Canvas (hidden)", board);
				int score = ((int[,])app.Static("RoundData", "Score"))[0, 0];
				Assert.Contains("合計" + score + "打", board);
				Assert.Contains("次のホールに", board);
				string card = app.Run("send Navi OnClickScore", "show");
				Assert.Contains("ScoreText0  Text \"" + score + "\"", card);
				Assert.Contains("PuttText0  Text \"" + ((int[,])app.Static("RoundData", "Putt"))[0, 0] + "\"", card);
				app.Run("send MenuButton OnClickSetting", "send SimulationSetting OnClickClubSetting");
				Assert.Equal("ClubSetting", app.Scene);
				app.Run("click Return_Button");
				Assert.Equal("SimulationSetting", app.Scene);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void WithoutAutoScoreTheClearedHoleAsksForTheScore()
		{
			using (App app = OnTheTee(server, "鈴木", false))
			{
				PlayToTheGreen(app);
				Assert.Contains("スコア入力してください。", app.Run("show"));
				Assert.True(((int[,])app.Static("RoundData", "Score"))[0, 0] <= 0);
			}
		}

		[Fact]
		public void SettingsFromTheRoundChangeTheTeeButNotTheGolfCourse()
		{
			using (App app = Setup(server, "高橋", "みどり野"))
			{
				string yds = app.Run("click Next_Button", "show");
				string setup = app.Run("send MenuButton OnClickSetting", "send SimulationSetting OnClickRoundSetting", "show");
				Assert.Contains("GolfCourse_Button\n  Button  Button (disabled)", setup.Replace("\r", ""));
				Assert.DoesNotContain("Next_Button", setup);
				string back = app.Run("send SimulationStart OnClickPlayerTee", "click teeButtonPrefub(Clone)#1", "send SimulationStart OnClickReturn",
					"send DefaultButton OnClickReturn RoundScore", "show");
				Assert.Equal("RoundScore", app.Scene);
				Func<string, int> hole1 = screen => int.Parse(Regex.Match(screen, "YdsText  Text \"(\\d+)\"").Groups[1].Value);
				Assert.True(hole1(back) > hole1(yds));  // the back tee (first) is further than the default tee
			}
		}

		[Fact]
		public void NextStaysDisabledUntilTheGolfCourseDataArrives()
		{
			using (App app = StartTests.Register(server, "田中", "田中"))
			{
				Assert.Contains("(Next_Button is disabled)", app.Run("send Top OnClickSimulation", "click Next_Button"));
				app.Run(Array.ConvertAll(PickGolfCourse, c => string.Format(c, "みどり野")));
				server.Dispose();
				Assert.Contains("(Next_Button is disabled)", app.Run("send GolfCourseSet OnClickEnter", "click Next_Button"));
				Assert.Contains("再実行します。", app.Popup);
			}
		}
	}
}
