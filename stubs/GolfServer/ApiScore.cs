// Part of the stand-in for the app's back-end server (not rebuilt here): playing a round. startRound marks the member
// as playing; inputScore and getScore keep and answer the group's per-hole scores in ApiRound.cs's member store (Holes);
// setStrokePoint keeps the member's shot points; holeoutRound keeps the round as finished for the member (history and
// leaderboards read `finished`); setOpenEventScore marks that finished round as entered in its event; getScoreImage
// answers a blank PNG, taller with the stats (option 1), as the score card renderer is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GolfServer
{
	public partial class Server
	{
		/// <summary>A round a member held out: its group (with everyone's scores), when, and what it was sent with.</summary>
		class FinishedRound
		{
			public Round Round;
			public Group Group;
			public string MemNo, Date, LocateFlg, NaviFlg;
			public bool EventScore;
		}

		readonly List<FinishedRound> finished = new List<FinishedRound>();
		readonly Dictionary<string, object> strokePoints = new Dictionary<string, object>();  // "compe_seq/mem_no" -> stroke_list as sent

		// The owner's own per-hole extras and what a hole holds before anything was sent (score 0 = none, point -1000 = none).
		static readonly string[] Extras = { "fair_class", "tee_off_club_class", "guard_bunker_flg", "penalty_count", "ob_count", "dr_yds", "near_yds", "par_on_flg", "sand_save_flg" };
		static readonly Dictionary<string, string> HoleDefaults = new Dictionary<string, string>
		{
			["score_flg"] = "0", ["score"] = "0", ["pat"] = "0", ["point"] = "-1000", ["fair_class"] = "", ["tee_off_club_class"] = "",
		};

		static readonly byte[][] BlankPng =  // 1x1, and 1x2 for the card with its stats
		{
			Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="),
			Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAACCAAAAAC86un7AAAADElEQVR4nGP4z/AfAAQAAf8iCjrwAAAAAElFTkSuQmCC"),
		};

		/// <summary>The group of group_id in the member's round of compe_seq; else 406.</summary>
		Group PlayGroup(Request req, Member m, out Round r)
		{
			r = RoundOf(req, m);
			return r.Groups.FirstOrDefault(g => g.GroupId == Str(req, "group_id")) ?? throw new Fail(406);
		}

		/// <summary>The group's members, the asking member first (the app's row 0 is its owner), each with 18 holes.</summary>
		static List<object> ScoreMembers(Group g, Member m, bool extras)
		{
			return g.Members.Where(x => x.DelFlg == "0").OrderBy(x => x.MemNo == m.MemNo ? 0 : 1).Select(x =>
			{
				var holes = new Dictionary<string, object>();
				for (int h = 1; h <= 18; h++)
				{
					x.Holes.TryGetValue(h.ToString(), out Dictionary<string, object> d);
					var keys = new[] { "score_flg", "score", "pat", "point" }.Concat(extras && x.MemNo == m.MemNo ? Extras : new string[0]);
					holes[h.ToString()] = keys.ToDictionary(k => k, k => d != null && d.ContainsKey(k) ? (object)S(d[k]) : HoleDefaults.GetValueOrDefault(k, "0"));
				}
				return (object)new Dictionary<string, object>
				{
					["mem_no"] = x.MemNo, ["not_mem_no"] = x.NotMemNo, ["mem_name"] = x.MemName, ["tee_id"] = x.TeeId,
					["cancel_flg"] = x.CancelFlg, ["friend_no"] = x.FriendNo, ["score_list"] = holes,
				};
			}).ToList();
		}

		object StartRound(Request req)
		{
			Member m = Auth(req);
			Round r = rounds.FirstOrDefault(x => x.CompeSeq == Str(req, "compe_seq")) ?? throw new Fail(406);
			RoundMember me = r.Groups.FirstOrDefault(g => g.GroupId == Str(req, "group_id"))?.Members.FirstOrDefault(x => x.MemNo == m.MemNo);
			Dictionary<string, object> res = Ok("message", "");
			res["result"] = me == null || me.DelFlg == "1" ? 3 : me.PlayStart == "0" ? 1 : 2;  // 3: taken off the group
			if (me != null) me.PlayStart = "1";
			return res;
		}

		object GetScore(Request req)
		{
			Member m = Auth(req);
			return Ok("message", "", "member_list", ScoreMembers(PlayGroup(req, m, out _), m, Str(req, "ext_flg") != "0"));
		}

		object InputScore(Request req)
		{
			Member m = Auth(req);
			Group g = PlayGroup(req, m, out _);
			if (!(req.Data.GetValueOrDefault("member_list") is List<object> sent)) throw new Fail(400);
			foreach (Dictionary<string, object> x in sent.OfType<Dictionary<string, object>>())
			{
				string memNo = S(x.GetValueOrDefault("mem_no")), notMemNo = S(x.GetValueOrDefault("not_mem_no"));
				RoundMember rm = g.Members.FirstOrDefault(y => y.DelFlg == "0" && (memNo == "-1" ? y.NotMemNo == notMemNo : y.MemNo == memNo));
				if (rm == null || !(x.GetValueOrDefault("score_list") is Dictionary<string, object> holes)) continue;
				foreach (var h in holes.Where(h => h.Value is Dictionary<string, object>))
				{
					if (!rm.Holes.TryGetValue(h.Key, out Dictionary<string, object> stored)) rm.Holes[h.Key] = stored = new Dictionary<string, object>();
					string flg = S(stored.GetValueOrDefault("score_flg"));
					// A row another member entered stays as entered, but for one's own row and a guest's (as ScoreInput allows).
					if (flg != "" && flg != "0" && flg != m.MemNo && rm.MemNo != m.MemNo && rm.MemNo != "-1") continue;
					foreach (var f in (Dictionary<string, object>)h.Value)
					{
						if (f.Key == "score" && S(f.Value) == "-1") continue;  // -1: no score sent
						stored[f.Key] = f.Value;
						if (f.Key == "score") stored["score_flg"] = m.MemNo;
					}
				}
			}
			return Ok("message", "", "member_list", ScoreMembers(g, m, true));
		}

		object SetStrokePoint(Request req)
		{
			Member m = Auth(req);
			Round r = RoundOf(req, m);
			strokePoints[r.CompeSeq + "/" + m.MemNo] = req.Data.GetValueOrDefault("stroke_list") as Dictionary<string, object> ?? throw new Fail(400);
			return Ok("message", "");
		}

		object HoleoutRound(Request req)
		{
			Member m = Auth(req);
			Group g = PlayGroup(req, m, out Round r);
			r.Closed.Add(m.MemNo);  // off the round lists, into the history
			if (!finished.Any(f => f.Round == r && f.MemNo == m.MemNo)) CountPlays(m, r, g);
			finished.RemoveAll(f => f.Round == r && f.MemNo == m.MemNo);  // a history edit holds out again
			finished.Add(new FinishedRound
			{
				Round = r, Group = g, MemNo = m.MemNo, Date = DateTime.Now.ToString(DateFormat),
				LocateFlg = Str(req, "locate_flg"), NaviFlg = Str(req, "navi_flg"),
			});
			return Ok("message", "");
		}

		object SetOpenEventScore(Request req)
		{
			Member m = Auth(req);
			Round r = RoundOf(req, m);
			FinishedRound f = finished.FirstOrDefault(x => x.Round == r && x.MemNo == m.MemNo) ?? throw new Fail(406);
			f.EventScore = true;
			return Ok("message", "");
		}

		object GetScoreImage(Request req)
		{
			Member m = Auth(req);
			PlayGroup(req, m, out _);
			return BlankPng[Str(req, "option") == "1" ? 1 : 0];
		}
	}
}
