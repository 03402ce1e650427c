// Part of the stand-in for the app's back-end server (not rebuilt here): the simulation round. startSimulation answers
// for a member starting a simulation on a golf course of the course database (the app reads no field of the answer);
// an unknown golf course is 406.
using Microsoft.Data.Sqlite;

namespace GolfServer
{
	public partial class Server
	{
		object StartSimulation(Request req)
		{
			Auth(req);
			if (!long.TryParse(Str(req, "golf_course_id"), out long id)) throw new Fail(400);
			using (SqliteConnection conn = MapDb())
			{
				if (Query(conn, "SELECT golf_course_id FROM ms_golf_course_ds WHERE golf_course_id = $id AND del_flg = 0", id).Count == 0) throw new Fail(406);
			}
			return Ok("message", "");
		}
	}
}
