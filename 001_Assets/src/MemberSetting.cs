/*
 * Runs the round-member screen, which has up to four player slots, each holding a member id, a
 * name and a tee. The slots live in static arrays, so they survive trips to the friend-list and
 * tee-picker scenes. Start loads the course tees and draws the all-tee buttons, and SetPlayerList
 * redraws every slot from the arrays after each edit. When prevScene is not "RoundSetting",
 * GoEnter or CreateRound posts the stored setup fields to create a round. When it is
 * "RoundSetting", SendChangeAPI sends the slots' differences from RoundData, and UpdateSuccess
 * rewrites RoundData from the server reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

// *************************
// メンバー設定
// *************************
public class MemberSetting : MonoBehaviour {
	// [メンバー情報]
	//
	// TEE_IMAGE							: ティーの画像
	// teeList							: ティーのリスト
	// memberName							: ラウンドメンバーの名前
	// memberID							: ラウンドメンバーのID
	// memberTee							: ラウンドメンバーのティーのクラス
	// memberTeeID						: ラウンドメンバーのティーのID
	// deleteMemberID					: 個別で削除されたメンバーID
	//
	// [定数]
	// ALLTEESET_MAX					: 繰り返しの最大数
	// PLAYER_MAX						: プレイヤーの最大数

	// [設定項目]
	public	Sprite[]							TEE_IMAGE;
	/// <summary>
	/// Names shown in the four slots. Like the other static member arrays, it keeps its values
	/// across scene loads, so a pick made in another scene is still here when this screen opens
	/// again.
	/// </summary>
	private static string[]						memberName			= new string[PLAYER_MAX];
	private static string[]						memberID			= new string[PLAYER_MAX];
	/// <summary>
	/// Second per-slot key, compared together with memberID to match a slot to a RoundData row.
	/// SetMember and Start write "-1" into a slot they fill.
	/// </summary>
	private static string[]						notMemberID			= new string[PLAYER_MAX];
	/// <summary>
	/// Per-slot icon_class of the chosen tee, which picks the sprite through icon_class/10-1.
	/// memberTeeID holds the matching tee_id that is sent to the server.
	/// </summary>
	private static string[]						memberTee			= new string[PLAYER_MAX];
	private static string[]						memberTeeID			= new string[PLAYER_MAX];
	/// <summary>
	/// Per-slot friend number, sent as friend_no in the member lists.
	/// </summary>
	private static string[]						friendID			= new string[PLAYER_MAX];
	/// <summary>
	/// True for slots filled through SetMember. In RoundSetting mode such a slot keeps its editable
	/// look even when its member id is positive. Reset to all false after a successful create or
	/// update.
	/// </summary>
	private static bool[]						newFriend			= new bool[PLAYER_MAX];
	/// <summary>
	/// True when the server reported play_start "1" for the slot. Such a member cannot be deleted
	/// in RoundSetting mode and keeps a disabled tee button there.
	/// </summary>
	private static bool[]						startFlg			= new bool[PLAYER_MAX];
	/// <summary>
	/// Tee rows for the current course, each read by tee_id, tee_name, tee_class and icon_class.
	/// Loaded in Start, so every handler that reads it needs Start to have run first.
	/// </summary>
	private Dictionary<string,string>[]			teeList;
	/// <summary>
	/// When non-empty, GetMemberSuccess sends a one-entry delete request for the slot whose
	/// memberID equals this value.
	/// </summary>
	private string								deleteMemberID		= string.Empty;
	private const int							ALLTEESET_MAX		= 6;						// ALLTEESETの表示管理用定数
	private const int							PLAYER_MAX			= 4;						// PLAYERの表示管理用定数

	// [コンポーネント]
	public	Sprite[]							BUTTON_IMAGE;													// ボタン画像
	/// <summary>
	/// Round setup values set through the write-only properties below. GoEnter and CreateRound copy
	/// them verbatim into the create request.
	/// </summary>
	private static string						compeName			= null;
	private static string						compePass			= null;
	private static string						golfCourseID		= null;
	private static string						greenID				= null;
	private static string						playDate			= null;
	private static string						weatherClass		= null;
	private static string						windClass			= null;
	private static string						info				= null;
	private static string						startHole			= null;
	private static string						outCourseID			= null;
	private static string						inCourseID			= null;
	/// <summary>
	/// Nine per-hole values for the out course. They are sent as out_drnear behind a leading null,
	/// and Init restores them to nine "01" entries.
	/// </summary>
	private static string[]						outDrNear			= new string[]{"01","01","01","01","01","01","01","01","01"};
	private static string[]						inDrNear			= new string[]{"01","01","01","01","01","01","01","01","01"};
	/// <summary>
	/// A non-empty value means the round is tied to an event: creation then goes through LinkEvent,
	/// and OnClickReturn returns to the event flow.
	/// </summary>
	private static string						eventSeq			= null;
	/// <summary>
	/// Set from the InputRound reply and used as compe_seq in the RoundInfo and LinkEvent payloads.
	/// </summary>
	private static string						compeSeq			= null;
	private static string						groupID				= null;
	private static string						groupIndex			= null;
	/// <summary>
	/// Holds the update request built by SendChangeAPI while the invitation popup is open.
	/// UpdateMember sends it when the popup closes.
	/// </summary>
	private IDictionary							bufData				= null;
	/// <summary>
	/// The value "RoundSetting" switches the whole screen into edit-existing-round mode. Init does
	/// not reset it; it is cleared when leaving back to RoundSetting or to a stored event scene.
	/// </summary>
	private static string						prevScene			= string.Empty;

	// [プロパティ]
	public static string[] MemberID {															// メンバーID
		// Returns the live array, not a copy, so a caller writing into it changes this screen's
		// state directly.
		get { return memberID; }
	}
	public static string[] NotMemberID {														// 仮想メンバーID
		get { return notMemberID; }
	}
	public static string[] MemberTee {															// メンバーのティー
		set { memberTee = value; }
		get { return memberTee; }
	}
	public static string[] MemberTeeID {														// メンバーのティー
		set { memberTeeID = value; }
		get { return memberTeeID; }
	}
	public static string[] FriendID {															// フレンドID
		set { friendID = value; }
		get { return friendID; }
	}
	/// <summary>
	/// Fills slot index (0–3) from a friend record. It throws if mem_no, friend_name or friend_no
	/// is missing. newFriend is set to true and startFlg to false so that SetPlayerList treats the
	/// slot as a fresh, editable addition.
	/// </summary>
	public static void SetMember(Dictionary<string,object> friendData,int index) {
		memberID[index]		= friendData["mem_no"].ToString();
		memberName[index]	= friendData["friend_name"].ToString();
		notMemberID[index]	= "-1";
		friendID[index]		= friendData["friend_no"].ToString();
		newFriend[index]	= true;
		startFlg[index]		= false;
	}
	// [ロード時の設定]
	private void Start () {
		// アナリティクスデータ送信
		GoogleAnalytics.PageTracking(this,"メンバー設定");
		// 会員のティー情報を取得
		teeList		= DBUtil.GetTeeList(GolfCourseData.GolfCourseID);

		// 全ティーセットの表示設定
		for(int i=0;i<ALLTEESET_MAX;i++) {
			// Tees 0 to teeList.Length-1 get a visible button; the rest of the six are hidden.
			// With more than six tees, only the first six are offered.
			if(i<teeList.Length) {
				GameObject.Find("AllTeeSet_Button" + i.ToString()).GetComponent<Image>().enabled	= true;
				GameObject.Find("AllTeeText" + i.ToString()).GetComponent<Text>().enabled			= true;
				GameObject.Find("AllTeeImage" + i.ToString()).GetComponent<Image>().enabled			= true;

				GameObject.Find("AllTeeText" + i.ToString()).GetComponent<Text>().text					= teeList[i]["tee_name"];
				// Example: icon_class "30" gives 30/10-1 = 2, so TEE_IMAGE[2]; "10" gives index 0.
				// A value below 10 gives index -1 and throws.
				GameObject.Find("AllTeeImage" + i.ToString()).GetComponent<Image>().sprite				= TEE_IMAGE[int.Parse(teeList[i]["icon_class"])/10-1];
			} else {
				GameObject.Find("AllTeeSet_Button" + i.ToString()).GetComponent<Image>().enabled	= false;
				GameObject.Find("AllTeeText" + i.ToString()).GetComponent<Text>().enabled			= false;
				GameObject.Find("AllTeeImage" + i.ToString()).GetComponent<Image>().enabled			= false;
			}
		}
		// 変更ボタンの表示設定
		if(prevScene == "RoundSetting") {
			// In edit mode the Next button is hidden, and changes are saved through OnClickReturn
			// instead.
			GameObject.Find("Background_Panel").transform.Find("Next_Button").gameObject.SetActive(false);
		} else {
			GameObject.Find("Background_Panel").transform.Find("Next_Button").gameObject.SetActive(true);
			// Slot 0 is seeded with the owner only while it is empty, so slots filled earlier are
			// kept when returning from another scene.
			if(string.IsNullOrEmpty(memberID[0])) {
				memberID[0]		= OwnerData.MemberID;
				notMemberID[0]	= "-1";
				memberName[0]	= OwnerData.Name;
			}
		}
		// プレイヤーリストの設定
		SetPlayerList();
	}
	// プレイヤーリストの設定
	private void SetPlayerList() {
		// The default tee is the first row with tee_class "1", or failing that the first row with
		// icon_class "30".
		Dictionary<string,string> defTee = null;
		for(int i=0;i<teeList.Length;i++) {
			if(teeList[i]["tee_class"] == "1") {
				defTee	= teeList[i];
				break;
			}
		}
		if(defTee == null) {
			Debug.LogError("tee_classが1のティーが見つからない");
			for(int i=0;i<teeList.Length;i++) {
				if(teeList[i]["icon_class"] == "30") {
					defTee	= teeList[i];
					break;
				}
			}
		}
		// With no default tee, the method returns before touching any slot, so the screen keeps
		// its previous state.
		if(defTee == null) {
			Debug.LogError("icon_classが30のティーも見つからない");
			return;
		}

		// Ends as one past the last filled slot. Example: slots 0 and 1 filled and slots 2 and 3
		// empty give 2, so Player_Button2 becomes the add-member button.
		int allyMemberIndex	= 1;									// メンバー追加ボタンの位置
		for(int i=0;i<PLAYER_MAX;i++) {
			// Slot 0 is the owner: its player button is never pressable, but its tee button always
			// is.
			if(i==0) {
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable			= false;
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[1];
				// History rounds show the stored memberName[0]; every other status shows the
				// owner's current name.
				if(RoundData.Status == RoundData.ROUND_STATUS.HISTORY) {
					GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().text						= Util.FitString(memberName[0],GameObject.Find("PlayerText" + i.ToString()).transform,GameObject.Find("MemberImage" + i.ToString()).GetComponent<RectTransform>().sizeDelta.x);
				} else {
					GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().text						= Util.FitString(OwnerData.Name,GameObject.Find("PlayerText" + i.ToString()).transform,GameObject.Find("MemberImage" + i.ToString()).GetComponent<RectTransform>().sizeDelta.x);
				}
				GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color						= new Color(1f,1f,1f,1f);
				GameObject.Find("MemberImage" + i.ToString()).GetComponent<Image>().enabled					= true;

				GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Button>().interactable			= true;
				GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Image>().sprite					= BUTTON_IMAGE[0];
				// A missing icon or tee id falls back to the default tee and is written back.
				// After this method, every slot has both values, including empty slots.
				if(string.IsNullOrEmpty(memberTee[i]) || string.IsNullOrEmpty(memberTeeID[i])) {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(defTee["icon_class"])/10-1];
					memberTee[i]	= defTee["icon_class"];
					memberTeeID[i]	= defTee["tee_id"];
				} else {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(memberTee[i])/10-1];
				}
				GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().enabled					= true;
				allyMemberIndex		= 1;

			} else if(string.IsNullOrEmpty(memberID[i])) {
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable		= false;
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[1];
				GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().text						= string.Empty;
				GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color						= Color.white;
				GameObject.Find("MemberImage" + i.ToString()).GetComponent<Image>().enabled					= false;

				GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Button>().interactable			= false;
				GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Image>().sprite					= BUTTON_IMAGE[1];
				if(string.IsNullOrEmpty(memberTee[i]) || string.IsNullOrEmpty(memberTeeID[i])) {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(defTee["icon_class"])/10-1];
					memberTee[i]	= defTee["icon_class"];
					memberTeeID[i]	= defTee["tee_id"];
				} else {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(memberTee[i])/10-1];
				}
				GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().enabled					= false;
				GameObject.Find("Player_Button" + i.ToString()).transform.Find("ListDelet_Button").gameObject.SetActive(false);

			} else {
				// Edit mode: a positive id that was not added in this session is an existing round
				// member, so its player button is locked. int.Parse throws on a non-numeric id.
				if(prevScene == "RoundSetting") {
					if(int.Parse(memberID[i])>0 && !newFriend[i]) {
						GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable		= false;
						GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite			= BUTTON_IMAGE[1];
						GameObject.Find("Player_Button" + i.ToString()).transform.Find("ListDelet_Button").gameObject.SetActive(true);
						GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color					= Color.white;
						// A member who has already started cannot change tee here.
						if(startFlg[i]) {
							GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Button>().interactable	= false;
							GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Image>().sprite			= BUTTON_IMAGE[1];
						} else {
							GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Button>().interactable	= true;
							GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Image>().sprite			= BUTTON_IMAGE[0];
						}
					} else {
						// Members added in this session, and non-positive ids, stay fully
						// editable.
						GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable		= true;
						GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite			= BUTTON_IMAGE[0];
						GameObject.Find("Player_Button" + i.ToString()).transform.Find("ListDelet_Button").gameObject.SetActive(true);
						GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color					= Color.black;
						GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Button>().interactable		= true;
						GameObject.Find("Tee_Button" + i.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[0];
					}
				} else {
					GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable			= true;
					GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[0];
					GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color						= Color.black;
				}
				GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().text							= Util.FitString(memberName[i],GameObject.Find("PlayerText" + i.ToString()).transform,GameObject.Find("MemberImage" + i.ToString()).GetComponent<RectTransform>().sizeDelta.x);
				// Only positive ids get the member icon; ids of "0" or below show none.
				GameObject.Find("MemberImage" + i.ToString()).GetComponent<Image>().enabled					= (string.IsNullOrEmpty(memberID[i]) || int.Parse(memberID[i])<=0) ? false : true;

				if(string.IsNullOrEmpty(memberTee[i]) || string.IsNullOrEmpty(memberTeeID[i])) {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(defTee["icon_class"])/10-1];
					memberTee[i]	= defTee["icon_class"];
					memberTeeID[i]	= defTee["tee_id"];
				} else {
					GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().sprite							= TEE_IMAGE[int.Parse(memberTee[i])/10-1];
				}
				GameObject.Find("TeeImage" + i.ToString()).GetComponent<Image>().enabled					= true;
				// Each filled slot moves the add-member position to just after itself.
				allyMemberIndex		= i+1;
			}

			// メンバー設定はボタンを押せないようにしておく
			if(prevScene == "RoundSetting") {
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Button>().interactable		= false;
				GameObject.Find("PlayerText" + i.ToString()).GetComponent<Text>().color						= Color.white;
				GameObject.Find("Player_Button" + i.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[1];
			}
		}
		// Runs after the loop, so the add button is re-enabled even in edit mode. When all four
		// slots are filled, the index is 4 and no add button appears.
		if(allyMemberIndex < PLAYER_MAX) {
			GameObject.Find("Player_Button" + allyMemberIndex.ToString()).GetComponent<Button>().interactable		= true;
			GameObject.Find("Player_Button" + allyMemberIndex.ToString()).GetComponent<Image>().sprite				= BUTTON_IMAGE[0];
			GameObject.Find("PlayerText" + allyMemberIndex.ToString()).GetComponent<Text>().text					= "メンバー追加";
			GameObject.Find("PlayerText" + allyMemberIndex.ToString()).GetComponent<Text>().color					= Color.black;
		}
	}
	// [プレイヤー選択ボタン]
	public void OnClickPlayer(int index) {						
		// The FriendList scene gets the target slot and the scene to return to through Friend's
		// static fields.
		Friend.MemberIndex		= index;
		Friend.PrevScene		= "MemberSetting";
		Shutter.GoNextScene("FriendList");			// 次のシーンへ
	}
	// オールティーセットボタン
	public void OnClickAllTeeSet(int index) {
		// 設定ティー
		for(int i=0;i<memberTee.Length;i++) {
			// In edit mode, only filled slots that have not started change tee; slot 0 changes
			// even if it has started.
			if(prevScene == "RoundSetting") {
				if(!string.IsNullOrEmpty(memberID[i])) {
					if(!startFlg[i] || i==0) {
						memberTee[i]	= teeList[index]["icon_class"];
						memberTeeID[i]	= teeList[index]["tee_id"];
					}
				}
			} else {
				// In create mode, all four slots take the tee, including empty ones.
				memberTee[i]	= teeList[index]["icon_class"];
				memberTeeID[i]	= teeList[index]["tee_id"];
			}
		}
		// プレイヤーリストの設定
		SetPlayerList();
	}
	// ティー変更ボタン
	public void OnClickTeeSet(int index) {
		// MyTeeSet gets the slot index and a reference to this screen's tee list.
		MyTeeSet.MemberIndex			= index;
		MyTeeSet.TeeList				= teeList;
		Shutter.GoNextScene("MyTreeSet");			// 次のシーンへ
	}

	// [プロパティ]
	public static string CompeName {
		set { compeName = value; }
	}
	public static string CompePass {
		set { compePass = value; }
	}
	public static string GolfCourseID {
		set { golfCourseID = value; }
	}
	public static string GreenID {
		set { greenID = value; }
	}
	public static string PlayDate {
		set { playDate = value; }
	}
	public static string WeatherClass {
		set { weatherClass = value; }
	}
	public static string WindClass {
		set { windClass = value; }
	}
	public static string Info {
		set { info = value; }
	}
	public static string StartHole {
		set { startHole = value; }
	}
	public static string OutCourseID {
		set { outCourseID = value; }
	}
	public static string InCourseID {
		set { inCourseID = value; }
	}
	public static string[] OutDrNear {
		set { outDrNear = value; }
	}
	public static string[] InDrNear {
		set { inDrNear = value; }
	}
	/// <summary>
	/// The only setup field that can also be read back from outside.
	/// </summary>
	public static string EventSeq {
		set { eventSeq = value; }
		get { return eventSeq; }
	}
	public static string PrevScene {
		set { prevScene = value; }
	}
	// スタートボタン
	public void OnClickEnter() {
		// Choosing Yes runs GoEnter; Cancel passes null, so the popup just closes.
		Popup.PopupYesCancelBox("ラウンドを作成するとゴルフ場とコースが変更できなくなります。よろしいですか？",delegate(){GoEnter();},
																										 null);
	}
	private void GoEnter() {
		// 入力チェック
		bool createErrFlg	= false;
		// Starts at 1 to skip the owner. If any added slot holds a positive id, an invitation
		// notice is shown first and CreateRound runs when it closes. Otherwise the same request
		// flow runs at once, so the two copies must be changed together.
		for(int i=1;i<memberID.Length;i++) {
			if(!string.IsNullOrEmpty(memberID[i]) && int.Parse(memberID[i]) > 0) {
				createErrFlg	= true;
				break;
			}
		}
		if(createErrFlg) {
			Popup.PopupMessageBox("追加したメンバーの中で会員になっている人をラウンドに招待しました。" + Environment.NewLine + "招待を断られるとメンバーから消えます。",delegate(){CreateRound();});
		} else {
			Popup.StartIndicator();
			// A compe sequence already in RoundData means the round exists, so no create request
			// is sent.
			if(!string.IsNullOrEmpty(RoundData.CompeSeq)) {		// 競技から作成する場合
				if(string.IsNullOrEmpty(eventSeq)) {			// イベント参加じゃない場合
					// A non-event round opens RoundInfo with event_seq "0" and group "A".
					IDictionary barg	= new Hashtable {
						{"mem_no"			, OwnerData.MemberID},
						{"device_id"		, Util.GetDeviceID()},
						{"compe_seq"		, compeSeq},
						{"event_seq"		, "0"},
						{"group_id"			, "A"}
					};
					// No request is pending on this path, so the indicator is stopped before the
					// scene change.
					Popup.StopIndicator();
					RoundInfo.SendData	= barg;
					Shutter.GoNextScene("RoundInfo");			// 次のシーンへ
				} else {
					IDictionary barg	= new Hashtable {
						{"mem_no"			, OwnerData.MemberID},
						{"device_id"		, Util.GetDeviceID()},
						{"compe_seq"		, compeSeq},
						{"event_seq"		, eventSeq},
						{"link_mode"		, "1"}
					};
					// Joins the existing round to the event with link_mode "1"; the reply goes to
					// LinkEventSuccess or LinkEventFail.
					API.LinkEvent(this,barg,Maintenance,NetworkDisable,Timeout,LinkEventSuccess,LinkEventFail);
				}
				return;
			}
			// Index 0 is null, so with the defaults the lists become [null,"01",…,"01"], ten items
			// with the nine values at indexes 1–9. The loop uses outDrNear's length, so inDrNear
			// must be at least as long.
			List<object> outDrList	= new List<object>();
			List<object> inDrList	= new List<object>();
			outDrList.Add(null);
			inDrList.Add(null);
			for(int i=0;i<outDrNear.Length;i++) {
				outDrList.Add(outDrNear[i]);
				inDrList.Add(inDrNear[i]);
			}
			List<object> member		= new List<object>();
			// Empty slots are skipped and id "0" is sent as "-1". Example: ids ["12","0","",""]
			// produce two entries, with mem_no "12" and "-1".
			for(int i=0;i<memberID.Length;i++) {
				if(!string.IsNullOrEmpty(memberID[i])) {
					Dictionary<string,object> member1	= new Dictionary<string,object> {
						{"mem_no"		, (memberID[i] == "0") ? "-1" : memberID[i]},
						{"not_mem_no"	, notMemberID[i]},
						{"friend_no"	, friendID[i]},
						{"tee_id"		, memberTeeID[i]},
						{"mem_name"		, memberName[i]}
					};
					member.Add(member1);
				}
			}
			IDictionary inputArg	= new Hashtable {
				{"mem_no"			, OwnerData.MemberID},
				{"device_id"		, Util.GetDeviceID()},
				{"compe_name"		, compeName},
				{"compe_passwd"		, compePass},
				{"golf_course_id"	, golfCourseID},
				{"green_id"			, greenID},
				{"play_date"		, playDate},
				{"weather_class"	, weatherClass},
				{"wind_class"		, windClass},
				{"info"				, info},
				{"start_hole"		, startHole},
				{"out_course_id"	, outCourseID},
				{"in_course_id"		, inCourseID},
				{"out_drnear"		, outDrList},
				{"in_drnear"		, inDrList},
				{"member_list"		, member}
			};
			// Sends the create request; the reply goes to InputRoundSuccess or InputRoundFail.
			API.InputRoundJson(this,inputArg,Maintenance,NetworkDisable,Timeout,InputRoundSuccess,InputRoundFail);
		}
	}
	/// <summary>
	/// Same request flow as GoEnter's immediate branch, reached after the invitation notice closes.
	/// </summary>
	private void CreateRound() {
		Popup.StartIndicator();
		if(!string.IsNullOrEmpty(RoundData.CompeSeq)) {		// 競技から作成する場合
			if(string.IsNullOrEmpty(eventSeq)) {			// イベント参加じゃない場合
				IDictionary barg	= new Hashtable {
					{"mem_no"			, OwnerData.MemberID},
					{"device_id"		, Util.GetDeviceID()},
					{"compe_seq"		, compeSeq},
					{"event_seq"		, "0"},
					{"group_id"			, "A"}
				};
				Popup.StopIndicator();
				RoundInfo.SendData	= barg;
				Shutter.GoNextScene("RoundInfo");			// 次のシーンへ
			} else {
				IDictionary barg	= new Hashtable {
					{"mem_no"			, OwnerData.MemberID},
					{"device_id"		, Util.GetDeviceID()},
					{"compe_seq"		, compeSeq},
					{"event_seq"		, eventSeq},
					{"link_mode"		, "1"}
				};
				API.LinkEvent(this,barg,Maintenance,NetworkDisable,Timeout,LinkEventSuccess,LinkEventFail);
			}
			return;
		}
		List<object> outDrList	= new List<object>();
		List<object> inDrList	= new List<object>();
		outDrList.Add(null);
		inDrList.Add(null);
		for(int i=0;i<outDrNear.Length;i++) {
			outDrList.Add(outDrNear[i]);
			inDrList.Add(inDrNear[i]);
		}
		List<object> member		= new List<object>();
		for(int i=0;i<memberID.Length;i++) {
			if(!string.IsNullOrEmpty(memberID[i])) {
				Dictionary<string,object> member1	= new Dictionary<string,object> {
					{"mem_no"		, (memberID[i] == "0") ? "-1" : memberID[i]},
					{"not_mem_no"	, notMemberID[i]},
					{"friend_no"	, friendID[i]},
					{"tee_id"		, memberTeeID[i]},
					{"mem_name"		, memberName[i]}
				};
				member.Add(member1);
			}
		}
		IDictionary inputArg	= new Hashtable {
			{"mem_no"			, OwnerData.MemberID},
			{"device_id"		, Util.GetDeviceID()},
			{"compe_name"		, compeName},
			{"compe_passwd"		, compePass},
			{"golf_course_id"	, golfCourseID},
			{"green_id"			, greenID},
			{"play_date"		, playDate},
			{"weather_class"	, weatherClass},
			{"wind_class"		, windClass},
			{"info"				, info},
			{"start_hole"		, startHole},
			{"out_course_id"	, outCourseID},
			{"in_course_id"		, inCourseID},
			{"out_drnear"		, outDrList},
			{"in_drnear"		, inDrList},
			{"member_list"		, member}
		};
		API.InputRoundJson(this,inputArg,Maintenance,NetworkDisable,Timeout,InputRoundSuccess,InputRoundFail);
	}
	/// <summary>
	/// Network callbacks that only show a message. The indicator started before the request is not
	/// stopped here.
	/// </summary>
	private void Maintenance() {
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。",null);
	}
	private void NetworkDisable() {
		Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
	}
	private void Timeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
	}
	/// <summary>
	/// The reply must be a JSON object with a result that parses as an integer and equals 0;
	/// otherwise a message is shown and nothing changes. A body that is not a JSON object makes the
	/// cast yield null, and ContainsKey then throws.
	/// </summary>
	private void InputRoundSuccess(WWW www) {
		Dictionary<string,object>   retdata	= MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
		if(!retdata.ContainsKey("result")) {
			Debug.LogError("InputRoundでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		int result		= -1;
		if(!int.TryParse(retdata["result"].ToString(),out result)) {
			Debug.LogError("InputRoundでresultの変換に失敗したよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		if(result != 0) {
			Debug.LogError("InputRoundでresultが0じゃなかったよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox(retdata["message"].ToString(),null);
			return;
		}
		// compe_seq, group_id and group_id_idx must be present, or the indexer throws.
		compeSeq		= retdata["compe_seq"].ToString();
		groupID			= retdata["group_id"].ToString();
		groupIndex		= retdata["group_id_idx"].ToString();
		RoundData.CompeSeq	= compeSeq;
		// A round without an event uses its own compe sequence as its EventSeq.
		if(string.IsNullOrEmpty(eventSeq)) {
			RoundData.EventSeq	= compeSeq;
		}
		// Fresh all-false arrays, so no slot stays marked as new or started after creation.
		newFriend	= new bool[PLAYER_MAX];
		startFlg	= new bool[PLAYER_MAX];
		if(string.IsNullOrEmpty(eventSeq)) {			// イベント参加じゃない場合
			IDictionary barg	= new Hashtable {
				{"mem_no"			, OwnerData.MemberID},
				{"device_id"		, Util.GetDeviceID()},
				{"compe_seq"		, compeSeq},
				{"event_seq"		, "0"},
				{"group_id"			, "A"}
			};
			Popup.StopIndicator();
			RoundInfo.SendData	= barg;
			Shutter.GoNextScene("RoundInfo");			// 次のシーンへ
		} else {
			IDictionary barg	= new Hashtable {
				{"mem_no"			, OwnerData.MemberID},
				{"device_id"		, Util.GetDeviceID()},
				{"compe_seq"		, compeSeq},
				{"event_seq"		, eventSeq},
				{"link_mode"		, "1"}
			};
			API.LinkEvent(this,barg,Maintenance,NetworkDisable,Timeout,LinkEventSuccess,LinkEventFail);
		}
	}
	private void InputRoundFail(WWW www) {
		string statusCode		= string.Empty;
		try {
			if(www.responseHeaders.ContainsKey("STATUS")) {
				statusCode		= www.responseHeaders["STATUS"];
			} else {
				statusCode		= www.responseHeaders["NULL"];
			}
		} catch(Exception) {
			statusCode			= www.error;
		}
		Debug.Log("InputRoundResponseCode:" + statusCode);
		if(statusCode.Contains("400")) {				// パラメータ不正
			Popup.PopupMessageBox("システムエラーです。",null);
		} else if(		statusCode.Contains("401")																	// Authorization Error
					||	statusCode.Contains("No authentication challenges found")) {								// 早送りによるキャンセル対策
			// After this notice, the app returns to its first scene.
			Popup.PopupMessageBox("データは引継がれました。",delegate(){Util.GoFirstScene();});
		} else if(statusCode.Contains("404")) {			// NotFound Error
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		} else if(statusCode.Contains("405")) {			// NGワード
			Popup.PopupMessageBox("NGワードです。",null);
		} else if(statusCode.Contains("406")) {			// 招待失敗
			Popup.PopupMessageBox("データがありません。",null);
		} else {										// その他
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		}
	}
	// イベント参加処理
	private void LinkEventSuccess(WWW www) {
		Dictionary<string,object>   retdata	= MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
		foreach(string key in retdata.Keys) {
			Debug.Log("[InputRound] " + key + " -> " + retdata[key]);
		}
		if(!retdata.ContainsKey("result")) {
			Debug.LogError("InputRoundでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		int result		= -1;
		if(!int.TryParse(retdata["result"].ToString(),out result)) {
			Debug.LogError("InputRoundでresultの変換に失敗したよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		if(result != 0) {
			Debug.LogError("InputRoundでresultが0じゃなかったよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox(retdata["message"].ToString(),null);
			return;
		}
		// Stores the event in RoundData. The payload's event_seq falls back to compeSeq when
		// eventSeq is empty.
		RoundData.EventSeq		= eventSeq;
		IDictionary barg	= new Hashtable {
			{"mem_no"			, OwnerData.MemberID},
			{"device_id"		, Util.GetDeviceID()},
			{"compe_seq"		, compeSeq},
			{"event_seq"		, (string.IsNullOrEmpty(eventSeq)) ? compeSeq : eventSeq},
			{"group_id"			, "A"}
		};
		Popup.StopIndicator();
		RoundInfo.SendData	= barg;
		Shutter.GoNextScene("RoundInfo");			// 次のシーンへ
	}
	/// <summary>
	/// Same status mapping as InputRoundFail; only the log label differs.
	/// </summary>
	private void LinkEventFail(WWW www) {
		string statusCode		= string.Empty;
		try {
			if(www.responseHeaders.ContainsKey("STATUS")) {
				statusCode		= www.responseHeaders["STATUS"];
			} else {
				statusCode		= www.responseHeaders["NULL"];
			}
		} catch(Exception) {
			statusCode			= www.error;
		}
		Debug.Log("LinkEventResponseCode:" + statusCode);
		if(statusCode.Contains("400")) {				// パラメータ不正
			Popup.PopupMessageBox("システムエラーです。",null);
		} else if(		statusCode.Contains("401")																	// Authorization Error
					||	statusCode.Contains("No authentication challenges found")) {								// 早送りによるキャンセル対策
			Popup.PopupMessageBox("データは引継がれました。",delegate(){Util.GoFirstScene();});
		} else if(statusCode.Contains("404")) {			// NotFound Error
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		} else if(statusCode.Contains("405")) {			// NGワード
			Popup.PopupMessageBox("NGワードです。",null);
		} else if(statusCode.Contains("406")) {			// 招待失敗
			Popup.PopupMessageBox("データがありません。",null);
		} else {										// その他
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		}
	}

	// 戻るボタン
	public void OnClickReturn() {
		// Edit mode: Yes saves through SendChangeAPI, and Cancel discards the changes by going
		// back.
		if(prevScene == "RoundSetting") {
			Popup.PopupYesCancelBox("変更を保存しますか？",delegate(){SendChangeAPI();},
														delegate(){ReturnRoundSetting();});
		} else if(!string.IsNullOrEmpty(eventSeq)) {
			// イベントページから押された時はイベント一覧に戻す
			if(string.IsNullOrEmpty(prevScene)) {
				eventSeq	= string.Empty;
				Shutter.BackPrevScene("RoundSeach");
			} else {
				string	buf	= prevScene;
				prevScene	= string.Empty;
				Shutter.BackPrevScene(buf);						// 前のシーンへ
			}
		} else {
			// Plain create mode returns to CourseSetting.
			Shutter.BackPrevScene("CourseSetting");						// 前のシーンへ
		}
	}
	// API送信
	private void SendChangeAPI() {
		Popup.StartIndicator();
		List<Dictionary<string,object>> member		= new List<Dictionary<string,object>>();
		// 削除対象の会員にフラグを立てる
		for(int i=0;i<RoundData.MemberID.Length;i++) {
			if(string.IsNullOrEmpty(RoundData.MemberID[i])) {
				break;
			}
			Dictionary<string,object> member1		= new Dictionary<string,object>();
			member1.Add("mem_no",RoundData.MemberID[i]);
			member1.Add("not_mem_no",RoundData.NotMemberID[i]);
			member1.Add("tee_id",RoundData.TeeID[i]);
			member1.Add("del_flg","1");
			member.Add(member1);
		}
		// 変更や追加対象
		bool notMemFlg		= false;
		// Local slots are read up to the first empty id, which relies on deletions having packed
		// the slots toward slot 0.
		for(int j=0;j<memberID.Length;j++) {
			if(string.IsNullOrEmpty(memberID[j])) {
				break;
			}
			bool addFlg	= false;
			for(int k=0;k<member.Count;k++) {
				// A match needs both ids equal. The entry is kept, and edit_flg becomes "1" only
				// when the tee changed.
				if(member[k]["mem_no"].ToString() == memberID[j] && member[k]["not_mem_no"].ToString() == notMemberID[j]) {
					if(memberTeeID[j] != member[k]["tee_id"].ToString()) {
						member[k]["edit_flg"]	= "1";
					} else {
						member[k]["edit_flg"]	= "0";
					}
					member[k]["tee_id"]	= memberTeeID[j];
					member[k]["del_flg"]= "0";
					addFlg				= true;
					break;
				}
			}
			// An unmatched slot is appended as a new entry with not_mem_no "-1". Any id other than
			// "0" sets notMemFlg, which triggers the invitation notice.
			if(!addFlg) {
				Dictionary<string,object> member1	= new Dictionary<string,object>();
				member1.Add("mem_no",(memberID[j] == "0") ? "-1" : memberID[j]);
				if(memberID[j] != "0") {
					notMemFlg		= true;
				}
				member1.Add("not_mem_no","-1");
				member1.Add("mem_name",memberName[j]);
				member1.Add("friend_no",friendID[j]);
				member1.Add("tee_id",memberTeeID[j]);
				member1.Add("del_flg","0");
				member.Add(member1);
			}
		}
		IDictionary barg	= new Hashtable {
			{"mem_no"			, OwnerData.MemberID},
			{"device_id"		, Util.GetDeviceID()},
			{"compe_seq"		, RoundData.CompeSeq},
			{"group_id"			, RoundData.GroupID},
			{"member_list"		, member}
		};
		// The request is parked in bufData so the popup callback can send it after the notice
		// closes.
		if(notMemFlg) {
			bufData	= barg;
			Popup.PopupMessageBox("追加したメンバーの中で会員になっている人をラウンドに招待しました。" + Environment.NewLine + "招待を断られるとメンバーから消えます。",delegate(){UpdateMember();});
		} else {
			API.UpdateMemberJson(this,barg,Maintenance,NetworkDisable,Timeout,UpdateSuccess,Fail);
		}
	}
	/// <summary>
	/// Sends the request parked by SendChangeAPI, with the same callbacks as the direct path.
	/// </summary>
	private void UpdateMember() {
		Popup.StartIndicator();
		API.UpdateMemberJson(this,bufData,Maintenance,NetworkDisable,Timeout,UpdateSuccess,Fail);
	}
	/// <summary>
	/// Leaves edit mode without sending anything.
	/// </summary>
	private void ReturnRoundSetting() {
		prevScene			= string.Empty;
		Shutter.BackPrevScene("RoundSetting");
	}
	// APIの処理
	private void UpdateSuccess(WWW www) {
		Dictionary<string,object>   retdata	= MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
		foreach(string key in retdata.Keys) {
			Debug.Log("[UpdateMember] " + key + " -> " + retdata[key]);
			// A List<object>'s ToString is its type name, which contains "List", so nested lists
			// are logged item by item, assuming each item is a dictionary.
			if(retdata[key].ToString().Contains("List")) {
				List<object> array				= retdata[key] as List<object>;
				foreach(object item in array) {
					Dictionary<string,object> data	= item as Dictionary<string,object>;
					foreach(string key2 in data.Keys) {
						Debug.Log("[UpdateMember][" + key + "]" + key2 + " -> " + data[key2]);
					}
				}
			}
		}
		if(!retdata.ContainsKey("result")) {
			Debug.LogError("UpdateMemberでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		int result		= -1;
		if(!int.TryParse(retdata["result"].ToString(),out result)) {
			Debug.LogError("UpdateMemberでresultの変換に失敗したよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		// Snapshot of the old rows. RoundData rows are rewritten in place below, and row i may
		// need to read an old row j that has already been overwritten.
		int[,] bufScore			= new int[RoundData.Score.GetLength(0),RoundData.Score.GetLength(1)];
		int[,] bufPutt			= new int[RoundData.Putt.GetLength(0),RoundData.Putt.GetLength(1)];
		int[,] bufPoint			= new int[RoundData.Point.GetLength(0),RoundData.Point.GetLength(1)];
		for(int i=0;i<RoundData.Score.GetLength(0);i++) {
			for(int j=0;j<RoundData.Score.GetLength(1);j++) {
				bufScore[i,j]	= RoundData.Score[i,j];
				bufPutt[i,j]	= RoundData.Putt[i,j];
				bufPoint[i,j]	= RoundData.Point[i,j];
			}
		}

		// 自分を最初に並び替える
		List<object> member		= retdata["member_list"] as List<object>;
		List<object> member1	= new List<object>();
		for(int i=0;i<member.Count;i++) {
			Dictionary<string,object> result1	= member[i] as Dictionary<string,object>;
			if(result1["mem_no"].ToString() == OwnerData.MemberID) {
				member1.Add(result1);
				member.RemoveAt(i);
				break;
			}
		}
		// Repeatedly takes the smallest sort_seq among the remaining entries; ties go to the
		// earlier one. Example: sort_seq 3, 1, 2 become order 1, 2, 3.
		while(member.Count != 0) {
			int num			= 999;
			for(int i=0;i<member.Count;i++) {
				Dictionary<string,object> result1		= member[i]					as Dictionary<string,object>;
				if(result1["mem_no"].ToString() != OwnerData.MemberID) {
					num			= Mathf.Min(num,int.Parse(result1["sort_seq"].ToString()));
				}
			}
			for(int j=0;j<member.Count;j++) {
				Dictionary<string,object> result1	= member[j]					as Dictionary<string,object>;
				if(result1["mem_no"].ToString() != OwnerData.MemberID && int.Parse(result1["sort_seq"].ToString()) == num) {
					member1.Add(result1);
					member.RemoveAt(j);
					break;
				}
			}
		}
		member			= member1;
		for(int i=0;i<RoundData.MemberID.Length;i++) {
			// Surplus slots are cleared. Putt defaults to 2 when OwnerData.InputOtherPuttFlg is
			// set and to -10 otherwise; Point becomes -1000.
			if(i>=member.Count) {					// メンバーが数が不足していたら消しておく
				RoundData.MemberID[i]		= string.Empty;
				RoundData.NotMemberID[i]	= string.Empty;
				RoundData.TeeID[i]			= string.Empty;
				RoundData.MemberName[i]		= string.Empty;
				RoundData.FriendID[i]		= string.Empty;
				for(int j=0;j<18;j++) {
					RoundData.Score[i,j]		= 0;
					if(OwnerData.InputOtherPuttFlg) {
						RoundData.Putt[i,j]		= 2;
					} else {
						RoundData.Putt[i,j]		= -10;
					}
					RoundData.Point[i,j]		= -1000;
				}
			} else {
                Dictionary<string,object> member2	= member[i]					as Dictionary<string,object>;
                // 以前と相違がないかチェック
                bool dataExsistFlg  = false;
                // Old rows are matched by both ids, so scores follow a member who changes slot.
                // Example: a member moving from old slot 2 to slot 1 gets old row 2 copied into
                // row 1.
                for(int j=0;j<RoundData.MemberID.Length;j++) {
                    if(RoundData.MemberID[j] == member2["mem_no"].ToString() && RoundData.NotMemberID[j] == member2["not_mem_no"].ToString()) {
                        for(int k=0;k<18;k++) {
                            RoundData.Score[i,k]		= bufScore[j,k];
                            RoundData.Putt[i,k]			= bufPutt[j,k];
                            RoundData.Point[i,k]		= bufPoint[j,k];
                        }
                        dataExsistFlg   = true;
                        break;
                    }
                }
                // A new member starts with score 0, putt 2 and point -1000.
                if(!dataExsistFlg) {
                    for(int k=0;k<18;k++) {
                        RoundData.Score[i,k]		= 0;
                        RoundData.Putt[i,k]			= 2;
                        RoundData.Point[i,k]		= -1000;
                    }
                }

				RoundData.MemberID[i]		= member2["mem_no"].ToString();
				RoundData.NotMemberID[i]	= member2["not_mem_no"].ToString();
				RoundData.TeeID[i]			= member2["tee_id"].ToString();
				RoundData.MemberName[i]		= member2["mem_name"].ToString();
				RoundData.FriendID[i]		= member2["friend_no"].ToString();
			}
		}
		newFriend	= new bool[PLAYER_MAX];
		startFlg	= new bool[PLAYER_MAX];
		// Yardages come from the course rows that match the out or in course, the owner's tee in
		// slot 0 and the current green. yds[0–8] hold the out course and yds[9–17] the in course,
		// and holes with no matching row stay 0.
		int[] outYds			= new int[9];
		int[] inYds				= new int[9];
		List<object>	course		= RoundData.CourseDetail;
		foreach(object buf1 in course) {
			Dictionary<string,object>	dic1		= buf1	as Dictionary<string,object>;
			// yds更新
			if(dic1["course_id"].ToString() == RoundData.OutCourseID && dic1["tee_id"].ToString() == RoundData.TeeID[0] && dic1["green_id"].ToString() == RoundData.GreenID) {
				for(int j=0;j<9;j++) {
					outYds[j]			= int.Parse(dic1["yds" + (j+1)].ToString());
				}
			}
			if(dic1["course_id"].ToString() == RoundData.InCourseID && dic1["tee_id"].ToString() == RoundData.TeeID[0] && dic1["green_id"].ToString() == RoundData.GreenID) {
				for(int j=0;j<9;j++) {
					inYds[j]			= int.Parse(dic1["yds" + (j+1)].ToString());
				}
			}
			foreach(string key1 in dic1.Keys) {
				try {
					Debug.Log("[GetGolfData][course]" + key1 + " -> " + dic1[key1].ToString());
				} catch(Exception) {
					Debug.Log("[GetGolfData][course]" + key1 + " -> null");
				}
			}
		}
		int[] yds						= new int[outYds.Length + inYds.Length];
		Array.Copy(outYds,yds,outYds.Length);
		Array.Copy(inYds,0,yds,outYds.Length,inYds.Length);
		RoundData.Yds	= yds;
		Util.SaveScoreData(true);
		// Result 1 copies the server's member list back into the slots and redraws, and the screen
		// stays open.
		if(result == 1) {
			for(int i=0;i<RoundData.MemberID.Length;i++) {
				memberID[i]		= RoundData.MemberID[i];
				notMemberID[i]	= RoundData.NotMemberID[i];
				memberTeeID[i]	= RoundData.TeeID[i];
				// The tee icon is looked up by tee id. When no tee matches, the slot keeps its
				// previous memberTee.
				for(int j=0;j<teeList.Length;j++) {
					if(teeList[j]["tee_id"] == memberTeeID[i]) {
						memberTee[i]	= teeList[j]["icon_class"];
						break;
					}
				}
				friendID[i]		= RoundData.FriendID[i];
				memberName[i]	= RoundData.MemberName[i];
			}
			// プレイヤーリストの設定
			SetPlayerList();
			Popup.PopupMessageBox("メンバー数が多すぎます。" + Environment.NewLine + "現在のメンバー一覧に更新します。",null);
		} else if(result == 2 || result == 3) {
			for(int i=0;i<RoundData.MemberID.Length;i++) {
				memberID[i]		= RoundData.MemberID[i];
				notMemberID[i]	= RoundData.NotMemberID[i];
				memberTeeID[i]	= RoundData.TeeID[i];
				for(int j=0;j<teeList.Length;j++) {
					if(teeList[j]["tee_id"] == memberTeeID[i]) {
						memberTee[i]	= teeList[j]["icon_class"];
						break;
					}
				}
				friendID[i]		= RoundData.FriendID[i];
				memberName[i]	= RoundData.MemberName[i];
			}
			// プレイヤーリストの設定
			SetPlayerList();
			if(result == 2) {
				Popup.PopupMessageBox("削除したメンバーの中に、既にラウンドを開始しているメンバーが居るため、設定を変更できませんでした。" + Environment.NewLine + "現在のメンバー一覧に更新します。",delegate(){BackRoundSetting();});
			} else {
				Popup.PopupMessageBox("既にラウンドを開始している会員メンバーは設定を変更できませんでした。" + Environment.NewLine + "現在のメンバー一覧に更新します。",delegate(){BackRoundSetting();});
			}
		} else {
			// Any other result counts as saved and returns to RoundSetting.
			Popup.PopupMessageBox("設定を変更しました。",delegate(){BackRoundSetting();});
		}
	}
	/// <summary>
	/// Clearing prevScene makes the next visit start in create mode unless a caller sets it again.
	/// </summary>
	private void BackRoundSetting() {
		prevScene			= string.Empty;
		Shutter.BackPrevScene("RoundSetting");
	}
	// NGの処理
	private void Fail(WWW www) {
		string statusCode		= string.Empty;
		try {
			if(www.responseHeaders.ContainsKey("STATUS")) {
				statusCode		= www.responseHeaders["STATUS"];
			} else {
				statusCode		= www.responseHeaders["NULL"];
			}
		} catch(Exception) {
			statusCode			= www.error;
		}
		Debug.Log("InputRoundResponseCode:" + statusCode);
		if(statusCode.Contains("400")) {				// パラメータ不正
			Popup.PopupMessageBox("システムエラーです。",null);
		} else if(		statusCode.Contains("401")																	// Authorization Error
					||	statusCode.Contains("No authentication challenges found")) {								// 早送りによるキャンセル対策
			Popup.PopupMessageBox("データは引継がれました。",delegate(){Util.GoFirstScene();});
		} else if(statusCode.Contains("404")) {			// NotFound Error
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		} else if(statusCode.Contains("405")) {			// NGワード
			Popup.PopupMessageBox("NGワードです。",null);
		} else if(statusCode.Contains("406")) {			// 招待失敗
			Popup.PopupMessageBox("データがありません。",null);
		} else {										// その他
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。",null);
		}
	}
	// メンバー削除ボタン
	public void OnClickMemberDelete(int i) {
		// ラウンド設定時は仮メンバー以外のメンバーの削除はできなくしておく
		if(prevScene == "RoundSetting" && int.Parse(memberID[i])>0) {
			if(startFlg[i]) {
				Popup.PopupMessageBox("このメンバーは既にラウンドを開始しているため変更できません。",null);
			} else {
				// Later slots shift down by one. Example: deleting slot 1 from [A,B,C,D] gives
				// [A,C,D,empty]. Slot 3 gets the course default tee id, but its memberTee is
				// empty, so SetPlayerList then resets both values to its own default tee.
				for(int i1=i;i1<3;i1++) {
					memberID[i1]		= memberID[i1+1];
					notMemberID[i1]		= notMemberID[i1+1];
					memberName[i1]		= memberName[i1+1];
					memberTeeID[i1]		= memberTeeID[i1+1];
					friendID[i1]		= friendID[i1+1];
					newFriend[i1]		= newFriend[i1+1];
					memberTee[i1]		= memberTee[i1+1];
					startFlg[i1]		= startFlg[i1+1];
				}
				memberID[3]			= string.Empty;
				notMemberID[3]		= string.Empty;
				memberName[3]		= string.Empty;
				memberTeeID[3]		= DBUtil.GetTeeDefault(GolfCourseData.GolfCourseID)["tee_id"];
				friendID[3]			= string.Empty;
				newFriend[3]		= false;
				memberTee[3]		= string.Empty;
				startFlg[3]			= false;

				// プレイヤーリストの設定
				SetPlayerList();
			}
		} else {
			for(int i1=i;i1<3;i1++) {
				memberID[i1]		= memberID[i1+1];
				notMemberID[i1]		= notMemberID[i1+1];
				memberName[i1]		= memberName[i1+1];
				memberTeeID[i1]		= memberTeeID[i1+1];
				friendID[i1]		= friendID[i1+1];
				newFriend[i1]		= newFriend[i1+1];
				memberTee[i1]		= memberTee[i1+1];
				startFlg[i1]		= startFlg[i1+1];
			}
			memberID[3]			= string.Empty;
			notMemberID[3]		= string.Empty;
			memberName[3]		= string.Empty;
			memberTeeID[3]		= DBUtil.GetTeeDefault(GolfCourseData.GolfCourseID)["tee_id"];
			friendID[3]			= string.Empty;
			newFriend[3]		= false;
			memberTee[3]		= string.Empty;
			startFlg[3]			= false;

			// プレイヤーリストの設定
			SetPlayerList();
		}
	}
	// メンバー情報の取得
	public static void Init() {
		// Resets all setup and member state for a new round. prevScene and the instance fields
		// keep their values.
		memberName			= new string[PLAYER_MAX];
		memberID			= new string[PLAYER_MAX];
		notMemberID			= new string[PLAYER_MAX];
		memberTee			= new string[PLAYER_MAX];
		memberTeeID			= new string[PLAYER_MAX];
		friendID			= new string[PLAYER_MAX];
		newFriend			= new bool[PLAYER_MAX];
		startFlg			= new bool[PLAYER_MAX];
		compeName			= string.Empty;
		compePass			= string.Empty;
		golfCourseID		= string.Empty;
		greenID				= string.Empty;
		playDate			= string.Empty;
		weatherClass		= string.Empty;
		windClass			= string.Empty;
		info				= string.Empty;
		startHole			= string.Empty;
		outCourseID			= string.Empty;
		inCourseID			= string.Empty;
		outDrNear			= new string[]{"01","01","01","01","01","01","01","01","01"};
		inDrNear			= new string[]{"01","01","01","01","01","01","01","01","01"};
		eventSeq			= string.Empty;
		compeSeq			= string.Empty;
		groupID				= string.Empty;
		groupIndex			= string.Empty;
	}
	/// <summary>
	/// Rebuilds the slots from a member_list reply, checking result in the same way as
	/// UpdateSuccess but not that it is 0.
	/// </summary>
	private void GetMemberSuccess(WWW www) {
		Dictionary<string,object>   retdata	= MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
		if(!retdata.ContainsKey("result")) {
			Debug.LogError("UpdateMemberでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		int result		= -1;
		if(!int.TryParse(retdata["result"].ToString(),out result)) {
			Debug.LogError("UpdateMemberでresultの変換に失敗したよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}

		// ティー情報取得
		Dictionary<string,string>[] teeList		= DBUtil.GetTeeList(GolfCourseData.GolfCourseID);

		List<object> member		= retdata["member_list"]	as List<object>;
		// 削除対象を削除していく
		for(int i=member.Count-1;i>=0;i--) {
			Dictionary<string,object> result1	= member[i]					as Dictionary<string,object>;
			if(result1["del_flg"].ToString() == "1") {
				member.RemoveAt(i);
			}
		}
		// The owner sorts first, and the others sort by sort_seq difference. Example: sort_seq 5
		// against 2 returns 3, so the entry with 2 comes first.
		member.Sort(			delegate(object x,object y) {
									Dictionary<string,object> xa		= x as Dictionary<string,object>;
									Dictionary<string,object> ya		= y as Dictionary<string,object>;
									if(xa["mem_no"].ToString() == OwnerData.MemberID) {			// 自分ならもう無条件で前
										return -1;
									}
									if(ya["mem_no"].ToString() == OwnerData.MemberID) {			// 自分ならもう無条件で後ろ
										return 1;
									}
									int xValue	= int.Parse(xa["sort_seq"].ToString());
									int yValue	= int.Parse(ya["sort_seq"].ToString());
									return xValue - yValue;
								});
		// The slot count comes from RoundData.MemberID.Length, and every slot past the reply's
		// count is cleared.
		for(int i=0;i<RoundData.MemberID.Length;i++) {
			if(i>=member.Count) {
				memberID[i]			= string.Empty;
				notMemberID[i]		= string.Empty;
				memberName[i]		= string.Empty;
				memberTee[i]		= string.Empty;
				memberTeeID[i]		= string.Empty;
				friendID[i]			= string.Empty;
				newFriend[i]		= false;
				startFlg[i]			= false;
			} else {
				Dictionary<string,object> result1	= member[i]					as Dictionary<string,object>;
				memberID[i]			= result1["mem_no"].ToString();
				notMemberID[i]		= result1["not_mem_no"].ToString();
				memberTeeID[i]		= result1["tee_id"].ToString();
				// For each filled slot, the icons of all four slots are recomputed from their
				// current tee ids, and the last matching tee row wins.
				for(int j=0;j<memberTeeID.Length;j++) {
					if(string.IsNullOrEmpty(memberTeeID[j])) {
						memberTee[j]	= string.Empty;
					} else {
						for(int k=0;k<teeList.Length;k++) {
							if(memberTeeID[j] == teeList[k]["tee_id"]) {
								memberTee[j]	= teeList[k]["icon_class"];
							}
						}
					}
				}
				friendID[i]			= result1["friend_no"].ToString();
				memberName[i]		= result1["mem_name"].ToString();
				// startFlg is true only when play_start is exactly "1".
				startFlg[i]			= result1["play_start"].ToString() == "1";
			}
		}
		// Score rows are realigned to the new slot order before the redraw.
		SetRoundData();

		// プレイヤーリストの設定
		SetPlayerList();

		// 削除対象を削除していく
		if(!string.IsNullOrEmpty(deleteMemberID)) {
			for(int i=0;i<memberID.Length;i++) {
				if(deleteMemberID == memberID[i]) {
					if(startFlg[i]) {
						Util.SaveScoreData(true);
						Popup.PopupMessageBox("このメンバーは既にラウンドを開始しているため変更できません。",null);
					} else {
						List<object> member1			= new List<object>();
						Dictionary<string,object> member11	= new Dictionary<string,object>();
						member11["mem_no"]			= memberID[i];
						member11["not_mem_no"]		= notMemberID[i];
						member11["tee_id"]			= memberTeeID[i];
						member11["del_flg"]			= 1;
						member11["friend_no"]		= friendID[i];
						member1.Add(member11);
						IDictionary barg			= new Hashtable {
							{"mem_no"		, OwnerData.MemberID},
							{"device_id"	, Util.GetDeviceID()},
							{"compe_seq"	, RoundData.CompeSeq},
							{"group_id"		, RoundData.GroupID},
							{"member_list"	, member1}
						};
						API.UpdateMemberJson(this,barg,Maintenance,NetworkDisable,Timeout,DeleteSuccess,Fail);
					}
				}
			}
		}
	}
	/// <summary>
	/// Same rebuild as GetMemberSuccess, except that startFlg is only cleared for emptied slots. It
	/// then realigns the scores, redraws, saves and stops the indicator.
	/// </summary>
	private void DeleteSuccess(WWW www) {
		Dictionary<string,object>   retdata	= MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;
		if(!retdata.ContainsKey("result")) {
			Debug.LogError("UpdateMemberでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		int result		= -1;
		if(!int.TryParse(retdata["result"].ToString(),out result)) {
			Debug.LogError("UpdateMemberでresultの変換に失敗したよ！[" + retdata["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}

		// ティー情報取得
		Dictionary<string,string>[] teeList		= DBUtil.GetTeeList(GolfCourseData.GolfCourseID);

		List<object> member		= retdata["member_list"]	as List<object>;
		// 削除対象を削除していく
		for(int i=member.Count-1;i>=0;i--) {
			Dictionary<string,object> result1	= member[i]					as Dictionary<string,object>;
			if(result1["del_flg"].ToString() == "1") {
				member.RemoveAt(i);
			}
		}
		member.Sort(			delegate(object x,object y) {
								Dictionary<string,object> xa		= x as Dictionary<string,object>;
								Dictionary<string,object> ya		= y as Dictionary<string,object>;
									if(xa["mem_no"].ToString() == OwnerData.MemberID) {			// 自分ならもう無条件で前
										return -1;
									}
									if(ya["mem_no"].ToString() == OwnerData.MemberID) {			// 自分ならもう無条件で後ろ
										return 1;
									}
									int xValue	= int.Parse(xa["sort_seq"].ToString());
									int yValue	= int.Parse(ya["sort_seq"].ToString());
									return xValue - yValue;
								});
		for(int i=0;i<RoundData.MemberID.Length;i++) {
			if(i>=member.Count) {
				memberID[i]			= string.Empty;
				notMemberID[i]		= string.Empty;
				memberName[i]		= string.Empty;
				memberTee[i]		= string.Empty;
				memberTeeID[i]		= string.Empty;
				friendID[i]			= string.Empty;
				newFriend[i]		= false;
				startFlg[i]			= false;
			} else {
				Dictionary<string,object> result1	= member[i]					as Dictionary<string,object>;
				memberID[i]			= result1["mem_no"].ToString();
				notMemberID[i]		= result1["not_mem_no"].ToString();
				memberTeeID[i]		= result1["tee_id"].ToString();
				for(int j=0;j<memberTeeID.Length;j++) {
					if(string.IsNullOrEmpty(memberTeeID[j])) {
						memberTee[j]	= string.Empty;
					} else {
						for(int k=0;k<teeList.Length;k++) {
							if(memberTeeID[j] == teeList[k]["tee_id"]) {
								memberTee[j]	= teeList[k]["icon_class"];
							}
						}
					}
				}
				friendID[i]			= result1["friend_no"].ToString();
				memberName[i]		= result1["mem_name"].ToString();
			}
		}
		SetRoundData();

		// プレイヤーリストの設定
		SetPlayerList();
		Util.SaveScoreData(true);
		Popup.StopIndicator();
	}
	private void SetRoundData() {
		// Rebuilds Score, Putt, Point and ScoreInputFlg as 4×18 arrays in the current slot order.
		// Slot i takes the row of any RoundData slot with the same memberID where notMemberID also
		// matches or the id is positive. The inner loop does not break, so the last match wins.
		int[,] bufScore			= new int[4,18];
		int[,] bufPutt			= new int[4,18];
		int[,] bufPoint			= new int[4,18];
		string[,] bufFlg		= new string[4,18];
		for(int i=0;i<PLAYER_MAX;i++) {
			bool dataExsistFlg	= false;
			for(int j=0;j<PLAYER_MAX;j++) {
				if(memberID[i] == RoundData.MemberID[j]) {
					if(notMemberID[i] == RoundData.NotMemberID[j] || int.Parse(memberID[i])>0) {
						for(int k=0;k<18;k++) {
							bufScore[i,k]	= RoundData.Score[j,k];
							bufPutt[i,k]	= RoundData.Putt[j,k];
							bufPoint[i,k]	= RoundData.Point[j,k];
							bufFlg[i,k]		= RoundData.ScoreInputFlg[j,k];
						}
						dataExsistFlg		= true;
					}
				}
			}
			// An unmatched slot gets score -1, putt 2, point -1000 and an empty input flag for all
			// 18 holes.
			if(!dataExsistFlg) {
				for(int k=0;k<18;k++) {
					bufScore[i,k]	= -1;
					bufPutt[i,k]	= 2;
					bufPoint[i,k]	= -1000;
					bufFlg[i,k]		= string.Empty;
				}
			}
		}
		RoundData.Score			= bufScore;
		RoundData.Putt			= bufPutt;
		RoundData.Point			= bufPoint;
		RoundData.ScoreInputFlg	= bufFlg;
	}

	// 入れ替え時のメンバー情報変更
	public static void ChangeMemberSet(bool[] start) {
		Array.Copy(RoundData.MemberID,memberID,memberID.Length);
		Array.Copy(RoundData.NotMemberID,notMemberID,notMemberID.Length);
		Array.Copy(RoundData.MemberName,memberName,memberName.Length);
		Array.Copy(RoundData.TeeID,memberTeeID,memberTeeID.Length);
		Array.Copy(RoundData.FriendID,friendID,friendID.Length);
		newFriend	= new bool[PLAYER_MAX];
		startFlg	= start;
		Dictionary<string,string>[] teeList		= DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
		for(int i=0;i<memberTeeID.Length;i++) {
			if(string.IsNullOrEmpty(memberTeeID[i])) {
				memberTee[i]	= string.Empty;
			} else {
				for(int j=0;j<teeList.Length;j++) {
					if(memberTeeID[i] == teeList[j]["tee_id"]) {
						memberTee[i]	= teeList[j]["icon_class"];
					}
				}
			}
		}
	}
}
