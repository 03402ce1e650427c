/*===============================================
 *ラウンドデータ.
 *===============================================*/
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using MonoBehaviourSupport;

/// <summary>
/// ラウンドデータ クラス.
/// </summary>
public static class RoundData
{
	/// <summary>
	/// プレイ人数.
	/// </summary>
	static private readonly int PLAYER_MAX = 4;

	/// <summary>
	/// プレイホール数.
	/// </summary>
	static private readonly int HOLE_MAX = 18;


	/* 初期化タイプ --->ここから */

	/// <summary>
	/// コンペ.
	/// </summary>
	static private string compeSeq = string.Empty;
	public static string CompeSeq { get { return compeSeq; } set { compeSeq = value; } }

	/// <summary>
	/// ラウンド.
	/// </summary>
	static private string eventSeq = string.Empty;
	/// <summary>
	/// The setter logs every assignment as a warning. ListSuccess writes the backing field
	/// directly, so that update is not logged.
	/// </summary>
	public static string EventSeq { get { return eventSeq; } 
		set 
		{ 
			eventSeq = value;
			Debug.LogWarning("EventSeq:" + eventSeq);
		} 
	}

	/// <summary>
	/// グループID.
	/// </summary>
	static private string groupID = string.Empty;
	/// <summary>
	/// Sent as group_id together with compe_seq in every score and round request of the sync chain.
	/// </summary>
	public static string GroupID { get { return groupID; } set { groupID = value; } }

	/// <summary>
	/// アウトコースID.
	/// </summary>
	static private string outCourseID = string.Empty;
	public static string OutCourseID { get { return outCourseID; } set { outCourseID = value; } }

	/// <summary>
	/// インコースID.
	/// </summary>
	static private string inCourseID = string.Empty;
	public static string InCourseID { get { return inCourseID; } set { inCourseID = value; } }

	/// <summary>
	/// 会員番号リスト.
	/// </summary>
	static private string[] memberID = new string[PLAYER_MAX];
	/// <summary>
	/// Indexed by player slot 0 to 3. The send builders treat slot 0 as the user. Their loops stop
	/// at the first null or empty entry, so filled slots must be contiguous from slot 0. The getter
	/// returns the array itself, and Init and the setter replace it with a new one.
	/// </summary>
	public static string[] MemberID { get { return memberID; } set { memberID = value; } }

	/// <summary>
	/// 非会員番号リスト.
	/// </summary>
	static private string[] notMemberID = new string[PLAYER_MAX];
	/// <summary>
	/// Parallel to MemberID by slot and sent beside it as not_mem_no.
	/// </summary>
	public static string[] NotMemberID { get { return notMemberID; } set { notMemberID = value; } }

	/// <summary>
	/// 会員名リスト.
	/// </summary>
	static private string[] memberName = new string[PLAYER_MAX];
	public static string[] MemberName { get { return memberName; } set { memberName = value; } }

	/// <summary>
	/// TeeID.
	/// </summary>
	static private string[] teeID = new string[PLAYER_MAX];
	public static string[] TeeID { get { return teeID; } set { teeID = value; } }

	/// <summary>
	/// 棄権フラグリスト.
	/// </summary>
	static private string[] cancelFlg = new string[PLAYER_MAX];
	public static string[] CancelFlg { get { return cancelFlg; } set { cancelFlg = value; } }

	/// <summary>
	/// フレンドIDリスト.
	/// </summary>
	static private string[] friendID = new string[PLAYER_MAX];
	public static string[] FriendID { get { return friendID; } set { friendID = value; } }

	/// <summary>
	/// プレイフラグ.
	/// </summary>
	static private bool[] playStartFlg = new bool[PLAYER_MAX];
	public static bool[] PlayStartFlg { get { return playStartFlg; } set { playStartFlg = value; } }

	/// <summary>
	/// スコア入力者.
	/// </summary>
	static private string[,] scoreInputFlg = new string[PLAYER_MAX, HOLE_MAX];
	/// <summary>
	/// Indexed [player, hole]. Each cell holds the id of whoever entered that score. It is compared
	/// with OwnerData.MemberID to decide whether an empty score goes out as 0 and whether a pat
	/// value is sent.
	/// </summary>
	public static string[,] ScoreInputFlg { get { return scoreInputFlg; } set { scoreInputFlg = value; } }

	/// <summary>
	/// スコアリスト.
	/// </summary>
	static private int[,] score = new int[PLAYER_MAX, HOLE_MAX];
	/// <summary>
	/// -1 marks a hole with no score. SetUpdateScore turns the server's 0 into -1, and the send
	/// builders turn the owner's own -1 back into 0.
	/// </summary>
	public static int[,] Score { get { return score; } set { score = value; } }

	/// <summary>
	/// パットリスト.
	/// </summary>
	static private int[,] putt = new int[PLAYER_MAX, HOLE_MAX];
	/// <summary>
	/// Init fills this with 2. SetUpdateScore fills empty slots with 2 when InputOtherPuttFlg is
	/// true and with -10 otherwise.
	/// </summary>
	public static int[,] Putt { get { return putt; } set { putt = value; } }

