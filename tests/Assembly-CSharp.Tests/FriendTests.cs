using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AppTests
{
	/// <summary>Friends: the list (FriendList) and adding, renaming, deleting (FriendEntry); from Splash, as the player runs it.</summary>
	public class FriendTests : ServerTests
	{
		/// <summary>A new player, from Top through My page to the friend list.</summary>
		App OnFriendList(string name)
		{
			App app = StartTests.Register(server, name, "nick");
			app.Run("send MenuButton OnClickMyPage", "send MyPage OnClickFriend");
			Assert.Equal("FriendList", app.Scene);
			return app;
		}

		/// <summary>Another player, registered on another device: its player ID.</summary>
		string OtherPlayer(string name)
		{
			using (App other = StartTests.Register(server, name, "nick")) return (string)other.Static("OwnerData", "OpenMemberID");
		}

		static string AddById(App app, string id)
		{
			return app.Run("click addButtonPrefub(Clone)", "send FriendEntry OnClickIDInput", "type " + id, "send FriendEntry OnClickID");
		}

		static string AddByName(App app, string name)
		{
			return app.Run("click addButtonPrefub(Clone)", "send FriendEntry OnClickInput", "type " + name, "send FriendEntry OnClickName");
		}

		/// <summary>The list's rows, "name [ID:...]", top to bottom.</summary>
		static string[] Rows(App app)
		{
			return Regex.Matches(app.Run("show"), "NameText  Text \"(.*)\"\\r?\\n *IDText  Text \"(.*)\"")
				.Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
		}

		[Fact]
		public void ListSortsByNamePlaysAndDateAndFiltersMembers()
		{
			string id = OtherPlayer("すずき");
			string suzuki = "すずき [ID:" + id.Substring(0, 3) + " " + id.Substring(3, 3) + " " + id.Substring(6) + "]";
			using (App app = OnFriendList("やまだ"))
			{
				AddById(app, id);
				AddByName(app, "たなか");
				AddByName(app, "あべ");
				string me = (string)app.Static("OwnerData", "MemberID");
				server.PlayedWith(me, "たなか", new DateTime(2024, 5, 1));
				server.PlayedWith(me, "たなか", new DateTime(2024, 5, 1));
				server.PlayedWith(me, "あべ", new DateTime(2024, 6, 1));
				Assert.Contains("ListTitleText  Text \"フレンド(3/300)\"", app.Run("send Friend OnClickReturn", "send MyPage OnClickFriend", "show"));
				Assert.Equal(new[] { "あべ [ID:非会員]", suzuki, "たなか [ID:非会員]" }, Rows(app));
				app.Run("send Friend OnClickSort 1");
				Assert.Equal(new[] { "たなか [ID:非会員]", "あべ [ID:非会員]", suzuki }, Rows(app));
				app.Run("send Friend OnClickSort 2");
				Assert.Equal(new[] { "あべ [ID:非会員]", "たなか [ID:非会員]", suzuki }, Rows(app));
				app.Run("send Friend OnClickView 1");
				Assert.Equal(new[] { suzuki }, Rows(app));
				app.Run("send Friend OnClickView 2");
				Assert.Equal(new[] { "あべ [ID:非会員]", "たなか [ID:非会員]" }, Rows(app));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void AddFriendByPlayerId()
		{
			string id = OtherPlayer("鈴木一郎");
			using (App app = OnFriendList("山田太郎"))
			{
				Assert.Contains("[scene] FriendList", AddById(app, id));
				Assert.Equal(new[] { "鈴木一郎 [ID:" + id.Substring(0, 3) + " " + id.Substring(3, 3) + " " + id.Substring(6) + "]" }, Rows(app));
				Assert.Contains("\"player_id\":\"" + id + "\"", File.ReadAllText(Path.Combine(app.DataDir, "persistent", "FriendData.json")));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void AddNonMemberByNameAndRename()
		{
			using (App app = OnFriendList("山田太郎"))
			{
				AddByName(app, "田中");
				Assert.Equal(new[] { "田中 [ID:非会員]" }, Rows(app));
				string entry = app.Run("send Friend OnClickEdit", "click ListEdit_Button", "show");
				Assert.Contains("Title_Text  Text \"フレンド編集\"", entry);
				Assert.Contains("InputField  InputField \"田中\"", entry);
				app.Run("send FriendEntry OnClickInput", "type 小林", "send FriendEntry OnClickName");
				Assert.Equal(new[] { "小林 [ID:非会員]" }, Rows(app));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void DeleteFriendOnceItsLockIsOpened()
		{
			using (App app = OnFriendList("山田太郎"))
			{
				AddByName(app, "あべ");
				AddByName(app, "たなか");
				Assert.DoesNotContain("ListDelet_Button", app.Run("send Friend OnClickEdit", "show"));
				app.Run("click Lock_Button#2", "click ListDelet_Button");
				Assert.Equal(new[] { "あべ [ID:非会員]" }, Rows(app));
				Assert.Contains("フレンド(1/300)", app.Run("show"));
				Assert.DoesNotContain("たなか", File.ReadAllText(Path.Combine(app.DataDir, "persistent", "FriendData.json")));
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void PickFriendForRoundOnMemberSetting()
		{
			string id = OtherPlayer("すずき");
			using (App app = OnFriendList("やまだ"))
			{
				AddByName(app, "あべ");
				AddByName(app, "たなか");
				AddById(app, id);
				app.Run("send Friend OnClickReturn", "send MenuButton OnClickTop", "send Top OnClickRound", "send RoundSelect OnClickCreate",
					"click CreateButtonPrefub(Clone)", "send RoundCreate OnClickGolfCourse", "set SearchBar みどり", "send GolfCourseSelect OnClickSearch",
					"click lightGrayButton(Clone)", "send GolfCourseSet OnClickEnter", "send RoundCreate OnClickNext", "send CourseSetting OnClickNext", "popup cancel");
				app.Run("send MemberSetting OnClickPlayer 1", "click grayButtonPrefub(Clone)");
				Assert.Contains("PlayerText1  Text \"あべ\"", app.Run("show"));
				app.Run("send MemberSetting OnClickPlayer 2");
				Assert.Equal(new[] { "すずき", "たなか" }, Rows(app).Select(r => r.Split(' ')[0]));  // the friend picked is hidden
				Assert.DoesNotContain("ListEdit_Button", app.Run("send Friend OnClickEdit", "click Lock_Button#2", "show"));  // no renaming a member
				Assert.Empty(app.Errors);
			}
		}

		[Fact]
		public void EntryRefusesOwnUnknownEmptyAndRepeatedFriends()
		{
			string id = OtherPlayer("鈴木一郎");
			using (App app = OnFriendList("山田太郎"))
			{
				Assert.Contains("自分自身をフレンドに含めることはできません。", AddById(app, (string)app.Static("OwnerData", "OpenMemberID")));
				app.Run("popup ok", "send FriendEntry OnClickIDInput", "type 999999999");
				Assert.Contains("プレイヤーIDが間違っています。", app.Run("send FriendEntry OnClickID"));
				Assert.Contains("IDButton  Button (disabled)", app.Run("popup ok", "send FriendEntry OnClickIDInput", "type", "show"));
				app.Run("send FriendEntry OnClickIDInput", "type " + id, "send FriendEntry OnClickID");
				AddByName(app, "田中");
				Assert.Contains("そのプレイヤーは既に登録済みです。", AddById(app, id));
				app.Run("popup ok", "send FriendEntry OnClickInput", "type 田中");
				Assert.Contains("その名前は既にフレンドに登録済みです。", app.Run("send FriendEntry OnClickName"));
				app.Run("popup ok", "send FriendEntry OnClickReturn");
				Assert.Equal(2, Rows(app).Length);
			}
		}
	}
}
