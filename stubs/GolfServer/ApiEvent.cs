// Part of the stand-in for the app's back-end server (not rebuilt here): competitions. An event is a round's own
// (event_seq = compe_seq; its code and password from inputRound) or an open competition held here (seeded below, with a
// period). Rounds link to an event (linkEvent) and share its leaderboard: the event's group_list is the groups of all
// its rounds. Also the round settings: updateEvent, updateCourse, updateMember.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GolfServer
{
	public partial class Server
	{
		const string OpenEventHost = "大会事務局";

		/// <summary>Open competitions: みどり野 from a week ago to a month ahead, with dr/near holes; the second needs a password.</summary>
		readonly List<Round> openEvents = new[] { ("9000000001", "", "みどり野オープン"), ("9000000002", "midori", "みどり野会員杯") }
			.Select((e, i) => new Round
			{
				CompeSeq = (90001 + i).ToString(), EventSeq = (90001 + i).ToString(), EventCode = e.Item1, EventPass = e.Item2, EventName = e.Item3,
				Info = "期間中のラウンドで競います。", GolfCourseId = "1001", MkMemNo = "0", EventMode = "2", PlayDate = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"),
				EventStart = DateTime.Today.AddDays(-7).ToString(DateFormat), EventEnd = DateTime.Today.AddDays(30).ToString(DateFormat),
				DrNear = new Dictionary<string, object>
				{
					["1"] = Enumerable.Range(1, 9).ToDictionary(h => h.ToString(), h => (object)(h == 1 ? "02" : h == 2 ? "03" : "01")),
					["2"] = Enumerable.Range(1, 9).ToDictionary(h => h.ToString(), h => (object)(h == 1 ? "03" : "01")),
				},
			}).ToList();

		bool InPeriod(Round e)
		{
			string now = DateTime.Now.ToString(DateFormat);
			return e.EventStart == "" || string.CompareOrdinal(e.EventStart, now) <= 0 && string.CompareOrdinal(now, e.EventEnd) <= 0;
		}

		/// <summary>The event a round is linked to, else the round itself.</summary>
		Round EventOf(Round r) { return openEvents.Concat(rounds).FirstOrDefault(x => x.CompeSeq == r.EventSeq) ?? r; }

		string MkMemName(Round e) { return members.TryGetValue(e.MkMemNo, out Member m) ? m.Name : OpenEventHost; }

		/// <summary>The groups of all the rounds linked to the event.</summary>
		List<object> GroupList(Round e)
		{
			return rounds.Where(r => r.EventSeq == e.EventSeq).SelectMany(r => r.Groups.Select(g => (object)new Dictionary<string, object>
			{
				["compe_seq"] = r.CompeSeq, ["group_id"] = g.GroupId, ["play_date"] = g.PlayDate, ["out_course_id"] = g.OutCourseId,
				["in_course_id"] = g.InCourseId, ["start_hole"] = g.StartHole,
				["member_list"] = g.Members.Where(x => x.DelFlg == "0").Select(x => (object)new Dictionary<string, object> { ["mem_name"] = x.MemName }).ToList(),
			})).ToList();
		}

		object ListOpenEvent(Request req)
		{
			Auth(req);
			return Ok("message", "", "event_list", openEvents.Where(InPeriod).Select(e => (object)new Dictionary<string, object>
			{
				["event_code"] = e.EventCode, ["event_pass"] = e.EventPass, ["event_name"] = e.EventName,
				["event_start"] = e.EventStart, ["event_end"] = e.EventEnd, ["golf_course_id"] = e.GolfCourseId,
			}).ToList());
		}

		/// <summary>The event of event_code and event_pass (an open one in its period, or a round's own); count "0" if none.
		/// The app adds event_code and event_pass to the answer itself, so they are not sent back.</summary>
		object SearchEvent(Request req)
		{
			Member m = Auth(req);
			Round e = openEvents.Where(InPeriod).Concat(rounds.Where(r => r.EventSeq == r.CompeSeq))
				.FirstOrDefault(x => x.EventCode == Str(req, "event_code") && x.EventPass == Str(req, "event_pass"));
			if (e == null) return Ok("message", "", "count", "0");
			bool member = e.MkMemNo == m.MemNo || rounds.Any(r => r.EventSeq == e.EventSeq && GroupOf(r, m.MemNo) != null);
			return Ok("message", "", "count", "1", "event_seq", e.EventSeq, "golf_course_id", e.GolfCourseId, "member_flg", member ? "1" : "0",
				"mk_mem_no", e.MkMemNo, "mk_mem_name", MkMemName(e), "event_name", e.EventName, "info", e.Info, "play_date", e.PlayDate,
				"event_start", e.EventStart, "event_end", e.EventEnd, "drnear_list", e.DrNear, "group_list", GroupList(e));
		}

		/// <summary>link_mode 1: the round joins event_seq's leaderboard (-2 at another golf course); 2: it leaves it.</summary>
		object LinkEvent(Request req)
		{
			Round r = RoundOf(req, Auth(req));
			Round e = r;
			if (Str(req, "link_mode") == "1")
			{
				e = openEvents.Concat(rounds).FirstOrDefault(x => x.CompeSeq == Str(req, "event_seq") && x.EventSeq == x.CompeSeq) ?? throw new Fail(406);
				if (e.GolfCourseId != r.GolfCourseId) return new Dictionary<string, object> { ["result"] = -2, ["message"] = "ゴルフ場が違います。" };
			}
			r.EventSeq = e.CompeSeq;
			r.EventMode = e == r ? "0" : e.EventMode;
			return Ok("message", "", "event_mode", int.Parse(r.EventMode), "event_start", e.EventStart, "event_end", e.EventEnd);
		}

		object UpdateEvent(Request req)
		{
			Round r = RoundOf(req, Auth(req));
			r.EventName = Str(req, "event_name");
			r.EventPass = Str(req, "event_pass");
			r.Info = Str(req, "info");
			return Ok("message", "");
		}

		/// <summary>The fields sent (only the changed ones): date, start hole (a number), green, weather, wind, dr/near holes.</summary>
		object UpdateCourse(Request req)
		{
			Round r = RoundOf(req, Auth(req));
			Group g = r.Groups.FirstOrDefault(x => x.GroupId == Str(req, "group_id")) ?? throw new Fail(406);
			if (req.Data.ContainsKey("start_hole") && !int.TryParse(Str(req, "start_hole"), out _)) throw new Fail(400);
			if (req.Data.ContainsKey("play_date")) g.PlayDate = Str(req, "play_date");
			if (req.Data.ContainsKey("start_hole")) g.StartHole = Str(req, "start_hole");
			if (req.Data.ContainsKey("green_id")) g.GreenId = Str(req, "green_id");
			if (req.Data.ContainsKey("weather_class")) r.WeatherClass = Str(req, "weather_class");
			if (req.Data.ContainsKey("wind_class")) r.WindClass = Str(req, "wind_class");
			foreach (string half in new[] { "out", "in" })
			{
				if (!(req.Data.GetValueOrDefault(half + "_drnear") is List<object> codes)) continue;  // [null, hole 1 .. 9]
				r.DrNear[Str(req, half + "_course_id")] = Enumerable.Range(1, 9).ToDictionary(h => h.ToString(), h => (object)(h < codes.Count ? S(codes[h]) : "01"));
			}
			return Ok("message", "");
		}

		/// <summary>member_list: del_flg "1" takes a member out (result 2 if they started), "0" keeps one (new tee) or adds one;
		/// more than four: result 1 and nothing changes. Answers the group's members.</summary>
		object UpdateMember(Request req)
		{
			Round r = RoundOf(req, Auth(req));
			Group g = r.Groups.FirstOrDefault(x => x.GroupId == Str(req, "group_id")) ?? throw new Fail(406);
			var sent = (req.Data.GetValueOrDefault("member_list") as List<object> ?? throw new Fail(400)).OfType<Dictionary<string, object>>().ToList();
			Func<Dictionary<string, object>, RoundMember> find = x => g.Members.FirstOrDefault(y => y.DelFlg == "0" && y.MemNo == S(x["mem_no"])
				&& (y.MemNo != "-1" || y.NotMemNo == S(x.GetValueOrDefault("not_mem_no"))));
			int result = 0;
			if (g.Members.Count(y => y.DelFlg == "0") + sent.Count(x => S(x["del_flg"]) == "0" && find(x) == null) - sent.Count(x => S(x["del_flg"]) == "1" && find(x) != null) > 4) result = 1;
			foreach (var x in result == 1 ? new List<Dictionary<string, object>>() : sent)
			{
				RoundMember y = find(x);
				if (S(x["del_flg"]) == "1" && y != null) { if (y.PlayStart == "1") result = 2; else y.DelFlg = "1"; }
				else if (y != null) y.TeeId = S(x.GetValueOrDefault("tee_id"));
				else if (S(x["del_flg"]) == "0")
				{
					string memNo = S(x["mem_no"]);
					g.Members.Add(new RoundMember
					{
						MemNo = memNo, NotMemNo = memNo == "-1" ? (++lastNotMemNo).ToString() : "-1", MemName = S(x.GetValueOrDefault("mem_name")),
						TeeId = S(x.GetValueOrDefault("tee_id")), FriendNo = S(x.GetValueOrDefault("friend_no")), SortSeq = (g.Members.Count + 1).ToString(),
					});
				}
			}
			return new Dictionary<string, object>
			{
				["result"] = result, ["message"] = "",
				["member_list"] = g.Members.Where(x => x.DelFlg == "0").Select(x => (object)new Dictionary<string, object>
				{
					["mem_no"] = x.MemNo, ["not_mem_no"] = x.NotMemNo, ["mem_name"] = x.MemName, ["tee_id"] = x.TeeId, ["friend_no"] = x.FriendNo,
					["sort_seq"] = x.SortSeq, ["play_start"] = x.PlayStart, ["del_flg"] = x.DelFlg,
				}).ToList(),
			};
		}
	}
}