	/// <summary>
	/// ポイントリスト.
	/// </summary>
	static private int[,] point = new int[PLAYER_MAX, HOLE_MAX];
	/// <summary>
	/// -1000 is the blank value used by both Init and SetUpdateScore for empty slots.
	/// </summary>
	public static int[,] Point { get { return point; } set { point = value; } }


	/// <summary>
	/// フェアクラス リスト.
	/// </summary>
	static private string[] fairClass = new string[HOLE_MAX];
	/// <summary>
	/// This and the per-hole stat arrays below hold data for the user only. SetUpdateScore fills
	/// them only from the row whose mem_no equals OwnerData.MemberID.
	/// </summary>
	public static string[] FairClass { get { return fairClass; } set { fairClass = value; } }

	/// <summary>
	/// ティーオフ クラブ リスト.
	/// </summary>
	static private string[] teeOffClubClass = new string[HOLE_MAX];
	public static string[] TeeOffClubClass { get { return teeOffClubClass; } set { teeOffClubClass = value; } }


	/// <summary>
	/// ガードバンカーフラグ.
	/// </summary>
	static private bool[] guardBunkerFlg = new bool[HOLE_MAX];
	public static bool[] GuardBunkerFlg { get { return guardBunkerFlg; } set { guardBunkerFlg = value; } }


	/// <summary>
	/// ペナルティ打数.
	/// </summary>
	static private int[] penaltyCount = new int[HOLE_MAX];
	public static int[] PenaltyCount { get { return penaltyCount; } set { penaltyCount = value; } }

	/// <summary>
	/// OB打数.
	/// </summary>
	static private int[] obCount = new int[HOLE_MAX];
	public static int[] OBCount { get { return obCount; } set { obCount = value; } }


	/// <summary>
	/// DR YDS.
	/// </summary>
	static private int[] drYds = new int[HOLE_MAX];
	public static int[] DrYds { get { return drYds; } set { drYds = value; } }

	/// <summary>
	/// NEAR YDS.
	/// </summary>
	static private int[] nearYds = new int[HOLE_MAX];
	public static int[] NearYds { get { return nearYds; } set { nearYds = value; } }


	/// <summary>
	/// パーオンフラグ.
	/// </summary>
	static private bool[] parOnFlg = new bool[HOLE_MAX];
	/// <summary>
	/// Derived as par - (score - putt) &gt;= 2. Example: par 4, score 4, putt 2 gives 4 - 2 = 2, so
	/// true. Par 4, score 5, putt 2 gives 4 - 3 = 1, so false.
	/// </summary>
	public static bool[] ParOnFlg { get { return parOnFlg; } set { parOnFlg = value; } }

	/// <summary>
	/// サンドセーブフラグ.
	/// </summary>
	static private bool[] sandSaveFlg = new bool[HOLE_MAX];
	public static bool[] SandSaveFlg { get { return sandSaveFlg; } set { sandSaveFlg = value; } }

	/// <summary>
	/// update flg.
	/// </summary>
	static private bool[] updateFlg = new bool[HOLE_MAX];
	/// <summary>
	/// Holes with data not yet sent. When any entry is true, ListSuccess and ScoreSuccess call
	/// InputScoreJson. SetUpdateScore clears the array and then re-marks only the holes whose
	/// sand-save flag changed.
	/// </summary>
	public static bool[] UpdateFlg { get { return updateFlg; } set { updateFlg = value; } }

	/// <summary>
	/// 他人のパット入力可否
	/// </summary>
	static private bool inputOtherPuttFlg = true;
	/// <summary>
	/// Chooses both the blank putt value for empty slots and which pat value ListSuccess sends.
	/// </summary>
	public static bool InputOtherPuttFlg { get { return inputOtherPuttFlg; } set { inputOtherPuttFlg = value; } }

	/// <summary>
	/// 距離リスト.
	/// </summary>
	static private int[] yds = new int[HOLE_MAX];
	public static int[] Yds { get { return yds; } set { yds = value; } }

	/// <summary>
	/// パーリスト.
	/// </summary>
	static private int[] par = new int[HOLE_MAX];
	/// <summary>
	/// Indexed by hole 0 to 17. DrNearFixUpdate reads par[i] for the out row and par[i + 9] for the
	/// in row.
	/// </summary>
	public static int[] Par { get { return par; } set { par = value; } }

	/// <summary>
	/// HCPリスト.
	/// </summary>
	static private int[] hcp = new int[HOLE_MAX];
	public static int[] Hcp { get { return hcp; } set { hcp = value; } }

	/// <summary>
	/// ドラコンニアポイントリスト.
	/// </summary>
	static private string[] dnc = new string[HOLE_MAX];
	public static string[] Dnc { get { return dnc; } set { dnc = value; } }

	/// <summary>
	/// スタートホール.
	/// </summary>
	static private int startHole = 0;
	/// <summary>
	/// Stored zero-based. GetRoundSuccess subtracts 1 from the server value, so start_hole 10 is
	/// stored as 9. Weather and wind are shifted the same way.
	/// </summary>
	public static int StartHole { get { return startHole; } set { startHole = value; } }

	/// <summary>
	/// 天候.
	/// </summary>
	static private int weatherClass = 0;
	public static int WeatherClass { get { return weatherClass; } set { weatherClass = value; } }

