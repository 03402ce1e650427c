// Part of the stand-in for the app's back-end server (not rebuilt here): round history, from the rounds members held out
// (`finished` in ApiScore.cs): listHistory, getStats and getRoundStats (paid members only: result 202 otherwise), deleteHistory (off the
// member's own history only), and the round memo (inputRoundMemo, paid only; getRound answers it as `memo`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server
	{
		readonly HashSet<FinishedRound> deletedHistory = new HashSet<FinishedRound>();
		readonly Dictionary<string, string> memos = new Dictionary<string, string>();  // "compe_seq/mem_no" -> memo
		readonly Dictionary<string, Dictionary<string, int[]>> parCache = new Dictionary<string, Dictionary<string, int[]>>();

		static Dictionary<string, object> NotPaid() { return new Dictionary<string, object> { ["result"] = 202, ["message"] = "有料会員のみの機能です。" }; }

		string MemoOf(Round r, Member m) { return memos.GetValueOrDefault(r.CompeSeq + "/" + m.MemNo, ""); }

		/// <summary>One hole of a finished round: its par and what the member's row holds.</summary>
		class HoleRec
		{
			public int Par, Score, Pat, DrYds;
			public string Fair, Club;
			public bool ParOn, Bunker, SandSave;
		}

		/// <summary>The finished rounds of the filter (kikan_class, golf_course_id "0" = all); of the member unless null.</summary>
		IEnumerable<FinishedRound> Finished(Request req, Member m)
		{
			string period = Str(req, "kikan_class"), course = Str(req, "golf_course_id");
			DateTime today = DateTime.Today;
			DateTime from = period == "0Y" ? new DateTime(today.Year, 1, 1) : period.EndsWith("M") && int.TryParse(period.TrimEnd('M'), out int months)
				? today.AddMonths(-months) : DateTime.MinValue;  // "0": all
			return finished.Where(f => !deletedHistory.Contains(f) && (m == null || f.MemNo == m.MemNo) && (course == "" || course == "0" || f.Round.GolfCourseId == course)
				&& (!DateTime.TryParse(f.Group.PlayDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) || d >= from));
		}

		/// <summary>The member's 18 holes in the finished round (index 0 = hole 1 of the OUT course), with the pars of its courses.</summary>
		List<HoleRec> Holes(FinishedRound f)
		{
			RoundMember x = f.Group.Members.First(y => y.MemNo == f.MemNo);
			int[] pars = Pars(f.Round.GolfCourseId, f.Group.OutCourseId).Concat(Pars(f.Round.GolfCourseId, f.Group.InCourseId)).ToArray();
			return Enumerable.Range(1, 18).Select(h =>
			{
				x.Holes.TryGetValue(h.ToString(), out Dictionary<string, object> d);
				Func<string, string> v = k => d != null ? S(d.GetValueOrDefault(k)) : "";
				Func<string, int> n = k => int.TryParse(v(k), out int i) ? i : -1;
				return new HoleRec
				{
					Par = pars[h - 1], Score = n("score"), Pat = n("pat"), DrYds = n("dr_yds"), Fair = v("fair_class"), Club = v("tee_off_club_class"),
					ParOn = v("par_on_flg") == "1" || v("par_on_flg") == "True", Bunker = v("guard_bunker_flg") == "1" || v("guard_bunker_flg") == "True",
					SandSave = v("sand_save_flg") == "1" || v("sand_save_flg") == "True",
				};
			}).ToList();
		}

		int[] Pars(string golfCourseId, string courseId)
		{
			if (!parCache.TryGetValue(golfCourseId, out Dictionary<string, int[]> byCourse))
			{
				using (var conn = new SqliteConnection("Data Source=:memory:"))
				{
					conn.Open();
					long id = long.Parse(golfCourseId);
					Query(conn, Resource("seed.sql") + Resource("holes.sql"), id);
					byCourse = parCache[golfCourseId] = Query(conn, "SELECT course_id, par FROM course_hole WHERE golf_course_id = $id ORDER BY course_id, hole_no", id)
						.GroupBy(h => S(h[0])).ToDictionary(c => c.Key, c => c.Select(h => Convert.ToInt32(h[1])).ToArray());
				}
			}
			return byCourse.GetValueOrDefault(courseId) ?? new int[9];
		}

		object ListHistory(Request req)
		{
			Member m = Auth(req);
			var rows = Finished(req, m).Select(f =>
			{
				List<HoleRec> holes = Holes(f).Where(h => h.Score > 0).ToList();
				return new { f, score = holes.Sum(h => h.Score), count = holes.Count, pat = holes.Any(h => h.Pat >= 0) ? holes.Where(h => h.Pat >= 0).Sum(h => h.Pat) : -1 };
			});
			// sort_type 1: the full rounds first, best score first; else the latest play date first
			rows = Str(req, "sort_type") == "1" ? rows.OrderBy(x => x.count == 18 ? 0 : 1).ThenBy(x => x.score).ThenByDescending(x => x.f.Group.PlayDate)
				: rows.OrderByDescending(x => x.f.Group.PlayDate).ThenByDescending(x => finished.IndexOf(x.f));  // then the last held out first
			int.TryParse(Str(req, "offset"), out int offset);
			return Ok("message", "", "history_list", rows.Skip(offset).Take(101).Select(x => (object)new Dictionary<string, object>
			{
				["event_seq"] = x.f.Round.EventSeq, ["compe_seq"] = x.f.Round.CompeSeq, ["event_name"] = x.f.Round.EventName, ["play_date"] = x.f.Group.PlayDate,
				["golf_course_id"] = x.f.Round.GolfCourseId, ["out_course_id"] = x.f.Group.OutCourseId, ["in_course_id"] = x.f.Group.InCourseId,
				["group_id"] = x.f.Group.GroupId, ["score"] = x.score.ToString(), ["pat"] = x.pat.ToString(), ["score_count"] = x.count.ToString(),
				["update"] = x.f.Date, ["event_mode"] = x.f.Round.EventMode,
			}).ToList());
		}

		/// <summary>The averages of the rounds (hole rates over the holes scored; "" when there is nothing to average).</summary>
		Dictionary<string, object> Averages(List<FinishedRound> list, bool own)
		{
			List<List<HoleRec>> rounds = list.Select(Holes).ToList();
			List<HoleRec> holes = rounds.SelectMany(r => r).Where(h => h.Score > 0).ToList();
			List<List<HoleRec>> full = rounds.Where(r => r.All(h => h.Score > 0)).ToList();
			Func<IEnumerable<HoleRec>, Func<HoleRec, bool>, string> rate = (of, hit) => of.Any() ? Math.Round(100.0 * of.Count(hit) / of.Count()).ToString() : "0";
			List<HoleRec> fair = holes.Where(h => h.Fair == "10" || h.Fair == "20" || h.Fair == "30").ToList();
			double avg = full.Any() ? full.Average(r => r.Sum(h => h.Score)) : 0;
			var d = new Dictionary<string, object>
			{
				["best_gross"] = full.Any() ? full.Min(r => r.Sum(h => h.Score)).ToString() : "0",
				["avg_gross"] = avg.ToString("0.0", CultureInfo.InvariantCulture),
				["driving_rate"] = holes.Any(h => h.DrYds > 0) ? Math.Round(holes.Where(h => h.DrYds > 0).Average(h => h.DrYds)).ToString() : "0",
				["par_on_rate"] = rate(holes, h => h.ParOn),
				["par_keep_rate"] = rate(holes, h => h.Score <= h.Par),
				["birdy_rate"] = rate(holes, h => h.Score == h.Par - 1),
				["eagle_rate"] = rate(holes, h => h.Score <= h.Par - 2),
				["pat_rate"] = holes.Any(h => h.Pat >= 0) ? holes.Where(h => h.Pat >= 0).Average(h => h.Pat).ToString("0.00", CultureInfo.InvariantCulture) : "0",
				["fair_rate"] = rate(fair, h => h.Fair == "20"),
				["sand_save_rate"] = rate(holes.Where(h => h.Bunker), h => h.SandSave),
				["drv_fair_rate"] = rate(fair.Where(h => h.Club == "1"), h => h.Fair == "20"),  // fairway kept with the driver (club 1)
				["recover_rate"] = rate(holes.Where(h => !h.ParOn), h => h.Score <= h.Par),  // par saved after missing the green
				["right_rate"] = rate(fair, h => h.Fair == "30"),
				["left_rate"] = rate(fair, h => h.Fair == "10"),
			};
			if (own)
			{
				d["round_count"] = list.Count.ToString();
				// The simple handicap: (average gross - the courses' par) x 0.8
				d["hdcp_index"] = full.Any() ? ((avg - full.Average(r => r.Sum(h => h.Par))) * 0.8).ToString("0.0", CultureInfo.InvariantCulture) : "0";
			}
			return d;
		}

		object GetStats(Request req)
		{
			Member m = Auth(req);
			if ((m.RegistType & 2) == 0) return NotPaid();
			return Ok("message", "", "average", Averages(Finished(req, m).ToList(), true), "average_all", Averages(Finished(req, null).ToList(), false));
		}

		/// <summary>The member's own finished round of compe_seq in the history (406 when there is none).</summary>
		FinishedRound OwnFinished(Request req, Member m)
		{
			return finished.FirstOrDefault(x => x.Round.CompeSeq == Str(req, "compe_seq") && x.MemNo == m.MemNo && !deletedHistory.Contains(x)) ?? throw new Fail(406);
		}

		/// <summary>The figures of one past round: getStats' averages over that round alone.</summary>
		object GetRoundStats(Request req)
		{
			Member m = Auth(req);
			if ((m.RegistType & 2) == 0) return NotPaid();
			return Ok("message", "", "average", Averages(new List<FinishedRound> { OwnFinished(req, m) }, true));
		}

		object DeleteHistory(Request req)
		{
			Member m = Auth(req);
			FinishedRound f = OwnFinished(req, m);
			if (Str(req, "del_flg") != "1") throw new Fail(400);
			deletedHistory.Add(f);
			return Ok("message", "");
		}

		object InputRoundMemo(Request req)
		{
			Member m = Auth(req);
			Round r = RoundOf(req, m);
			if ((m.RegistType & 2) == 0) return NotPaid();
			memos[r.CompeSeq + "/" + m.MemNo] = Str(req, "memo");
			return Ok("message", "");
		}
	}
}
