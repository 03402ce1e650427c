// Part of the stand-in for the app's back-end server: friends, kept per member (listFriend, updateFriend), and the
// player ID search (searchPlayerId). A deleted friend stays as a record with del_flg "1", so listFriend's changes
// since `update` carry the deletion to the member's other copies of the list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GolfServer
{
	public partial class Server
	{
		class FriendRec
		{
			public string FriendNo, MemNo, Name, PlayerId, Star = "0", DelFlg = "0", PlayDate = "", Updated;
			public int PlayCount;
		}

		readonly Dictionary<string, List<FriendRec>> friends = new Dictionary<string, List<FriendRec>>();
		int lastFriendNo;

		List<FriendRec> FriendsOf(Member m)
		{
			List<FriendRec> list;
			if (!friends.TryGetValue(m.MemNo, out list)) friends[m.MemNo] = list = new List<FriendRec>();
			return list;
		}

		static Dictionary<string, object> FriendJson(FriendRec f)
		{
			return new Dictionary<string, object>
			{
				["friend_no"] = f.FriendNo, ["mem_no"] = f.MemNo, ["friend_name"] = f.Name, ["player_id"] = f.PlayerId,
				["star"] = f.Star, ["play_count"] = f.PlayCount.ToString(), ["play_date"] = f.PlayDate, ["del_flg"] = f.DelFlg,
			};
		}

		/// <summary>A round the member played with the friend of that name (as a held-out round records it, on another day).</summary>
		public void PlayedWith(string memNo, string friendName, DateTime date)
		{
			lock (gate) CountPlay(friends[memNo].First(x => x.Name == friendName && x.DelFlg == "0"), date.ToString(DateFormat));
		}

		/// <summary>A held-out round counts for the creator's friends who played in its group.</summary>
		void CountPlays(Member m, Round r, Group g)
		{
			if (r.MkMemNo != m.MemNo) return;
			foreach (RoundMember rm in g.Members)
			{
				FriendRec f = FriendsOf(m).FirstOrDefault(x => x.FriendNo == rm.FriendNo && x.DelFlg == "0");
				if (f != null) CountPlay(f, g.PlayDate);
			}
		}

		static void CountPlay(FriendRec f, string date)
		{
			f.PlayCount++;
			f.PlayDate = date;
			f.Updated = DateTime.Now.ToString(DateFormat);
		}

		object ListFriend(Request req)
		{
			Member m = Auth(req);
			string since = Str(req, "update");
			return Ok("message", "", "friend_list", FriendsOf(m).Where(f => string.CompareOrdinal(f.Updated, since) >= 0)
				.Select(f => (object)FriendJson(f)).ToList());
		}

		object UpdateFriend(Request req)
		{
			Member m = Auth(req);
			object sent;
			req.Data.TryGetValue("friend_list", out sent);
			if (!(sent is List<object>)) throw new Fail(400);
			List<FriendRec> mine = FriendsOf(m), changed = new List<FriendRec>();
			foreach (Dictionary<string, object> d in ((List<object>)sent).OfType<Dictionary<string, object>>())
			{
				var r = new Request { Data = d };
				FriendRec f;
				if (Str(r, "friend_no") == "0")
				{
					Member who;
					members.TryGetValue(Str(r, "mem_no"), out who);
					f = new FriendRec { FriendNo = (++lastFriendNo).ToString(), MemNo = who == null ? "0" : who.MemNo, PlayerId = who == null ? "" : who.PlayerId };
					mine.Add(f);
				}
				else f = mine.FirstOrDefault(x => x.FriendNo == Str(r, "friend_no") && x.DelFlg == "0") ?? throw new Fail(404);
				f.Name = Str(r, "friend_name");
				if (r.Data.ContainsKey("star")) f.Star = Str(r, "star");
				f.DelFlg = Str(r, "del_flg") == "1" ? "1" : "0";
				f.Updated = DateTime.Now.ToString(DateFormat);
				if (Str(r, "friend_no") == "0") changed.Insert(0, f); else changed.Add(f);
			}
			return Ok("message", "", "friend_list", changed.Select(f => (object)FriendJson(f)).ToList());
		}

		object SearchPlayerId(Request req)
		{
			Auth(req);
			Member who = members.Values.FirstOrDefault(x => x.PlayerId == Str(req, "player_id"));
			return who == null ? Ok("message", "no-data", "mem_no", "0", "score_card_nm", "")
				: Ok("message", "", "mem_no", who.MemNo, "score_card_nm", who.Name);
		}
	}
}