	/// <summary>
	/// ラウンドステータス.
	/// </summary>
	public enum ROUND_STATUS
	{
		/// <summary>
		/// トップ.
		/// </summary>
		TOP = 0,

		/// <summary>
		/// ラウンド.
		/// </summary>
		ROUND = 1,

		/// <summary>
		/// 履歴表示.
		/// </summary>
		HISTORY	= 2,

		/// <summary>
		/// シミュレーション
		/// </summary>
		SIMULATION = 3,

		/// <summary>
		/// 履歴リスト表示.
		/// </summary>
		HISTORY_LIST = 4,

		/// <summary>
		/// ラウンドなし（TOP と同じ）.
		/// </summary>
		NONE = TOP,
	}
	/// <summary>
	/// Besides its own use, this value decides what LocateFlg and NaviFlg report.
	/// </summary>
	static private ROUND_STATUS status = ROUND_STATUS.TOP;
	public static ROUND_STATUS Status { get { return status; } set { status = value; } }

	/// <summary>
	/// 位置データ起動フラグ.
	/// </summary>
	static private int locateFlg = 0;
	/// <summary>
	/// Reads as 0 while the status is HISTORY, whatever was stored. The stored value is kept and
	/// reappears once the status changes.
	/// </summary>
	public static int LocateFlg { get { return status == ROUND_STATUS.HISTORY ? 0 : locateFlg; } set { locateFlg = value; } }

	/// <summary>
	/// ナビ表示フラグ.
	/// </summary>
	static private int naviFlg = 1;
	/// <summary>
	/// Same rule as LocateFlg: 0 while HISTORY, otherwise the stored value, which defaults to 1.
	/// </summary>
	public static int NaviFlg { get { return status == ROUND_STATUS.HISTORY ? 0 : naviFlg; } set { naviFlg = value; } }

	/// <summary>
	/// ラウンド備考.
	/// </summary>
	static private string info = string.Empty;
	public static string Info { get { return info; } set { info = value; } }

	/// <summary>
	/// ラウンド名.
	/// </summary>
	static private string roundName = string.Empty;
	public static string RoundName { get { return roundName; } set { roundName = value; } }

	/// <summary>
	/// ラウンドパスコード.
	/// </summary>
	static private string roundPass = string.Empty;
	public static string RoundPass { get { return roundPass; } set { roundPass = value; } }

	/// <summary>
	/// ラウンド日.
	/// </summary>
	static private string playDate = string.Empty;
	public static string PlayDate { get { return playDate; } set { playDate = value; } }

	/// <summary>
	/// 風.
	/// </summary>
	static private int windClass = 0;
	public static int WindClass { get { return windClass; } set { windClass = value; } }

	/// <summary>
	/// グリーンID.
	/// </summary>
	static private string greenID = string.Empty;
	public static string GreenID { get { return greenID; } set { greenID = value; } }

	/// <summary>
	/// ドラニアリスト.
	/// </summary>
	static private string[,] drNearList = null;
	/// <summary>
	/// The setter passes the incoming array through DrNearFixUpdate and stores the new array it
	/// returns. GetRoundSuccess writes cells through the getter, so those server values skip that
	/// normalisation. This starts null and Init does not reset it.
	/// </summary>
	public static string[,] DrNearList { get 
		{
			return drNearList;
		} 
		set 
		{
			drNearList = DrNearFixUpdate(value);
		} 
	}

	/// <summary>
	/// コース情報.
	/// </summary>
	static private List<object> courseDetail = null;
	/// <summary>
	/// Not reset by Init.
	/// </summary>
	public static List<object> CourseDetail { get { return courseDetail; } set { courseDetail = value; } }
	
	/// <summary>
	/// リスト種別(0:ベスト1:フレンド)
	/// </summary>
	static private int listType = 0;
	/// <summary>
	/// Sent as list_type in the ListRound request.
	/// </summary>
	public static int ListType { get { return listType; } set { listType = value; } }

	/// <summary>
	/// イベント開始時刻
	/// </summary>
	static private string eventStartTime = string.Empty;
	public static string EventStartTime { get { return eventStartTime; } set { eventStartTime = value; } }
	/// <summary>
	/// イベント終了時刻
	/// </summary>
	static private string eventEndTime = string.Empty;
	public static string EventEndTime { set { eventEndTime = value; } get { return eventEndTime; } }

	/// <summary>
	/// 入力モード。0:ストローク、1:ショートゲーム
	/// </summary>
	static private int eventMode = 0;
	public static int EventMode { get { return eventMode; } set { eventMode = value; } }

