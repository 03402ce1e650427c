// Part of the stand-in for the app's back-end server: moving a member's data to another device (setSucceedPw sets the
// takeover password, good for 30 days; autherSucceedPw moves the member of the takeover number to the asking device)
// and resetDevice (the device lets go of its member).
using System;
using System.Collections.Generic;

namespace GolfServer
{
	public partial class Server
	{
		/// <summary>Takeover password and its limit ("yyyy-MM-dd HH:mm:ss") by mem_no.</summary>
		readonly Dictionary<string, string[]> succeedPws = new Dictionary<string, string[]>();

		object SetSucceedPw(Request req)
		{
			Member m = Auth(req);
			string pw = Str(req, "succeed_pw");
			if (pw.Length < 8) throw new Fail(400);
			succeedPws[m.MemNo] = new[] { pw, DateTime.Now.AddDays(30).ToString(DateFormat) };
			return Ok("message", "", "pw_limit", succeedPws[m.MemNo][1]);
		}

		object AutherSucceedPw(Request req)
		{
			string device = Str(req, "device_id"), no = Str(req, "succeed_no");
			if (device == "" || no == "") throw new Fail(400);
			Member m = null;
			foreach (Member each in members.Values) if (each.SucceedNo == no) m = each;
			string[] pw;
			if (m == null || !succeedPws.TryGetValue(m.MemNo, out pw) || pw[0] != Str(req, "succeed_pw")
				|| string.CompareOrdinal(pw[1], DateTime.Now.ToString(DateFormat)) < 0) throw new Fail(401);
			Member old;
			if (devices.TryGetValue(device, out old)) old.DeviceId = "";
			devices.Remove(m.DeviceId);
			devices[device] = m;
			m.DeviceId = device;
			string host = req.Host + "/";
			return Ok("message", "", "mem_no", m.MemNo, "player_id", m.PlayerId, "score_card_nm", m.Name, "ranking_nm", m.NickName,
				"succeed_no", m.SucceedNo, "maint_start", "", "maint_end", "",
				"url_help", "http://" + host + "help", "url_questionnaire", "http://" + host + "questionnaire",
				"regist_type", m.RegistType.ToString(), "regist_start_date", m.RegistStart, "regist_end_date", m.RegistEnd,
				"mem_kind", m.MemKind);
		}

		object ResetDevice(Request req)
		{
			Member m = Auth(req);
			devices.Remove(m.DeviceId);
			m.DeviceId = "";
			return Ok("message", "");
		}
	}
}
