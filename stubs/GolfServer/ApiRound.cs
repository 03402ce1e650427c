// Part of the stand-in for the app's back-end server (not rebuilt here): rounds (inputRound, listRound, getRound,
// getMember, abortRound) and a course's golf data (getGolfData, from seed.sql and holes.sql). A round keeps its groups,
// a group its members, a member its per-hole data (Holes, "1".."18") for the score paths (ApiScore.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server
	{
		class Round
		{
			public string CompeSeq, EventSeq, EventCode, EventPass, EventName, Info, GolfCourseId, MkMemNo;
			public string PlayDate, WeatherClass, WindClass, EventMode = "0", EventStart = "", EventEnd = "";
			public Dictionary<string, object> DrNear = new Dictionary<string, object>();  // course_id -> {"1".."9": "01"|"02"|"03"}
			public List<Group> Groups = new List<Group>();
			public HashSet<string> Closed = new HashSet<string>();  // members who took it off their lists (abortRound)
		}

		class Group
		{
			public string GroupId, OutCourseId, InCourseId, StartHole, GreenId, PlayDate;
			public List<RoundMember> Members = new List<RoundMember>();
		}

		class RoundMember
		{
			public string MemNo, NotMemNo, MemName, TeeId, FriendNo, SortSeq, PlayStart = "0", DelFlg = "0", CancelFlg = "0";
			public Dictionary<string, Dictionary<string, object>> Holes = new Dictionary<string, Dictionary<string, object>>();
		}

		readonly List<Round> rounds = new List<Round>();
		int lastNotMemNo;

		static string S(object o) { return o == null ? "" : Convert.ToString(o, CultureInfo.InvariantCulture); }

		/// <summary>The group the member plays in (a member not deleted from it), else null.</summary>
		static Group GroupOf(Round r, string memNo)
		{
			return r.Groups.FirstOrDefault(g => g.Members.Any(x => x.MemNo == memNo && x.DelFlg == "0"));
		}

		/// <summary>The round of compe_seq that the member made or plays in; else 406 (no data).</summary>
		Round RoundOf(Request req, Member m)
		{
			Round r = rounds.FirstOrDefault(x => x.CompeSeq == Str(req, "compe_seq"));
			if (r == null || (r.MkMemNo != m.MemNo && GroupOf(r, m.MemNo) == null)) throw new Fail(406);
			return r;
		}

		object InputRound(Request req)
		{
			Member m = Auth(req);
			var sent = req.Data.TryGetValue("member_list", out object list) ? list as List<object> : null;
			if (sent == null || Str(req, "golf_course_id") == "" || Str(req, "out_course_id") == "" || Str(req, "in_course_id") == "") throw new Fail(400);
			int n = rounds.Count + 1;
			var r = new Round
			{
				CompeSeq = n.ToString(), EventSeq = n.ToString(), EventCode = (1000000000L + n * 1234567L % 9000000000L).ToString(),
				EventPass = Str(req, "compe_passwd"), EventName = Str(req, "compe_name"), Info = Str(req, "info"),
				GolfCourseId = Str(req, "golf_course_id"), MkMemNo = m.MemNo, PlayDate = Str(req, "play_date"),
				WeatherClass = Str(req, "weather_class"), WindClass = Str(req, "wind_class"),
			};
			var g = new Group
			{
				GroupId = "A", OutCourseId = Str(req, "out_course_id"), InCourseId = Str(req, "in_course_id"),
				StartHole = Str(req, "start_hole"), GreenId = Str(req, "green_id"), PlayDate = r.PlayDate,
			};
			foreach (string half in new[] { "in", "out" })
			{
				var holes = new Dictionary<string, object>();
				var codes = req.Data.TryGetValue(half + "_drnear", out object v) ? v as List<object> : null;  // [null, hole 1 .. 9]
				for (int h = 1; h <= 9; h++) holes[h.ToString()] = codes != null && h < codes.Count && S(codes[h]) != "" ? S(codes[h]) : "01";
				r.DrNear[half == "out" ? g.OutCourseId : g.InCourseId] = holes;
			}
			foreach (Dictionary<string, object> x in sent.OfType<Dictionary<string, object>>())
			{
				string memNo = S(x.GetValueOrDefault("mem_no"));
				g.Members.Add(new RoundMember
				{
					MemNo = memNo, NotMemNo = memNo == "-1" ? (++lastNotMemNo).ToString() : "-1",  // a guest gets its own number
					MemName = S(x.GetValueOrDefault("mem_name")), TeeId = S(x.GetValueOrDefault("tee_id")),
					FriendNo = S(x.GetValueOrDefault("friend_no")), SortSeq = (g.Members.Count + 1).ToString(),
				});
			}
			r.Groups.Add(g);
			rounds.Add(r);
			return Ok("message", "", "compe_seq", r.CompeSeq, "group_id", g.GroupId, "group_id_idx", "1");
		}

		/// <summary>listRound's round_list: list_type "1" the rounds the member is invited to, else those the member made.</summary>
		List<object> RoundList(Member m, string listType)
		{
			return rounds.Where(r => !r.Closed.Contains(m.MemNo) && (listType == "1" ? r.MkMemNo != m.MemNo && GroupOf(r, m.MemNo) != null : r.MkMemNo == m.MemNo))
				.Select(r =>
				{
					Group g = GroupOf(r, m.MemNo) ?? r.Groups[0];
					return (object)new Dictionary<string, object>
					{
						["compe_seq"] = r.CompeSeq, ["event_seq"] = r.EventSeq, ["group_id"] = g.GroupId, ["golf_course_id"] = r.GolfCourseId,
						["out_course_id"] = g.OutCourseId, ["in_course_id"] = g.InCourseId, ["play_date"] = g.PlayDate, ["event_name"] = r.EventName,
					};
				}).ToList();
		}

		object GetRound(Request req)
		{
			Member m = Auth(req);
			Round r = RoundOf(req, m);
			Group mine = r.Groups.FirstOrDefault(g => g.GroupId == Str(req, "group_id")) ?? GroupOf(r, m.MemNo) ?? r.Groups[0];
			Round e = EventOf(r);  // the event's fields and groups (ApiEvent.cs)
			return Ok("message", "", "golf_course_id", r.GolfCourseId, "event_seq", r.EventSeq, "event_code", e.EventCode,
				"event_pass", e.EventPass, "event_name", e.EventName, "mk_mem_name", MkMemName(e), "info", e.Info,
				"play_date", mine.PlayDate, "weather_class", r.WeatherClass, "wind_class", r.WindClass, "event_mode", r.EventMode,
				"event_start", e.EventStart, "event_end", e.EventEnd, "out_course_id", mine.OutCourseId, "in_course_id", mine.InCourseId,
				"start_hole", mine.StartHole, "green_id", mine.GreenId, "drnear_list", r.DrNear, "group_list", GroupList(e), "memo", MemoOf(r, m));
		}

		object GetMember(Request req)
		{
			Member m = Auth(req);
			Group g = RoundOf(req, m).Groups.FirstOrDefault(x => x.GroupId == Str(req, "group_id")) ?? throw new Fail(406);
			return Ok("message", "", "member_list", g.Members.Select(x => (object)new Dictionary<string, object>
			{
				["mem_no"] = x.MemNo, ["not_mem_no"] = x.NotMemNo, ["mem_name"] = x.MemName, ["tee_id"] = x.TeeId, ["friend_no"] = x.FriendNo,
				["play_start"] = x.PlayStart, ["del_flg"] = x.DelFlg, ["sort_seq"] = x.SortSeq,
			}).ToList());
		}

		object AbortRound(Request req)
		{
			Member m = Auth(req);
			Round r = RoundOf(req, m);
			r.Closed.Add(m.MemNo);
			RoundMember me = GroupOf(r, m.MemNo)?.Members.First(x => x.MemNo == m.MemNo);
			if (me != null && r.MkMemNo != m.MemNo && me.PlayStart == "0") me.DelFlg = "1";  // an invitation declined
			return Ok("message", "");
		}

		object GetGolfData(Request req)
		{
			Member m = Auth(req);
			if (!long.TryParse(Str(req, "golf_course_id"), out long id)) throw new Fail(400);
			var course = new List<object>();
			var detail = new List<object>();
			using (var conn = new SqliteConnection("Data Source=:memory:"))
			{
				conn.Open();
				Query(conn, Resource("seed.sql") + Resource("holes.sql"), id);
				var holes = Query(conn, "SELECT course_id, par, hcp, dnc, len FROM course_hole WHERE golf_course_id = $id ORDER BY course_id, hole_no", id);
				foreach (var c in holes.GroupBy(h => S(h[0])))
				{
					var d = new Dictionary<string, object> { ["course_id"] = c.Key };
					int i = 1;
					foreach (object[] h in c) { d["par" + i] = S(h[1]); d["hcp" + i] = S(h[2]); d["dnc" + i++] = S(h[3]); }
					course.Add(d);
				}
				foreach (object[] row in Query(conn, "SELECT course_id, green_id, tee_id, yds_sum FROM ms_course_detail_ds WHERE golf_course_id = $id", id))
				{
					// The course's yards split over its holes by their length share; the last hole takes the rest.
					long[] len = holes.Where(h => S(h[0]) == S(row[0])).Select(h => (long)h[4]).ToArray();
					long sum = (long)row[3], left = sum;
					var d = new Dictionary<string, object> { ["course_id"] = S(row[0]), ["green_id"] = S(row[1]), ["tee_id"] = S(row[2]) };
					for (int i = 0; i < len.Length; i++) { long y = i == len.Length - 1 ? left : sum * len[i] / len.Sum(); d["yds" + (i + 1)] = y.ToString(); left -= y; }
					detail.Add(d);
				}
			}
			if (course.Count == 0) throw new Fail(406);
			var res = Ok("message", "", "course", course, "course_detail", detail, "regist_type", m.RegistType.ToString());
			AddMapData(res, id);  // coordinate_no, location, location_detail, file, advice (ApiMap.cs)
			return res;
		}

		static List<object[]> Query(SqliteConnection conn, string sql, long id)
		{
			var rows = new List<object[]>();
			using (SqliteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.Parameters.AddWithValue("$id", id);
				using (SqliteDataReader r = cmd.ExecuteReader())
					do { while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); } } while (r.NextResult());
			}
			return rows;
		}

		static string Resource(string name)
		{
			using (Stream s = typeof(Server).Assembly.GetManifestResourceStream("GolfServer." + name))
			using (var reader = new StreamReader(s, Encoding.UTF8)) return reader.ReadToEnd();
		}
	}
}