	/* 初期化処理 --->ここから */
	/// <summary>
	/// 初期化.
	/// </summary>
	public static void Init()
	{
		// Resets the round state to its defaults. friendID, playStartFlg, status, greenID,
		// drNearList and courseDetail are left untouched. Arrays are replaced rather than cleared,
		// so references taken before the call still see the old data.
		compeSeq = string.Empty;
		eventSeq = string.Empty;
		groupID = string.Empty;
		outCourseID = string.Empty;
		inCourseID = string.Empty;
		memberID = new string[PLAYER_MAX];
		notMemberID = new string[PLAYER_MAX];
		memberName = new string[PLAYER_MAX];
		teeID = new string[PLAYER_MAX];
		cancelFlg = new string[PLAYER_MAX];
		scoreInputFlg = new string[PLAYER_MAX, HOLE_MAX];
		score = new int[PLAYER_MAX, HOLE_MAX];
		putt = new int[PLAYER_MAX, HOLE_MAX];
		point = new int[PLAYER_MAX, HOLE_MAX];
		// New int arrays start at 0. This loop writes the blank markers used elsewhere: score -1,
		// putt 2, point -1000.
		for (int ix = 0; ix < PLAYER_MAX; ix++)
		{
			for (int iy = 0; iy < HOLE_MAX; iy++)
			{
				score[ix, iy] = -1;
				putt[ix, iy] = 2;
				point[ix, iy] = -1000;
			}
		}
		fairClass = new string[HOLE_MAX];
		teeOffClubClass = new string[HOLE_MAX];
		guardBunkerFlg = new bool[HOLE_MAX];
		penaltyCount = new int[HOLE_MAX];
		obCount = new int[HOLE_MAX];
		drYds = new int[HOLE_MAX];
		nearYds = new int[HOLE_MAX];
		parOnFlg = new bool[HOLE_MAX];
		sandSaveFlg = new bool[HOLE_MAX];
		updateFlg = new bool[HOLE_MAX];
		inputOtherPuttFlg = true;
		yds = new int[HOLE_MAX];
		par = new int[HOLE_MAX];
		hcp = new int[HOLE_MAX];
		dnc = new string[HOLE_MAX];
		startHole = 0;
		weatherClass = 0;
		locateFlg = 0;
		naviFlg = 1;
		info = string.Empty;
		roundName = string.Empty;
		roundPass = string.Empty;
		playDate = string.Empty;
		windClass = 0;
		listType = 0;
		eventStartTime = string.Empty;
		eventEndTime = string.Empty;
		eventMode = 0;
	}

	/// <summary>
	/// サーバーに送信するスコアデータの未送信のものをリスト化して返します。
	/// </summary>
	/// <returns>The update score member list.</returns>
	public static List<object> GetUpdateScoreMemberList()
	{
		// Builds one entry per filled slot, up to the first empty memberID. Each entry holds only
		// the holes marked in updateFlg, keyed by 1-based hole number. A player with no marked
		// holes still gets an entry with an empty score_list.
		var members = new List<object>();
		for(int i = 0; i < memberID.Length; i++)
		{
			if(string.IsNullOrEmpty(memberID[i])) break;
			var playerScoreList = new Dictionary<string, object>(); 
			for(int j = 0; j < updateFlg.Length; j++)
			{
				if(updateFlg[j])
				{
					IDictionary playerScore = new Hashtable();
					playerScore.Add("pat", putt[i, j]);
					playerScore.Add("point", point[i, j]);
					// A hole the owner entered but left blank (-1) is sent as score 0 instead of
					// -1.
					if (scoreInputFlg[i, j] == OwnerData.MemberID && score[i, j] == -1)
					{
						playerScore.Add("score", 0);
					}
					else
					{
						playerScore.Add("score", score[i, j]);
					}

					// ユーザーならデータを追加
					if(i == 0)
					{
						if(!string.IsNullOrEmpty(fairClass[j])) playerScore.Add("fair_class", fairClass[j]);
						if(!string.IsNullOrEmpty(teeOffClubClass[j])) playerScore.Add("tee_off_club_class", teeOffClubClass[j]);
						playerScore.Add("guard_bunker_flg", guardBunkerFlg[j] ? "1" : "0");
						playerScore.Add("penalty_count", penaltyCount[j].ToString());
						playerScore.Add("ob_count", obCount[j].ToString());
						playerScore.Add("dr_yds", drYds[j].ToString());
						playerScore.Add("near_yds", nearYds[j].ToString());
						// パーオンフラグを取得
						string tempFlg = "0";
						// "1" only when a score exists and par - (score - putt) >= 2, otherwise
						// "0". Example: par 3, score 3, putt 2 gives 3 - 1 = 2, so "1".
						if (score[i, j] > 0 && par[j] - (score[i, j] - putt[i, j]) >= 2)
						{
							tempFlg = "1";
						}
						playerScore.Add("par_on_flg", tempFlg);
						// サンドセーブフラグを取得
						string tempFlg2 = "0";
						// With a guard bunker and a score: "1" when putts are 1 or fewer, "2"
						// otherwise. Without a bunker or a score it stays "0".
						if (guardBunkerFlg[j] && score[i, j] > 0)
						{
							if (putt[i, j] <= 1)
							{
								tempFlg2 = "1";
							} 
							else 
							{
								tempFlg2 = "2";
							}
						}
						playerScore.Add("sand_save_flg", tempFlg2);
					}

					// Keys are 1-based hole numbers as strings, so hole index 0 becomes "1".
					playerScoreList[(j + 1).ToString()] = playerScore;
				}
			}
			IDictionary playerData = new Hashtable();
			playerData.Add("mem_no", memberID[i]);
			playerData.Add("not_mem_no", notMemberID[i]);
			playerData.Add("score_list", playerScoreList);
			members.Add(playerData);
		}
		return members;
	}

