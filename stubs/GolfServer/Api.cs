// Stand-in for the app's back-end server (not rebuilt here): the answers of each path and the in-memory store
// (members, their devices, club sets and purchase state). Handlers run under Server's lock, one at a time.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace GolfServer
{
	public partial class Server
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		class Member
		{
			public string MemNo, PlayerId, SucceedNo, DeviceId, Name, NickName;
			public int RegistType;  // 0 free, 2 paid (bit 2 = paid, as the app reads it)
			public string RegistStart = "", RegistEnd = "", Receipt = "";
			public string MemKind = "0", PatInputClass = "1", AutoScoreFlg = "0", ClubAutoSelect = "01";
			public Dictionary<string, object> ClubList;  // null: the default bag
			public List<object> Rounds = new List<object>();
		}

		readonly Dictionary<string, Member> members = new Dictionary<string, Member>();
		readonly Dictionary<string, Member> devices = new Dictionary<string, Member>();
		readonly List<string> contactLogs = new List<string>();

		/// <summary>The app version getValue(tag "version") answers; the app offers the store when it is newer.</summary>
		public string AppVersion { get; set; } = "1.0.0";

		/// <summary>The news text listRound answers (Top's Scroll_List).</summary>
		public string NewInfo { get; set; } = "ゴルフスコアアプリへようこそ。\nラウンドを登録してスコアを記録しましょう。";

		/// <summary>getValue(tag "support") texts by name.</summary>
		readonly Dictionary<string, string> supportTexts = new Dictionary<string, string>
		{
			["information"] = "お知らせはありません。",
			["update"] = "Ver 1.0.0\n・はじめてのリリースです。",
			["termsofservice"] = "利用規約\n本アプリはテスト用のサーバーにつながっています。",
			["copyright"] = "権利表記\n(C) GolfServer stand-in",
		};

		/// <summary>The contact logs received, "code: message".</summary>
		public string[] ContactLogs { get { lock (gate) return contactLogs.ToArray(); } }

		Dictionary<string, Func<Request, object>> Routes()
		{
			return new Dictionary<string, Func<Request, object>>
			{
				["v2Device/checkDevice"] = CheckDevice,
				["v2Device/setSucceedPw"] = SetSucceedPw,
				["v2Device/autherSucceedPw"] = AutherSucceedPw,
				["v2Device/resetDevice"] = ResetDevice,
				["v2MyProfile/inputProfile"] = InputProfile,
				["v2MyProfile/getProfile"] = GetProfile,
				["v2MyProfile/updateProfile"] = UpdateProfile,
				["v2System/getValue"] = GetValue,
				["v2RoundList/listRound"] = ListRound,
				["v2RoundEnd/abortRound"] = AbortRound,
				["v2GolfData/getGolfData"] = GetGolfData,
				["v2RoundSet/inputRound"] = InputRound,
				["v2RoundSet/getRound"] = GetRound,
				["v2RoundSet/getMember"] = GetMember,
				["v2Clubset/getClubSet"] = GetClubSet,
				["v2Clubset/inputClubSet"] = InputClubSet,
				["v2Purchase/androidReceiptCheck"] = AndroidReceiptCheck,
				["v2Purchase/androidPurchase"] = AndroidPurchase,
				["v2Log/contactlog"] = ContactLog,
				["v2Friend/listFriend"] = ListFriend,
				["v2Friend/updateFriend"] = UpdateFriend,
				["v2MyProfile/searchPlayerId"] = SearchPlayerId,
				["v2RoundSet/listOpenEvent"] = ListOpenEvent,
				["v2RoundSet/searchEvent"] = SearchEvent,
				["v2RoundSet/linkEvent"] = LinkEvent,
				["v2RoundSet/updateEvent"] = UpdateEvent,
				["v2RoundSet/updateCourse"] = UpdateCourse,
				["v2RoundSet/updateMember"] = UpdateMember,
				["v2RoundEnd/startRound"] = StartRound,
				["v2RoundScore/getScore"] = GetScore,
				["v2RoundScore/inputScore"] = InputScore,
				["v2Locate/setStrokePoint"] = SetStrokePoint,
				["v2RoundEnd/holeoutRound"] = HoleoutRound,
				["v2RoundEnd/setOpenEventScore"] = SetOpenEventScore,
				["v2Image/getScoreImage"] = GetScoreImage,
				["v2History/listHistory"] = ListHistory,
				["v2History/getStats"] = GetStats,
				["v2History/getRoundStats"] = GetRoundStats,
				["v2History/deleteHistory"] = DeleteHistory,
				["v2Memo/inputRoundMemo"] = InputRoundMemo,
				["v2Lbdrnear/listLeaderboard"] = ListLeaderboard,
				["v2Lbdrnear/listAllLeaderboard"] = ListAllLeaderboard,
				["v2Simulation/startSimulation"] = StartSimulation,
				["v2Drcon/listDriveContest"] = r => ListContest(r, "drcon"),
				["v2Nearpin/listNearPin"] = r => ListContest(r, "near"),
				["v2Drcon/inputDriveContest"] = r => InputContest(r, "drcon"),
				["v2Nearpin/inputNearPin"] = r => InputContest(r, "near"),
				["v2Drcon/deleteDriveContest"] = r => DeleteContest(r, "drcon"),
				["v2Nearpin/deleteNearPin"] = r => DeleteContest(r, "near"),
			};
		}

		/// <summary>The member of mem_no whose current device is device_id; else 401 (unknown member or data moved).</summary>
		Member Auth(Request req)
		{
			Member m;
			if (!members.TryGetValue(Str(req, "mem_no"), out m) || m.DeviceId != Str(req, "device_id")) throw new Fail(401);
			if (m.RegistEnd != "" && string.CompareOrdinal(m.RegistEnd, DateTime.Now.ToString(DateFormat)) < 0)
			{
				m.RegistType = 0;  // the month paid for has ended
			}
			return m;
		}

		object CheckDevice(Request req)
		{
			string memNo = Str(req, "mem_no"), device = Str(req, "device_id"), newDevice = Str(req, "new_device_id");
			if (device == "") throw new Fail(400);
			Member m;
			devices.TryGetValue(device, out m);
			if (memNo != "" && memNo != "0" && (m == null || m.MemNo != memNo)) throw new Fail(401);
			if (m != null && newDevice != "" && newDevice != device)
			{
				devices.Remove(device);
				devices[newDevice] = m;
				m.DeviceId = newDevice;
			}
			string host = req.Host + "/";
			return Ok("maint_flg", "1", "maint_start", "", "maint_end", "",
				"mem_no", m == null ? "0" : m.MemNo,
				"http", "http://", "host", host,
				"url_questionnaire", "http://" + host + "questionnaire",
				"url_help", "http://" + host + "help",
				"url_terms", "http://" + host + "terms",
				"invit_count", 0, "ver_golf", GolfDbVersion);
		}

		object InputProfile(Request req)
		{
			string device = Str(req, "device_id"), name = Str(req, "score_card_nm").Trim();
			if (device == "") throw new Fail(400);
			if (name == "") return new Dictionary<string, object> { ["result"] = -1, ["message"] = "名前を入力してください。" };
			long n = members.Count + 1;
			var m = new Member
			{
				MemNo = n.ToString(),
				PlayerId = (100000000 + n * 7654321 % 900000000).ToString(),  // 9 digits, unique (7654321 is prime to 9e8)
				SucceedNo = Base36(n * 2654435761L % 2821109907456L),           // 8 chars, unique (odd, prime to 3: prime to 36^8)
				DeviceId = device,
				Name = name,
				NickName = Str(req, "ranking_nm"),
			};
			Member old;
			if (devices.TryGetValue(device, out old)) old.DeviceId = "";
			members[m.MemNo] = m;
			devices[device] = m;
			return Ok("message", "", "mem_no", m.MemNo, "player_id", m.PlayerId, "succeed_no", m.SucceedNo);
		}

		static string Base36(long v)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < 8; i++, v /= 36) sb.Insert(0, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(int)(v % 36)]);
			return sb.ToString();
		}

		object GetProfile(Request req)
		{
			Member m = Auth(req);
			return Ok("score_card_nm", m.Name, "ranking_nm", m.NickName, "player_id", m.PlayerId, "succeed_no", m.SucceedNo,
				"regist_type", m.RegistType.ToString(), "regist_start_date", m.RegistStart, "regist_end_date", m.RegistEnd,
				"mem_kind", m.MemKind, "pat_input_class", m.PatInputClass, "auto_score_flg", m.AutoScoreFlg,
				"club_auto_select_class", m.ClubAutoSelect);
		}

		object UpdateProfile(Request req)
		{
			Member m = Auth(req);
			if (req.Data.ContainsKey("score_card_nm")) m.Name = Str(req, "score_card_nm");
			if (req.Data.ContainsKey("ranking_nm")) m.NickName = Str(req, "ranking_nm");
			if (req.Data.ContainsKey("pat_input_class")) m.PatInputClass = Str(req, "pat_input_class");
			if (req.Data.ContainsKey("auto_score_flg")) m.AutoScoreFlg = Str(req, "auto_score_flg");
			return Ok("message", "");
		}

		object GetValue(Request req)
		{
			// No member check: the texts are also read before registering (TextInfo from NameEntry).
			string tag = Str(req, "tag"), text;
			if (tag == "version") return Ok("value", AppVersion);
			if (tag == "support" && supportTexts.TryGetValue(Str(req, "name"), out text)) return Ok("value", text);
			throw new Fail(404);
		}

		object ListRound(Request req)
		{
			Member m = Auth(req);
			return Ok("message", "", "newinfo", NewInfo, "round_list", RoundList(m, Str(req, "list_type")), "regist_type", m.RegistType.ToString());
		}

		// The default bag, as ClubData's install defaults, by club id 1..25 (Top.GetClubSetSuccess; 5, 7, 14 unused):
		// 1W 3W 4W 5W - 7W - 9W 2U 3U 4U 5U 6U - 3I 4I 5I 6I 7I 8I 9I PW AW SW LW. Carry in yards; the ids in the bag.
		static readonly int[] DefaultCarry = { 230, 210, 200, 195, 0, 180, 0, 170, 200, 190, 180, 170, 160, 0, 180, 170, 160, 150, 140, 130, 120, 110, 95, 80, 60 };
		static readonly int[] DefaultBag = { 1, 2, 4, 11, 12, 17, 18, 19, 20, 21, 22, 23, 24 };

		static Dictionary<string, object> DefaultClubList()
		{
			var list = new Dictionary<string, object>();
			for (int id = 1; id <= DefaultCarry.Length; id++)
			{
				list[id.ToString()] = new Dictionary<string, object>
				{
					["set_flg"] = Array.IndexOf(DefaultBag, id) >= 0 ? "1" : "0",
					["distance"] = DefaultCarry[id - 1].ToString(),
				};
			}
			return list;
		}

		object GetClubSet(Request req)
		{
			Member m = Auth(req);
			return Ok("club_list", m.ClubList ?? DefaultClubList(), "club_auto_select_class", m.ClubAutoSelect);
		}

		object InputClubSet(Request req)
		{
			Member m = Auth(req);
			object clubs;
			req.Data.TryGetValue("club_list", out clubs);
			if (!(clubs is Dictionary<string, object>)) throw new Fail(400);
			m.ClubList = (Dictionary<string, object>)clubs;
			if (req.Data.ContainsKey("club_auto_select_class")) m.ClubAutoSelect = Str(req, "club_auto_select_class");
			return Ok("message", "");
		}

		object AndroidReceiptCheck(Request req)
		{
			Member m = Auth(req);
			return Ok("regist_type", m.RegistType.ToString(), "regist_start_date", m.RegistStart, "regist_end_date", m.RegistEnd);
		}

		object AndroidPurchase(Request req)
		{
			Member m = Auth(req);
			string receipt;
			try
			{
				receipt = Encoding.UTF8.GetString(Convert.FromBase64String(Str(req, "purchaseData")));
				using (JsonDocument doc = JsonDocument.Parse(receipt))
				{
					JsonElement unused;
					if (doc.RootElement.ValueKind != JsonValueKind.Object
						|| !(doc.RootElement.TryGetProperty("productId", out unused) || doc.RootElement.TryGetProperty("orderId", out unused)))
					{
						receipt = null;
					}
				}
			}
			catch (Exception) { receipt = null; }  // not base64 or not JSON; no real signature check is possible here
			if (receipt == null) return new Dictionary<string, object> { ["result"] = -1, ["message"] = "レシートを確認できませんでした。" };
			DateTime now = DateTime.Now;
			m.RegistType = 2;
			m.RegistStart = now.ToString(DateFormat);
			m.RegistEnd = now.AddMonths(1).ToString(DateFormat);
			m.Receipt = receipt;
			return Ok("message", "", "mem_data", new Dictionary<string, object>
			{
				["regist_type"] = m.RegistType.ToString(), ["regist_start_date"] = m.RegistStart, ["regist_end_date"] = m.RegistEnd,
			});
		}

		object ContactLog(Request req)
		{
			contactLogs.Add(Str(req, "code") + ": " + Str(req, "message"));
			return Ok("message", "");
		}
	}
}
