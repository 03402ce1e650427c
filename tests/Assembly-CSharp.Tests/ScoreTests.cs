using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AppTests
{
	/// <summary>Playing a round: start (RoundInfo), strokes and putts (ScoreInput1), points (PointInput), holes and refresh,
	/// interrupt and resume, save and end or abort (RoundScore), the score card (ScoreCard); from Splash, as the player runs it.</summary>
	public class ScoreTests : ServerTests
	{
		/// <summary>A round made by RoundSetupTests.CreateRound and started from RoundInfo (Next): the app is left on RoundScore
		/// at the start hole, the owner in row 0 and <paramref name="members"/> in the next rows.</summary>
		public static App StartRound(GolfServer.Server server, string owner, string eventName, string course, params string[] members)
		{
			App app = RoundSetupTests.CreateRound(server, owner, eventName, course, members);
			app.Run("click Next_Button");
			Assert.Equal("RoundScore", app.Scene);
			return app;
		}

		/// <summary>On RoundScore: the shown hole's strokes of rows 0, 1, ... (each par-1 to par+3, ScoreInput's buttons) entered and sent.</summary>
		internal static void EnterStrokes(App app, params int[] strokes)
		{
			int par = ((int[])app.Static("RoundData", "Par"))[(int)app.Static("RoundScore", "Hole")];
			Assert.All(strokes, s => Assert.InRange(s - par, -1, 3));
			app.Run("send RoundScore OnClickInputScore");
			app.Run(strokes.Select((s, c) => "send ScoreInput OnClickScore " + (c * 10 + s - par + 1)).Append("send ScoreInput OnClickEnter").ToArray());
			Assert.Equal("RoundScore", app.Scene);
		}

		/// <summary>佐藤 registers on a device; 山田 makes a round with 佐藤 and starts it (left on RoundScore).</summary>
		App WithSato(out string satoDir)
		{
			string satoId;
			using (App sato = StartTests.Register(server, "佐藤", "さと"))
			{
				satoDir = sato.DataDir;
				satoId = (string)sato.Static("OwnerData", "OpenMemberID");
			}
			return StartRound(server, "山田", "秋の会", "しおさい", satoId);
		}

		/// <summary>佐藤's device starts the round it was invited to (the invitation list → RoundInfo → Next).</summary>
		App SatoJoins(string satoDir)
		{
			App sato = new App(server, satoDir);
			sato.Run("send Top OnClickRound", "send RoundSelect OnClickInvite", "click ListButtonPrefub(Clone)", "click Next_Button");
			Assert.Equal("RoundScore", sato.Scene);
			return sato;
		}

		[Fact]
		public void StartRoundShowsTheStartHoleAndItsPlayers()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい", "鈴木"))
			{
				string hole = app.Run("show");
				foreach (string s in new[] { "HoleText  Text \"1\"", "ParText  Text \"5\"", "YdsText  Text \"505\"", "HcpText  Text \"1\"",
					"NameText0  Text \"山田\"", "NameText1  Text \"鈴木\"", "ScoreText0  Text \"0\"", "PuttText1  Text \"-\"", "ForecastText0  Text \"72\"" })
					Assert.Contains(s, hole);
				Assert.DoesNotContain("PlayerScore2", hole);
				Assert.DoesNotContain("SaveAndEndButton", hole);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void StrokesAndPuttsShowScoreOverParAndForecast()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい", "鈴木"))
			{
				app.Run("send RoundScore OnClickInputScore", "send ScoreInput OnClickScore 2", "send ScoreInput OnClickPuttRight 0", "send ScoreInput OnClickScore 11");
				Assert.Contains("PuttText0  Text \"3\"", app.Run("show"));
				string hole = app.Run("send ScoreInput OnClickEnter", "show");
				foreach (string s in new[] { "ScoreText0  Text \"6\"", "PuttText0  Text \"3\"", "OverText0  Text \"+1\"", "ForecastText0  Text \"90\"",
					"ScoreText1  Text \"5\"", "PuttText1  Text \"-\"", "OverText1  Text \"±0\"" })
					Assert.Contains(s, hole);
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void StrokesStopAt19AndAFirstPuttOnARevisitedHoleLeavesNoScore()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい"))
			{
				app.Run("send RoundScore OnClickInputScore", "send ScoreInput OnClickHoleRight", "send ScoreInput OnClickHoleLeft", "send ScoreInput OnClickPuttRight 0");
				string input = app.Run("show");
				Assert.Contains("ScoreText00  Text \"4\"", input);  // par 5: 4 to 8 to choose from, not a cleared score
				Assert.Contains("PuttText0  Text \"3\"", input);
				app.Run(Enumerable.Repeat("send ScoreInput OnClickScoreRight 0", 12).ToArray());
				Assert.Contains("ScoreText04  Text \"19\"", app.Run("show"));
				Assert.Contains("ScoreText0  Text \"19\"", app.Run("send ScoreInput OnClickEnter", "show"));
			}
		}

		[Fact]
		public void AnotherMembersEntryIsReadOnlyButOnesOwnRowIsNot()
		{
			string satoDir;
			using (App yamada = WithSato(out satoDir)) EnterStrokes(yamada, 5, 6);
			using (App sato = SatoJoins(satoDir))
			{
				string input = sato.Run("send RoundScore OnClickInputScore", "show");
				Assert.Contains("RightButton0", input);
				Assert.DoesNotContain("RightButton1", input);
				Assert.DoesNotContain("ScoreButton12", input);  // only 山田's own choice is shown
				string hole = sato.Run("send ScoreInput OnClickScore 12", "send ScoreInput OnClickScore 0", "send ScoreInput OnClickEnter", "show");
				Assert.Contains("NameText0  Text \"佐藤\"", hole);
				Assert.Contains("ScoreText0  Text \"4\"", hole);
				Assert.Contains("ScoreText1  Text \"5\"", hole);
			}
		}

		[Fact]
		public void PointsAreKeptWithin50()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい", "鈴木"))
			{
				app.Run("send RoundScore OnClickInputPoint", "send PointInput OnClickPoint 11");
				app.Run(Enumerable.Repeat("send PointInput OnClickPointLeft 0", 48).ToArray());
				app.Run("send PointInput OnClickEnter", "send RoundScore OnClickInputPoint");
				string points = app.Run("show");
				Assert.Contains("PointText00  Text \"50\"", points);
				Assert.Contains("PointText11  Text \"3\"", points);
			}
		}

		[Fact]
		public void HolesTurnBothWaysAndUpdateFetchesAnotherPlayersScore()
		{
			string satoDir;
			using (App yamada = WithSato(out satoDir))
			{
				Assert.Contains("HoleText  Text \"18\"", yamada.Run("send RoundScore OnClickLeftHole", "show"));
				string hole = yamada.Run("send RoundScore OnClickRightHole", "send RoundScore OnClickRightHole", "show");
				foreach (string s in new[] { "HoleText  Text \"2\"", "ParText  Text \"3\"", "YdsText  Text \"160\"", "HcpText  Text \"15\"", "ScoreText1  Text \"0\"" })
					Assert.Contains(s, hole);
				using (App sato = SatoJoins(satoDir))
				{
					sato.Run("send RoundScore OnClickRightHole");
					EnterStrokes(sato, 4);
				}
				Environment.SetEnvironmentVariable("UNITY_DATA_DIR", yamada.DataDir);  // back to 山田's device
				Assert.Contains("ScoreText1  Text \"4\"", yamada.Run("send RoundScore OnClickUpdate", "show"));
				Assert.Empty(yamada.Errors);
			}
		}

		[Fact]
		public void InterruptKeepsTheRoundAndTopResumesItAtItsHole()
		{
			string dir;
			using (App app = StartRound(server, "山田", "秋の会", "しおさい"))
			{
				dir = app.DataDir;
				app.Run("send RoundScore OnClickRightHole", "send RoundScore OnClickRightHole");
				EnterStrokes(app, 4);
				app.Run("send Save_Panel OnClick", "send RoundScore OnClickInterrupt");
				Assert.Contains("保存に成功しました。", app.Popup);
				Assert.DoesNotContain("InterruptImage  Image (hidden)", app.Run("popup ok", "show"));
				Assert.Equal("Top", app.Scene);
			}
			using (App again = new App(server, dir))
			{
				Assert.DoesNotContain("InterruptImage  Image (hidden)", again.Run("show"));
				string hole = again.Run("send Top OnClickRound", "click Next_Button", "show");
				Assert.Equal("RoundScore", again.Scene);
				Assert.Contains("HoleText  Text \"3\"", hole);
				Assert.Contains("ScoreText0  Text \"4\"", hole);
			}
		}

		[Fact]
		public void SaveAndEndAfter18HolesTakesTheRoundOffTheList()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい"))
			{
				app.Run("send RoundScore OnClickInputScore");
				for (int h = 0; h < 18; h++) app.Run("send ScoreInput OnClickScore 1", "send ScoreInput OnClickHoleRight");
				Assert.Contains("SaveAndEndButton", app.Run("send ScoreInput OnClickEnter", "show"));
				Assert.Contains("OverText0  Text \"±0\"", app.Run("show"));
				app.Run("send RoundScore OnClickSaveAndEnd");
				Assert.Contains("ラウンドを終了します", app.Popup);
				Assert.Contains("保存に成功しました。", app.Run("send RoundScore OnClickSaveAndEnd", "popup yes"));
				Assert.Contains("InterruptImage  Image (hidden)", app.Run("popup ok", "show"));
				Assert.Contains("あなたが作成したラウンド(0/10)", app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "show"));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void AbortEndsTheRoundWithoutKeepingIt()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい"))
			{
				EnterStrokes(app, 5);
				app.Run("send RoundScore OnClickAbortRound");
				Assert.Contains("履歴には残らず", app.Popup);
				Assert.Contains("InterruptImage  Image (hidden)", app.Run("popup yes", "show"));
				Assert.Equal("Top", app.Scene);
				Assert.Contains("あなたが作成したラウンド(0/10)", app.Run("send Top OnClickRound", "send RoundSelect OnClickCreate", "show"));
			}
		}

		[Fact]
		public void ScoreCardShowsRowsTotalsAndStatsAndSavesItsPicture()
		{
			using (App app = StartRound(server, "山田", "秋の会", "しおさい", "鈴木"))
			{
				EnterStrokes(app, 5, 6);
				app.Run("send RoundScore OnClickRightHole");
				EnterStrokes(app, 4, 3);
				string card = app.Run("send RoundScore OnClickScoreCard", "show");
				Assert.Equal("ScoreCard", app.Scene);
				foreach (string s in new[] { "NameText0  Text \"山田\"", "ScoreText000  Text \"5\"", "PuttText000  Text \"2\"", "OutScoreText0  Text \"9\"",
					"InScoreText0  Text \"0\"", "TotalScoreText0  Text \"9\"", "TotalPuttText0  Text \"4\"", "ScoreText101  Text \"3\"", "TotalScoreText1  Text \"9\"",
					"NameText2  Text \"\"", "TotalScoreText3  Text \"\"", "YdsText1  Text \"505\"", "OutYdsText  Text \"3152\"", "TotalParText  Text \"72\"" })
					Assert.Contains(s, card);
				Assert.Contains("ParOn_OUT\n  Text  Text \"50%\"", card.Replace("\r", ""));  // on at hole 1 (5 with 2 putts, par 5), not at hole 2 (4 with 2 putts, par 3)
				app.Run("send Stats_Panel OnClick", "send ScoreCard OnClickSavePicture");
				Assert.Contains("保存しました", app.Run("popup yes"));
				byte[] png = File.ReadAllBytes(Directory.GetFiles(Path.Combine(app.DataDir, "DCIM", "golfgear"), "scorecard_*.png").Single());
				Assert.Equal(2, png[23]);  // the card with its stats (the PNG's height)
				Assert.Empty(Directory.GetFiles(Path.Combine(app.DataDir, "persistent"), "*.png"));
				app.Run("popup ok", "send ScoreCard OnClickReturn");
				Assert.Equal("RoundScore", app.Scene);
				Assert.Empty(app.Errors);
			}
		}
	}
}