	/// <summary>
	/// Sets the update score.
	/// </summary>
	/// <param name="www">Www.</param>
	public static void SetUpdateScore(WWW www)
	{
		// アップデート系を初期化
		updateFlg = new bool[HOLE_MAX];
		// Expects a JSON object with member_list. ScoreSuccess checks both result and member_list
		// before calling this.
		var res = Json.Deserialize(www.text) as Dictionary<string, object>;
		var members = res["member_list"] as List<object>;
		for(int i = 0; i < memberID.Length; i++)
		{
			// Slots beyond the server's member count are blanked. The empty memberID then ends the
			// send loops at that slot.
			if(i >= members.Count)
			{
				memberID[i] = string.Empty;
				notMemberID[i] = string.Empty;
				memberName[i] = string.Empty;
				teeID[i] = string.Empty;
				cancelFlg[i] = string.Empty;
				friendID[i] = string.Empty;
				for(int j = 0; j < HOLE_MAX; j++)
				{
					scoreInputFlg[i, j] = string.Empty;
					score[i, j] = -1;
					if(inputOtherPuttFlg)
					{
						putt[i, j] = 2;
					}
					else
					{
						putt[i, j] = -10;
					}
					point[i, j] = -1000;
				}
			}
			else
			{
				var memberData = members[i] as Dictionary<string, object>;
				memberID[i] = memberData["mem_no"].ToString();
				notMemberID[i] = memberData["not_mem_no"].ToString();
				memberName[i] = memberData["mem_name"].ToString();
				teeID[i] = memberData["tee_id"].ToString();
				cancelFlg[i] = memberData["cancel_flg"].ToString();
				friendID[i] = memberData["friend_no"].ToString();
				var scoreList = memberData["score_list"] as Dictionary<string, object>;
				for(int j = 0; j < HOLE_MAX; j++)
				{
					var holeScoreData = scoreList[(j + 1).ToString()] as Dictionary<string, object>;
					scoreInputFlg[i, j] = holeScoreData["score_flg"].ToString();
					score[i, j] = int.Parse(holeScoreData["score"].ToString());
					// The server uses 0 for no score, so it is mapped back to the local -1 marker.
					if(score[i, j] == 0) score[i, j] = -1;
					// Goes through the Putt getter, which returns the same array as putt.
					Putt[i, j] = int.Parse(holeScoreData["pat"].ToString());
					point[i, j] = int.Parse(holeScoreData["point"].ToString());

					// Only for slot 0 and holes with a known par. parOnFlg keeps its old value
					// when the hole has no score.
					if(par[j] > 0 && i == 0)
					{
						// パーオンフラグを取得
						if(score[i, j] > 0)
						{
							if(par[j] - (score[i, j] - putt[i, j]) >= 2)
							{
								parOnFlg[j] = true;
							} 
							else 
							{
								parOnFlg[j] = false;
							}
						}
						// サンドセーブフラグを取得
						if (guardBunkerFlg[j] && score[i, j] > 0 && putt[i, j] >= 0 && sandSaveFlg[j] != (putt[i, j] <= 1))
						{
							sandSaveFlg[j] = putt[i, j] <= 1;
							updateFlg[j] = true;
						}
					}
					// ユーザーのデータのみ扱うため、他ユーザーは無視。
					if(memberData["mem_no"].ToString() != OwnerData.MemberID) continue;
					
					// fair_class gates the whole stat block. The other keys are then read without
					// a check, so each must be present.
					if(holeScoreData.ContainsKey("fair_class"))
					{
						fairClass[j] = holeScoreData["fair_class"].ToString();
						teeOffClubClass[j] = holeScoreData["tee_off_club_class"].ToString();
						// Any value other than "0" counts as true. For sandSaveFlg below only "1"
						// is true, so "2" reads as false.
						guardBunkerFlg[j] = holeScoreData["guard_bunker_flg"].ToString() != "0" ? true : false;
						penaltyCount[j] = int.Parse(holeScoreData["penalty_count"].ToString());
						obCount[j] = int.Parse(holeScoreData["ob_count"].ToString());
						drYds[j] = int.Parse(holeScoreData["dr_yds"].ToString());
						nearYds[j] = int.Parse(holeScoreData["near_yds"].ToString());
						parOnFlg[j] = holeScoreData["par_on_flg"].ToString() != "0" ? true : false;
						sandSaveFlg[j] = holeScoreData["sand_save_flg"].ToString() == "1" ? true : false;
					}
				}
			}
		}
		// The merged state is saved after every call.
		Util.SaveScoreData(true);
	}
	/* 初期化処理 <---ここまで */


