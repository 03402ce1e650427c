using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace AppTests
{
	/// <summary>The club bag (Setting → ClubSetting), as the player runs it; rows are ClubSetting_Button_Prefub(Clone)#1..22.</summary>
	public class ClubTests : ServerTests
	{
		const string Row = "send ClubSetting_Button_Prefub(Clone)#";

		App OpenClubSetting(string name)
		{
			App app = StartTests.Register(server, name, name);
			app.Run("send MenuButton OnClickSetting", "send Setting OnClickClubSelect");
			Assert.Equal("ClubSetting", app.Scene);
			return app;
		}

		[Fact]
		public void BagAndCarrySavedToServerComeBackOnAFreshStart()
		{
			string dir;
			using (App app = OpenClubSetting("中村"))
			{
				dir = app.DataDir;
				app.Run(Row + "1 OnClickSelectButton", Row + "3 OnClickSelectButton",   // 1W out, 4W in
					Row + "2 OnClickInputButton", "type 215", "send ClubSetting OnClickLeftButton");
				Assert.Contains("Distance  Text \"215\"", app.Run("show"));
				app.Run("click Return_Button");
				Assert.Equal("Setting", app.Scene);
				Assert.Empty(app.Errors);
			}
			// Without the device's club keys, Top asks getClubSet for the bag the server stored.
			string prefs = Path.Combine(dir, "persistent", "PlayerPrefs.json");
			JsonObject keys = JsonNode.Parse(File.ReadAllText(prefs)).AsObject();
			foreach (string k in keys.Select(p => p.Key).Where(k => k.StartsWith("club")).ToList()) keys.Remove(k);
			File.WriteAllText(prefs, keys.ToJsonString());
			using (App again = new App(server, dir))
			{
				Assert.Equal("Top", again.Scene);
				bool[] bag = (bool[])again.Static("ClubData", "ClubSelectFlag");
				Assert.Equal(new[] { false, true, true }, bag.Take(3));
				Assert.Equal(13, bag.Count(b => b));
				Assert.Equal(215, ((int[])again.Static("ClubData", "ClubDataDist"))[1]);
				Assert.Equal(true, again.Static("ClubData", "NabiClubSelectFlg"));
			}
		}

		[Fact]
		public void MoreThan13ClubsOrNoneDisablesReturnAndResetRestoresTheDefaultBag()
		{
			using (App app = OpenClubSetting("小林"))
			{
				app.Run(Row + "3 OnClickSelectButton");
				string screen = app.Run("show", "click Return_Button");
				Assert.Contains("Over_Text  Text \"クラブ選択数オーバー\"", screen);
				Assert.Contains("Return_Button  Button (disabled)", screen);
				Assert.Equal("ClubSetting", app.Scene);
				bool[] bag = (bool[])app.Static("ClubData", "ClubSelectFlag");
				app.Run(Enumerable.Range(0, 22).Where(i => bag[i]).Select(i => Row + (i + 1) + " OnClickSelectButton").ToArray());
				screen = app.Run("show", "click Return_Button");
				Assert.Contains("Over_Text  Text \"クラブ選択数ゼロ\"", screen);
				Assert.Contains("ClubCount_Text  Text \"クラブ(0本)\"", screen);
				Assert.Equal("ClubSetting", app.Scene);
				app.Run("send ClubSetting OnClickResetButton", "popup yes");
				Assert.Contains("ClubCount_Text  Text \"クラブ(13本)\"", app.Run("show"));
				app.Run("click Return_Button");
				Assert.Equal("Setting", app.Scene);
			}
		}

		[Fact]
		public void CarryOf0IsRefusedAndTheNumberPadTakesAtMost3Digits()
		{
			using (App app = OpenClubSetting("加藤"))
			{
				int[] carry = (int[])app.Static("ClubData", "ClubDataDist");
				app.Run(Row + "21 OnClickInputButton", "type 0");
				Assert.Equal(80, carry[20]);
				app.Run(Row + "21 OnClickInputButton", "type 1000");
				Assert.Equal(100, carry[20]);
			}
		}
	}
}
