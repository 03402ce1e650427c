// Stand-in for the app's back-end server (not rebuilt here): a small HttpListener server on the loopback address
// that answers the paths of 001_Assets/src/scripts/Util/API/API.cs with the JSON fields the app's callers read.
// Requests: form POST (x-www-form-urlencoded), JSON POST (an object) or GET. Answers: JSON objects with result 0,
// or an HTTP error status the callers' Fail handlers know (400 bad request, 401 unknown member / device moved away,
// 404 unknown path or data). Members, devices, club sets and purchase state are kept in memory only.
// Paths served (handlers in Api.cs):
//   v2Device/checkDevice           form  member on this device, server address (http/host), ver_golf
//   v2Device/setSucceedPw          form  takeover password for 30 days -> pw_limit (ApiDevice.cs)
//   v2Device/autherSucceedPw       form  takeover number + password -> the member moves to device_id; else 401
//   v2Device/resetDevice           JSON  the device lets go of its member
//   dat/golfdata{ver}.db           GET   the course database: SQLite bytes built from seed.sql at start
//   v2MyProfile/inputProfile       form  new member for device_id (mem_no, player_id, succeed_no)
//   v2MyProfile/getProfile         form  names, ids, purchase state, settings
//   v2MyProfile/updateProfile      form  score_card_nm, ranking_nm, pat_input_class, auto_score_flg
//   v2System/getValue              form  tag "version" -> app version; tag "support" -> notice texts
//   v2RoundList/listRound          form  news text, the member's rounds (list_type 0 made, 1 invited; ApiRound.cs), regist_type
//   v2RoundSet/inputRound          JSON  new round of one group "A" and its members -> compe_seq, group_id (ApiRound.cs)
//   v2RoundSet/getRound            form  the round: its event's code/pass/name, creator, info, groups; its setup, drnear_list, memo
//   v2RoundSet/getMember           JSON  the group's members (del_flg, play_start, sort_seq)
//   v2RoundEnd/abortRound          JSON  takes the round off the member's lists (an invitation declined leaves the group)
//   v2GolfData/getGolfData         JSON/form  pars, handicaps, dnc per course; yards per course, green, tee; regist_type;
//                                  map data of a course with a map: coordinate_no, location, location_detail, file, advice (ApiMap.cs)
//   img/golf/{id}/{file}           GET   a hole's map picture (bytes XOR 147) of the course's map; else 404 (ApiMap.cs)
//   v2Clubset/getClubSet           form/JSON  the member's bag, else the default bag
//   v2Clubset/inputClubSet         JSON  replaces the member's bag
//   v2Purchase/androidReceiptCheck JSON  purchase state
//   v2Purchase/androidPurchase     JSON  base64 purchase JSON -> paid for one month
//   v2Log/contactlog               JSON  stores code and message
//   v2Friend/listFriend            form  the member's friends changed since `update` (ApiFriend.cs)
//   v2Friend/updateFriend          JSON  adds (friend_no "0"), renames or deletes (del_flg "1"); the changed records
//   v2MyProfile/searchPlayerId     JSON  player_id -> mem_no ("0" if none), score_card_nm
//   v2RoundSet/listOpenEvent       JSON  open competitions in their period (ApiEvent.cs)
//   v2RoundSet/searchEvent         form  event_code + event_pass -> the event and its groups; count "0" if none
//   v2RoundSet/linkEvent           form  link_mode 1 the round joins event_seq's leaderboard (-2 other golf course), 2 leaves it
//   v2RoundSet/updateEvent         JSON  event name, password, info
//   v2RoundSet/updateCourse        JSON  the changed setup fields (start_hole a number, else 400); dr/near holes
//   v2RoundSet/updateMember        JSON  members taken out, re-teed, added (result 1 more than four, 2 started) -> member_list
//   v2RoundEnd/startRound          JSON  the member starts playing -> result 1 first start, 2 again, 3 taken off the group (ApiScore.cs)
//   v2RoundScore/getScore          JSON  the group's members with 18 holes each (asker first; its extras unless ext_flg 0)
//   v2RoundScore/inputScore        JSON  stores the holes sent (a row another member entered is kept) -> as getScore
//   v2Locate/setStrokePoint        JSON  keeps the member's shot points of the round
//   v2RoundEnd/holeoutRound        JSON  the round is finished for the member: off its lists, kept for history
//   v2RoundEnd/setOpenEventScore   JSON  marks the member's finished round as entered in its event
//   v2Image/getScoreImage          JSON  a blank PNG, 1x2 with the stats (option 1): the card renderer is not rebuilt
//   v2History/listHistory          form  the member's finished rounds of the period/golf course, 101 from offset, by date or score (ApiHistory.cs)
//   v2History/getStats             form  the member's averages and everyone's (average_all); result 202 unpaid
//   v2History/getRoundStats        form  the same figures (average) of the member's one past round, compe_seq; result 202 unpaid
//   v2History/deleteHistory        form  takes the finished round off the member's history
//   v2Memo/inputRoundMemo          JSON  keeps the member's memo of the round (getRound's memo); result 202 unpaid
//   v2Lbdrnear/listLeaderboard     form  the event's players (rounds in play or finished) by score to par, holes played (ApiBoard.cs)
//   v2Lbdrnear/listAllLeaderboard  form  the players of the finished rounds on golf_course_id's out/in courses by gross
//   v2Simulation/startSimulation   JSON  a member starts a simulation on golf_course_id (406 unknown course; ApiSimulation.cs)
//   v2Drcon/listDriveContest       form  the event's drive records per course and hole, longest first
//   v2Nearpin/listNearPin          form  the event's near-pin records per course and hole, nearest first
//   v2Drcon/inputDriveContest      form  the round's record of the hole (a new one replaces it); same for v2Nearpin/inputNearPin
//   v2Drcon/deleteDriveContest     form  deletes the round's record of the hole (406 if none); same for v2Nearpin/deleteNearPin
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server : IDisposable
	{
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly object gate = new object();
		readonly Dictionary<string, Func<Request, object>> routes;
		readonly byte[] courseDb;
		HttpListener listener;

		public Server(int port)
		{
			Port = port;
			courseDb = BuildCourseDb();
			routes = Routes();
		}

		/// <summary>The port listened on (the free port picked when constructed with 0, once started).</summary>
		public int Port { get; private set; }

		/// <summary>Course database version (checkDevice ver_golf, dat/golfdata{ver}.db).</summary>
		public int GolfDbVersion { get; set; } = 1;

		/// <summary>Where one line per request is written.</summary>
		public TextWriter Log { get; set; } = Console.Out;

		public void Start()
		{
			if (Port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Prefixes.Add("http://localhost:" + Port + "/");
			listener.Start();
			Task.Run(Loop);
		}

		public void Dispose()
		{
			var l = listener;
			listener = null;
			if (l != null) l.Close();
		}

		async Task Loop()
		{
			var l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		/// <summary>Thrown by a handler to answer with an HTTP error status.</summary>
		class Fail : Exception
		{
			public readonly int Status;
			public Fail(int status) { Status = status; }
		}

		/// <summary>The fields of one request (form, JSON or query) and the Host it came in on.</summary>
		class Request
		{
			public Dictionary<string, object> Data = new Dictionary<string, object>();
			public string Host;
		}

		static string Str(Request req, string key)
		{
			object v;
			return req.Data.TryGetValue(key, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : "";
		}

		static Dictionary<string, object> Ok(params object[] keysAndValues)
		{
			var d = new Dictionary<string, object> { ["result"] = 0 };
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2) d[(string)keysAndValues[i]] = keysAndValues[i + 1];
			return d;
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			int status = 200;
			object res;
			try
			{
				Request req = Read(ctx.Request);
				Func<Request, object> handler;
				Match db = Regex.Match(path, @"^dat/golfdata(\d+)\.db$");
				if (routes.TryGetValue(path, out handler)) { lock (gate) res = handler(req); }
				else if (db.Success && db.Groups[1].Value == GolfDbVersion.ToString()) res = courseDb;
				else if (Regex.IsMatch(path, @"^img/golf/\d+/[^/]+$")) res = MapImage(path.Split('/')[2], path.Split('/')[3]);
				else throw new Fail(404);
			}
			catch (Fail e) { status = e.Status; res = new Dictionary<string, object> { ["result"] = -1, ["message"] = "error " + status }; }
			catch (JsonException) { status = 400; res = new Dictionary<string, object> { ["result"] = -1, ["message"] = "bad JSON" }; }
			catch (Exception e) { status = 500; res = new Dictionary<string, object> { ["result"] = -1, ["message"] = e.Message }; }
			byte[] body = res as byte[] ?? JsonSerializer.SerializeToUtf8Bytes(res, JsonOut);
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = res is byte[] ? "application/octet-stream" : "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
			var log = Log;
			if (log != null) lock (log) log.WriteLine(ctx.Request.HttpMethod + " /" + path + " " + status);
		}

		static Request Read(HttpListenerRequest r)
		{
			var req = new Request { Host = r.Headers["Host"] ?? r.Url.Authority };
			foreach (string key in r.QueryString.AllKeys) if (key != null) req.Data[key] = r.QueryString[key];
			string body;
			using (var reader = new StreamReader(r.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			if ((r.ContentType ?? "").Contains("json") || body.TrimStart().StartsWith("{"))
			{
				using (JsonDocument doc = JsonDocument.Parse(body))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new Fail(400);
					foreach (JsonProperty p in doc.RootElement.EnumerateObject()) req.Data[p.Name] = Value(p.Value);
				}
			}
			else
			{
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					req.Data[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return req;
		}

		/// <summary>A JSON value as MiniJSON gives it: Dictionary, List, string, long/double, bool or null.</summary>
		static object Value(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Value(p.Value);
					return d;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Value(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Runs seed.sql into a temporary SQLite file and returns the file's bytes.</summary>
		static byte[] BuildCourseDb()
		{
			string sql;
			using (Stream s = typeof(Server).Assembly.GetManifestResourceStream("GolfServer.seed.sql"))
			using (var reader = new StreamReader(s, Encoding.UTF8)) sql = reader.ReadToEnd();
			string file = Path.Combine(Path.GetTempPath(), "golfserver-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				using (var conn = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
				{
					conn.Open();
					using (SqliteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = sql;
						cmd.ExecuteNonQuery();
					}
				}
				return File.ReadAllBytes(file);
			}
			finally { File.Delete(file); }
		}
	}
}