	/// <summary>
	/// サーバー同期
	/// </summary>
	/// <param name="monoBehaviour">Mono behaviour.</param>
	/// <param name="endAction">End action.</param>
	static MonoBehaviour bufMono = null;
	/// <summary>
	/// Shared across the callback chain. A second ServerSync before the chain ends replaces both
	/// the MonoBehaviour and the end action.
	/// </summary>
	static Action syncEndAction = null;
	/// <summary>
	/// Starts the chain SendDrNearFailData, ListRound, then InputScoreJson or GetScoreJson, then
	/// ScoreSuccess, then GetRound, then GetRoundSuccess. Each step is started from the previous
	/// step's callback. A response check that fails shows a popup and returns, so the chain stops
	/// without calling endAction.
	/// </summary>
	public static void ServerSync(MonoBehaviour monoBehaviour, Action endAction)
	{
		bufMono = monoBehaviour;
		syncEndAction = endAction;
		// GetListRoundData is handed over as the next step of the chain.
		Util.SendDrNearFailData(monoBehaviour, GetListRoundData);
	}
	static void GetListRoundData()
	{
		IDictionary parameters = new Hashtable();
		parameters.Add("mem_no", OwnerData.MemberID);
		parameters.Add("device_id", Util.GetDeviceID());
		parameters.Add("list_type", listType);
		// Maintenance, NetworkDisable, Timeout and Fail only show a popup or stop the indicator.
		// None of them continues the chain.
		API.ListRound(bufMono, parameters, Maintenance, NetworkDisable, Timeout, ListSuccess, Fail);
	}
	static void ListSuccess(WWW www)
	{
		var res = Json.Deserialize(www.text) as Dictionary<string, object>;
		// The response must contain a result key, and ListSuccess then only requires that it parse
		// as an integer.
		if (!res.ContainsKey("result"))
		{
			Debug.LogError("ListRoundでresultが返ってないよ！");
			Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		else
		{
			int resultCode = -1;
			if (!int.TryParse(res["result"].ToString(), out resultCode))
			{
				Debug.LogError("ListRoundでresultの変換に失敗したよ！[" + res["result"] + "]");
				Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
				return;
			}
			List<object> listRounds = res["round_list"] as List<object>;
			// eventSeq takes event_seq from the entry whose compe_seq matches. If several match,
			// the last one wins; if none match, the previous value stays.
			foreach (var listRound in listRounds) 
			{
				Dictionary<string, object> roundData = listRound as Dictionary<string, object>;
				if(roundData["compe_seq"].ToString() == compeSeq)
				{
					eventSeq = roundData["event_seq"].ToString();
				}
			}
		}
		// If any hole has unsent data, it is pushed with InputScoreJson. Otherwise scores are
		// fetched with GetScoreJson. Both paths land in ScoreSuccess.
		if(Array.IndexOf(updateFlg, true) >= 0)
		{
			// 入力データの未送信分を送信
			List<object> members = new List<object>();
			for (int i = 0; i < PLAYER_MAX; i++)
			{
				// Stops at the first empty slot, as GetUpdateScoreMemberList does.
				if(string.IsNullOrEmpty(MemberID[i])) break;
				Dictionary<string, object> playerScoreList = new Dictionary<string, object>(); 
				for (int j = 0; j < UpdateFlg.Length; j++)
				{
					if (UpdateFlg[j])
					{
						IDictionary playerScore = new Hashtable();
						playerScore.Add("point", point[i, j]);
						if (ScoreInputFlg[i, j] == OwnerData.MemberID && score[i, j] == -1)
						{
							playerScore.Add("score", 0);
						}
						else
						{
							playerScore.Add("score", Score[i, j]);
						}
						// When InputOtherPuttFlg is true, pat is sent only for holes the owner
						// entered. When it is false, pat goes out as -1 if the input flag is
						// empty, the owner's id or "0". Otherwise no pat key is sent.
						if (InputOtherPuttFlg)
						{
							if (ScoreInputFlg[i, j] == OwnerData.MemberID)
							{
								playerScore.Add("pat", Putt[i, j]);
							}
						}
						else if (string.IsNullOrEmpty(ScoreInputFlg[i, j]) || ScoreInputFlg[i, j] == OwnerData.MemberID || ScoreInputFlg[i, j] == "0")
						{
							playerScore.Add("pat", -1);
						}
						// ユーザーならデータを追加
						if(i == 0)
						{
							if(!string.IsNullOrEmpty(FairClass[j])) playerScore.Add("fair_class", FairClass[j]);
							if(!string.IsNullOrEmpty(TeeOffClubClass[j])) playerScore.Add("tee_off_club_class", TeeOffClubClass[j]);
							playerScore.Add("guard_bunker_flg", GuardBunkerFlg[j] ? "1" : "0");
							playerScore.Add("penalty_count", PenaltyCount[j].ToString());
							playerScore.Add("ob_count", OBCount[j].ToString());
							playerScore.Add("dr_yds", DrYds[j].ToString());
							playerScore.Add("near_yds", NearYds[j].ToString());
							// パーオンフラグを取得
							string tempFlg = "-1";
							if (score[i, j] > 0)
							{
								if (Par[j] - (Score[i, j] - Putt[i, j]) >= 2)
								{
									tempFlg = "1";
								} 
								else 
								{
									tempFlg = "0";
								}
							}
							if(tempFlg != "-1") playerScore.Add("par_on_flg", tempFlg);
							// サンドセーブフラグを取得
							string tempFlg2 = "0";
							if (GuardBunkerFlg[j])
							{
								if (Putt[i, j] <= 1)
								{
									tempFlg2 = "1";
								} 
								else 
								{
									tempFlg2 = "2";
								}
							}
							if(tempFlg2 != "0") playerScore.Add("sand_save_flg", tempFlg2);
						}
						playerScoreList[(j + 1).ToString()] = playerScore;
					}
				}
				IDictionary playerData = new Hashtable();
				playerData.Add("mem_no", MemberID[i]);
				playerData.Add("not_mem_no", NotMemberID[i]);
				playerData.Add("score_list", playerScoreList);
				members.Add(playerData);
			}
			IDictionary parameters = new Hashtable();
			parameters.Add("mem_no", OwnerData.MemberID);
			parameters.Add("device_id", Util.GetDeviceID());
			parameters.Add("compe_seq", CompeSeq);
			parameters.Add("group_id", GroupID);
			parameters.Add("member_list", members);
			API.InputScoreJson(bufMono, parameters, Maintenance, NetworkDisable, Timeout, ScoreSuccess, Fail);
		}
		else
		{
			// 都度入力するのでスコア取得は必要ないが、念のため
			IDictionary parameters = new Hashtable();
			parameters.Add("mem_no", OwnerData.MemberID);
			parameters.Add("device_id", Util.GetDeviceID());
			parameters.Add("compe_seq", CompeSeq);
			parameters.Add("group_id", GroupID);
			parameters.Add("hole_no", 99);
			parameters.Add("ext_flg", 0);
			API.GetScoreJson(bufMono, parameters, Maintenance, NetworkDisable, Timeout, ScoreSuccess, Fail);
		}
	}
	/// <summary>
	/// Merges the response through SetUpdateScore, which may re-mark holes whose sand-save flag
	/// changed. Those holes are sent again with ScoreSuccess as the callback. The loop repeats
	/// until a merge leaves no hole marked, and then GetRound is requested.
	/// </summary>
	static void ScoreSuccess(WWW www)
	{
		var res = Json.Deserialize(www.text) as Dictionary<string, object>;
		if (!res.ContainsKey("result"))
		{
			Debug.LogError("ListRoundでresultが返ってないよ！");
			Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		else
		{
			int resultCode = -1;
			if (!int.TryParse(res["result"].ToString(), out resultCode))
			{
				Debug.LogError("ListRoundでresultの変換に失敗したよ！[" + res["result"] + "]");
				Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
				return;
			}
		}
		if (!res.ContainsKey("member_list"))
		{
			Debug.LogError("ListRoundでmember_listが返ってないよ！");
			Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		SetUpdateScore(www);
		if(Array.IndexOf(updateFlg, true) >= 0)
		{
			// 入力データの未送信分を送信
			List<object> members = new List<object>();
			for (int i = 0; i < PLAYER_MAX; i++)
			{
				// Breaks at any slot other than 0, so at most the user's entry is sent.
				if(string.IsNullOrEmpty(MemberID[i]) || i != 0) break;
				Dictionary<string, object> playerScoreList = new Dictionary<string, object>(); 
				for (int j = 0; j < UpdateFlg.Length; j++)
				{
					if (UpdateFlg[j])
					{
						IDictionary playerScore = new Hashtable();
						// サンドセーブフラグを取得
						string tempFlg = "0";
						// Only sand_save_flg is resent here. It is always included, "0" as well,
						// and it needs both a bunker and a score.
						if (GuardBunkerFlg[j] && score[i, j] > 0)
						{
							if (Putt[i, j] <= 1)
							{
								tempFlg = "1";
							} 
							else 
							{
								tempFlg = "2";
							}
						}
						playerScore.Add("sand_save_flg", tempFlg);
						playerScoreList[(j + 1).ToString()] = playerScore;
					}
				}
				IDictionary playerData = new Hashtable();
				playerData.Add("mem_no", MemberID[i]);
				playerData.Add("not_mem_no", NotMemberID[i]);
				playerData.Add("score_list", playerScoreList);
				members.Add(playerData);
			}
			IDictionary parameters = new Hashtable();
			parameters.Add("mem_no", OwnerData.MemberID);
			parameters.Add("device_id", Util.GetDeviceID());
			parameters.Add("compe_seq", CompeSeq);
			parameters.Add("group_id", GroupID);
			parameters.Add("member_list", members);
			API.InputScoreJson(bufMono, parameters, Maintenance, NetworkDisable, Timeout, ScoreSuccess, Fail);
		}
		else
		{
			IDictionary parameters = new Hashtable();
			parameters.Add("mem_no", OwnerData.MemberID);
			parameters.Add("device_id", Util.GetDeviceID());
			parameters.Add("compe_seq", CompeSeq);
			// event_seq is the value ListSuccess chose for this compe_seq.
			parameters.Add("event_seq", EventSeq);
			parameters.Add("group_id", GroupID);
			API.GetRound(bufMono, parameters, Maintenance, NetworkDisable, Timeout, GetRoundSuccess, Fail);
		}
	}
	
	static void GetRoundSuccess(WWW www)
	{
		// Only the presence of result is checked here, not whether it parses.
		var res = Json.Deserialize(www.text) as Dictionary<string, object>;
		if (!res.ContainsKey("result"))
		{
			Debug.LogError("ListRoundでresultが返ってないよ！");
			Popup.PopupMessageBox(@"サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		// ラウンドデータを初期化
		roundName = res["event_name"].ToString();
		roundPass = res["event_pass"].ToString();
		info = res["info"].ToString();
		GolfCourseData.GolfCourseID = res["golf_course_id"].ToString();
		greenID = res["green_id"].ToString();
		playDate = res["play_date"].ToString();
		// The server values are 1-based, hence the minus 1. For example weather_class 1 is stored
		// as 0.
		weatherClass = int.Parse(res["weather_class"].ToString()) - 1;
		windClass = int.Parse(res["wind_class"].ToString()) - 1;
		startHole = int.Parse(res["start_hole"].ToString()) - 1;
		outCourseID = res["out_course_id"].ToString();
		inCourseID = res["in_course_id"].ToString();
		var serverDrNearList = res["drnear_list"] as Dictionary<string, object>;
		// Uses the GolfCourseID assigned just above, so that assignment must come first.
		var courseList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
		if(serverDrNearList.ContainsKey(outCourseID))
		{
			// Row of DrNearList for the out course, taken from its position in courseList. It
			// stays 0 when no entry matches.
			int outCourseIndex = 0;
			for(int i = 0; i < courseList.Length; i++)
			{
				if(courseList[i]["course_id"].ToString() == outCourseID)
				{
					outCourseIndex = i;
					break;
				}
			}
			var serverOutList = serverDrNearList[outCourseID] as Dictionary<string, object>;
			// DrNearList must already be set. Its column count decides how many server keys, "1"
			// to "n", are read.
			for (int i = 0; i < DrNearList.GetLength(1); i++) 
			{
				DrNearList[outCourseIndex, i] = serverOutList[(i + 1).ToString()].ToString();
			}
		}
		if(serverDrNearList.ContainsKey(inCourseID))
		{
			int inCourseIndex = 0;
			for(int i = 0; i < courseList.Length; i++)
			{
				if(courseList[i]["course_id"].ToString() == inCourseID)
				{
					inCourseIndex = i;
					break;
				}
			}
			var serverInList = serverDrNearList[inCourseID] as Dictionary<string, object>; 
			for (int i = 0; i < DrNearList.GetLength(1); i++) 
			{
				DrNearList[inCourseIndex, i] = serverInList[(i + 1).ToString()].ToString();
			}
		}
		
		eventMode = int.Parse(res["event_mode"].ToString());
		eventStartTime = res["event_start"].ToString();
		eventEndTime = res["event_end"].ToString();

		// On success the stored end action runs. Without one, the indicator is stopped instead.
		if (syncEndAction != null) 
		{
			syncEndAction();
		} 
		else 
		{
			Popup.StopIndicator ();
		}
	}
	private static void Maintenance()
	{
		Popup.PopupMessageBox(@"ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}
	private static void NetworkDisable()
	{
		Popup.PopupMessageBox(@"通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	private static void Timeout()
	{
		Popup.PopupMessageBox(@"タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	private static void Fail(WWW www)
	{
		string responseCode = string.Empty;
		try
		{
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		} 
		catch (Exception)
		{
			responseCode = www.error;
		}
		Debug.Log("ResponseCode:" + responseCode);
		if (responseCode.Contains("400")) 
		{
			Popup.PopupMessageBox(@"システムエラーです。", null);
		} else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")) 
		{
			Popup.PopupMessageBox(@"データは引継がれました。", Util.GoFirstScene);
		} else if (responseCode.Contains("404")) 
		{
			Popup.PopupMessageBox(@"通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		} else if (responseCode.Contains("405")) 
		{
			Popup.PopupMessageBox(@"NGワードです。", null);
		} else if (responseCode.Contains("406")) 
		{
			Popup.PopupMessageBox(@"データがありません。", null);
		} else if (responseCode.Contains("403")) {
			// A 403 only stops the indicator and shows no message.
			Popup.StopIndicator();
		} else
		{
			Popup.PopupMessageBox(@"通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}	
	/// <summary>
	/// Builds a new array with the same size and fills only the out-course and in-course rows;
	/// every other row stays null. A cell holding "01" is kept. Any other value becomes "03" when
	/// that hole's par is 3 or less, otherwise "02". Example: par[2] = 3 and drnear[out, 2] = "02"
	/// gives "03". The in row reads par[i + 9], so the column count must not exceed 9.
	/// </summary>
	public static string[,] DrNearFixUpdate(string[,] drnear)
	{
		string[,] newDrnear = new string[drnear.GetLength(0), drnear.GetLength(1)];
		var courseList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
		int outCourseIndex = 0;
		int inCourseIndex = 0;
		// The loop has no break, so the last matching row wins. Both indexes default to 0, and
		// when they are equal the in-course pass overwrites the out-course cells.
		for(int i = 0; i < courseList.Length; i++)
		{
			if(courseList[i]["course_id"] == outCourseID){ outCourseIndex = i; }
			if(courseList[i]["course_id"] == inCourseID){ inCourseIndex = i; }
		}
		for(int i = 0; i < drnear.GetLength(1); i++)
		{
			if(drnear[outCourseIndex, i] != "01"){
				if (par[i] <= 3){
					newDrnear[outCourseIndex, i] = "03";
				} else {
					newDrnear[outCourseIndex, i] = "02";
				}
			} else {
				newDrnear[outCourseIndex, i] = "01";
			}
			if(drnear[inCourseIndex, i] != "01"){
				if (par[i+9] <= 3){
					newDrnear[inCourseIndex, i] = "03";
				} else {
					newDrnear[inCourseIndex, i] = "02";
				}
			} else {
				newDrnear[inCourseIndex, i] = "01";
			}
		}
		return newDrnear;
	}
}
