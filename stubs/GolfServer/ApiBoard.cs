// Part of the stand-in for the app's back-end server (not rebuilt here): leaderboards, for rounds in play and finished.
// listLeaderboard ranks the players of all the rounds linked to the asking round's event by score to par (holes played);
// listAllLeaderboard ranks the finished rounds (ApiScore.cs `finished`) on a golf course's out/in courses by gross.
// Drive and near-pin records (one per round, course and hole) are kept by input*/delete* and listed best first.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server
	{
		class Contest
		{
			public string CompeSeq, CourseId, HoleNo, MemNo, NotMemNo, MemName, TeeId, Yds, Date;
		}

		readonly Dictionary<string, List<Contest>> contests = new Dictionary<string, List<Contest>> { ["drcon"] = new List<Contest>(), ["near"] = new List<Contest>() };

		/// <summary>The 18 pars of a group's out and in courses (holes.sql).</summary>
		static int[] Pars(Round r, Group g)
		{
			using (var conn = new SqliteConnection("Data Source=:memory:"))
			{
				conn.Open();
				long id = long.Parse(r.GolfCourseId);
				Query(conn, Resource("seed.sql") + Resource("holes.sql"), id);
				var holes = Query(conn, "SELECT course_id, par FROM course_hole WHERE golf_course_id = $id ORDER BY hole_no", id);
				return new[] { g.OutCourseId, g.InCourseId }.SelectMany(c => holes.Where(h => S(h[0]) == c).Select(h => Convert.ToInt32(h[1]))).ToArray();
			}
		}

		/// <summary>A player's strokes at hole index h (0..17, Holes "1".."18"); 0 when none.</summary>
		static int Strokes(RoundMember x, int h)
		{
			return x.Holes.TryGetValue((h + 1).ToString(), out Dictionary<string, object> d) && int.TryParse(S(d.GetValueOrDefault("score")), out int v) ? v : 0;
		}

		/// <summary>A player's gross and score to par over the holes with strokes.</summary>
		static int[] Totals(RoundMember x, int[] par)
		{
			int[] played = Enumerable.Range(0, 18).Where(h => Strokes(x, h) > 0).ToArray();
			return new[] { played.Sum(h => Strokes(x, h)), played.Sum(h => Strokes(x, h) - par[h]) };
		}

		static int Rate<T>(List<T> sorted, T row, Func<T, int> key) { return sorted.Count(y => key(y) < key(row)) + 1; }

		object ListLeaderboard(Request req)
		{
			Round mine = RoundOf(req, Auth(req));
			var rows = new List<Dictionary<string, object>>();
			foreach (Round r in rounds.Where(x => x.EventSeq == mine.EventSeq))
				foreach (Group g in r.Groups)
				{
					int[] par = Pars(r, g);
					int start = g.StartHole == "10" ? 9 : 0;
					foreach (RoundMember x in g.Members.Where(y => y.DelFlg == "0"))
					{
						int k = 0;  // holes played in a row from the start hole
						while (k < 18 && Strokes(x, (start + k) % 18) > 0) k++;
						string hole = k == 0 ? "S" : k == 18 ? "F" : ((start + k - 1) % 18 + 1).ToString();
						int[] t = Totals(x, par);
						rows.Add(new Dictionary<string, object>
						{
							["mem_no"] = x.MemNo, ["not_mem_no"] = x.NotMemNo, ["mem_name"] = x.MemName, ["score"] = t[1], ["gross"] = t[0],
							["hole_no"] = hole + (start == 9 ? "*" : ""), ["tee_id"] = x.TeeId, ["compe_seq"] = r.CompeSeq, ["group_id"] = g.GroupId,
						});
					}
				}
			Func<Dictionary<string, object>, int> key = x => S(x["hole_no"]).Contains("S") ? int.MaxValue : (int)x["score"];
			rows = rows.OrderBy(key).ToList();
			for (int i = 0; i < rows.Count; i++) { rows[i]["ranking"] = i + 1; rows[i]["ranking_rate"] = Rate(rows, rows[i], key); }
			return Ok("message", "", "leaderboard", rows);
		}

		object ListAllLeaderboard(Request req)
		{
			Auth(req);
			// Every player who played all 18 holes of a finished round on these courses: the members who held it out and the group's guests.
			var rows = finished.Where(f => f.Round.GolfCourseId == Str(req, "golf_course_id") && f.Group.OutCourseId == Str(req, "out_course_id") && f.Group.InCourseId == Str(req, "in_course_id"))
				.SelectMany(f => f.Group.Members.Where(x => x.DelFlg == "0" && (x.MemNo == f.MemNo || x.MemNo == "-1")).Select(x => (f, x))).GroupBy(p => p.x)
				.Where(p => Enumerable.Range(0, 18).All(h => Strokes(p.Key, h) > 0)).Select(p =>
				{
					int[] t = Totals(p.Key, Pars(p.First().f.Round, p.First().f.Group));
					return new Dictionary<string, object>
					{
						["mem_no"] = p.Key.MemNo, ["mem_name"] = p.Key.MemName, ["score"] = t[1], ["gross"] = t[0], ["tee_id"] = p.Key.TeeId,
						["compe_seq"] = p.First().f.Round.CompeSeq,
					};
				}).OrderBy(x => (int)x["gross"]).ToList();
			for (int i = 0; i < rows.Count; i++) { rows[i]["ranking"] = i + 1; rows[i]["ranking_rate"] = Rate(rows, rows[i], x => (int)x["gross"]); }
			return Ok("message", "", "leaderboard", rows);
		}

		/// <summary>drcon_list / near_list of the asking round's event: {course_id: {hole: [records, best first]}}.</summary>
		object ListContest(Request req, string kind)
		{
			Round mine = RoundOf(req, Auth(req));
			var events = new HashSet<string>(rounds.Where(r => r.EventSeq == mine.EventSeq).Select(r => r.CompeSeq));
			var list = contests[kind].Where(c => events.Contains(c.CompeSeq))
				.OrderBy(c => (kind == "drcon" ? -1 : 1) * (int.TryParse(c.Yds, out int y) ? y : 0)).ThenBy(c => c.Date)
				.GroupBy(c => c.CourseId).ToDictionary(c => c.Key, c => (object)c.GroupBy(h => h.HoleNo).ToDictionary(h => h.Key, h => (object)h.Select(x => (object)new Dictionary<string, object>
				{
					["compe_seq"] = x.CompeSeq, ["course_id"] = x.CourseId, ["course_hole_no"] = x.HoleNo, ["mem_no"] = x.MemNo, ["not_mem_no"] = x.NotMemNo,
					["mem_name"] = x.MemName, ["tee_id"] = x.TeeId, ["yds"] = x.Yds, ["datetime"] = x.Date,
				}).ToList()));
			return Ok("message", "", kind == "drcon" ? "drcon_list" : "near_list", list);
		}

		/// <summary>Keeps the round's record of the hole (one per round, course and hole; a new one replaces it).</summary>
		object InputContest(Request req, string kind)
		{
			Round r = RoundOf(req, Auth(req));
			RoundMember x = r.Groups.SelectMany(g => g.Members).FirstOrDefault(y => y.MemNo == Str(req, "yds_mem_no") && y.NotMemNo == Str(req, "yds_not_mem_no")) ?? throw new Fail(406);
			contests[kind].RemoveAll(c => c.CompeSeq == r.CompeSeq && c.CourseId == Str(req, "course_id") && c.HoleNo == Str(req, "course_hole_no"));
			contests[kind].Add(new Contest
			{
				CompeSeq = r.CompeSeq, CourseId = Str(req, "course_id"), HoleNo = Str(req, "course_hole_no"), MemNo = x.MemNo, NotMemNo = x.NotMemNo,
				MemName = x.MemName, TeeId = Str(req, "tee_id"), Yds = Str(req, "yds"), Date = Str(req, "entry_date"),
			});
			return Ok("message", "");
		}

		object DeleteContest(Request req, string kind)
		{
			Round r = RoundOf(req, Auth(req));
			if (contests[kind].RemoveAll(c => c.CompeSeq == r.CompeSeq && c.CourseId == Str(req, "course_id") && c.HoleNo == Str(req, "course_hole_no")
				&& c.MemNo == Str(req, "yds_mem_no") && c.NotMemNo == Str(req, "yds_not_mem_no")) == 0) throw new Fail(406);
			return Ok("message", "");
		}
	}
}
