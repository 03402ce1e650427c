// Part of the stand-in for the app's back-end server (not rebuilt here): the hole maps. getGolfData's coordinate_no,
// location, location_detail, file and advice (in the shape MapData.cs's header fixes) for a golf course that has a map
// (nomap_flg 0 in seed.sql), from maps.sql; img/golf/{id}/{file} serves each listed hole picture as the app stores it:
// a blank 512x1024 PNG with every byte XOR 147.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server
	{
		static readonly byte[] MapPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAgAAAAQAAQAAAAC/09xtAAAA/UlEQVR42u3MMQ0AAAwDoPo33YrYtQQEkB5FIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUAgEAgEAoFAIBAIBAKBQCAQCAQCgUDwORjX2Q7yxvBY1AAAAABJRU5ErkJggg==")
			.Select(b => (byte)(b ^ 147)).ToArray();

		/// <summary>The course database with the maps, in memory.</summary>
		static SqliteConnection MapDb()
		{
			var conn = new SqliteConnection("Data Source=:memory:");
			conn.Open();
			Query(conn, Resource("seed.sql") + Resource("maps.sql"), 0);
			return conn;
		}

		/// <summary>Rows of a map table for golf course <paramref name="id"/>, in their order; none unless its nomap_flg is 0.</summary>
		static List<object[]> MapRows(SqliteConnection conn, long id, string columns, string table)
		{
			return Query(conn, "SELECT " + columns + " FROM " + table + " WHERE golf_course_id = $id AND golf_course_id IN "
				+ "(SELECT golf_course_id FROM ms_golf_course_ds WHERE nomap_flg = 0) ORDER BY rowid", id);
		}

		/// <summary>getGolfData's map fields.</summary>
		static void AddMapData(Dictionary<string, object> res, long id)
		{
			Func<object[], Dictionary<string, object>> hole = r => new Dictionary<string, object> { ["course_id"] = r[0], ["hole_no"] = r[1] };
			using (SqliteConnection conn = MapDb())
			{
				var world = MapRows(conn, id, "coordinate_no", "map_course");
				var holes = MapRows(conn, id, "course_id, hole_no, a, b, c, d, e, f, file, advice", "map_hole");
				res["coordinate_no"] = world.Count > 0 ? S(world[0][0]) : "0";
				res["location"] = holes.Select(r => { var d = hole(r); for (int i = 0; i < 6; i++) d["abcdef".Substring(i, 1)] = r[2 + i]; return (object)d; }).ToList();
				res["location_detail"] = MapRows(conn, id, "course_id, hole_no, kind, x, y", "map_point")
					.Select(r => { var d = hole(r); d["kind"] = r[2]; d["x"] = r[3]; d["y"] = r[4]; return (object)d; }).ToList();
				res["file"] = holes.Select(r => { var d = hole(r); d["file"] = r[8]; return (object)d; }).ToList();
				res["advice"] = holes.Select(r => { var d = hole(r); d["text"] = r[9]; return (object)d; }).ToList();
			}
		}

		/// <summary>For tests: the shot points (stroke_list) a member last uploaded with setStrokePoint (ApiScore.cs), else null.</summary>
		public Dictionary<string, object> UploadedShots(string memNo)
		{
			lock (gate) return strokePoints.Where(p => p.Key.EndsWith("/" + memNo)).Select(p => (Dictionary<string, object>)p.Value).LastOrDefault();
		}

		/// <summary>img/golf/{id}/{file}: the picture of a hole that the golf course's map lists; else 404.</summary>
		static byte[] MapImage(string id, string file)
		{
			using (SqliteConnection conn = MapDb())
				if (!long.TryParse(id, out long n) || !MapRows(conn, n, "file", "map_hole").Any(r => S(r[0]) == file)) throw new Fail(404);
			return MapPicture;
		}
	}
}
