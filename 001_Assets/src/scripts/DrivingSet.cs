/*
 * Shows an 18-hole card for the chosen OUT and IN courses and lets the player mark holes as drive
 * or near-pin targets. Start finds the two course indices from an 'x'-joined course name, builds a
 * recommended-holes line from RoundData.Dnc, fills hole, yardage and par, then colors each button
 * from the static drnear grid, which must be assigned through Drnear before the scene starts.
 * OnClickDN rewrites entries in that same array, and OnClickEnter hands it back to SimulationStart
 * or CourseSetting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DrivingSet : MonoBehaviour {

	const int HOLE_MAX = 18;

	/// <summary>
	/// Slots 0–8 hold the OUT rows and slots 9–17 the IN rows.
	/// </summary>
	Transform[] holeList;
	/// <summary>
	/// Row indices into the course list, also used as the first index of drnear; if no course name
	/// matches, they keep their default of 0.
	/// </summary>
	int outIndex;
	int inIndex;

	/// <summary>
	/// Static, so it holds across scene loads; when true, every hole button is disabled and the
	/// bottom button reads 戻る.
	/// </summary>
	static bool setOpenCompe;

	/// <summary>
	/// Rows are course indices, columns are holes 0–8; "01" is unmarked (white), "02" drive
	/// (green), "03" near (yellow).
	/// </summary>
	static string[,] drnear = null;

	static public string[,] Drnear{ set{ drnear = value; } }

	static public bool SetOpenCompe{ set{ setOpenCompe = value; } }

	// Use this for initialization
	void Start () {

		//コース選択
		string[] course = null;	//コース名取得用

		//シミュレーションの場合
		if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
			// course[0] is the OUT course name and course[1] the IN course name.
			course = SimulationStart.CourseName.Split ('x');

		//ラウンドの場合
		} else {
			course = CourseSetting.Course.Split ('x');
		}

		//出力用ゴルフ場情報
		Dictionary<string, string>[] dList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);

		//出力用コース一覧
		for (int i = 0; i < dList.Length; i++) {	

			//OUTと入力した文字が合致すれば保存
			if (dList [i] ["course_name"] == course [0]) {
				// If several rows share the name, the last one wins.
				outIndex = i;
			}
			//INと入力した文字が合致すれば保存
			if (dList[i]["course_name"] == course[1]) {
				inIndex = i;
			}
		}

		//推奨ホール
		List<int> drList = new List<int> ();	//ドライブ
		List<int> knList = new List<int> ();	//ニア

		// Dnc holds one code per hole 0–17; index i is shown as hole number i+1.
		for(int i = 0; i < RoundData.Dnc.Length; i++) {
			switch (RoundData.Dnc [i]) {
			case "02":
				drList.Add (i);
				break;
			case "03":
				knList.Add (i);
				break;
			default:
				//何もしない
				break;
			}
		}

		//ソート
		drList.Sort ();
		knList.Sort ();

		//ドライブ
		string driving = "D:";
		if (drList.Count == 0) {
			driving = string.Empty;
		} else {
			for (int i = 0; i < drList.Count; i++) {
				// Example: drList {3, 10} builds "D:4,11,", and the trailing comma is trimmed
				// below.
				driving += (drList [i] + 1).ToString () + ",";
			}
		}

		//最後にあるカンマを削除
		if (driving.Length > 0) {
			driving = driving.Substring (0, driving.Length - 1);
		}

		//ニア
		string kin = "N:";
		if (knList.Count == 0) {
			kin = string.Empty;
		} else {
			for (int i = 0; i < knList.Count; i++) {
				kin += (knList [i] + 1).ToString () + ",";
			}
		}

		//最後にあるカンマを削除
		if (kin.Length > 0) {
			kin = kin.Substring (0, kin.Length - 1);
		}

		//おすすめホール表示
		string str = "推奨ホール";
		if (driving.Length > 0) {
			str += "　" + driving;
			if (kin.Length > 0) {
				str += " " + kin;
			}
		//ドライブがなくてニアだけある場合
		} else if (kin.Length > 0) {
			str += "　" + kin;
		//何もない場合
		} else {
			str = string.Empty;
		}
		GameObject.Find ("RecommendText").GetComponent<Text>().text = str;

		//一通り取得
		holeList = new Transform[HOLE_MAX];
		// Both halves use child names DrivingList0–8, so one counter fills both the OUT and IN
		// slots.
		for (int i = 0; i < 9; i++) {
			holeList [i] = GameObject.Find ("OutImage").transform.FindChild ("DrivingList" + i.ToString ());
			holeList [i + 9] = GameObject.Find ("InImage").transform.FindChild ("DrivingList" + i.ToString ());
		}

		//固定項目セット
		for (int i = 0; i < HOLE_MAX; i++) {

			//HOLE
			holeList [i].FindChild ("HoleText").GetComponent<Text>().text = (i + 1).ToString ();

			//YDS
			holeList [i].FindChild ("YdsText").GetComponent<Text>().text = RoundData.Yds [i].ToString ();

			//PAR
			holeList [i].FindChild ("ParText").GetComponent<Text>().text = RoundData.Par [i].ToString ();

			//初期ボタンの文字はパー３以内なら「N」、それ以外は「D」
			if (RoundData.Par [i] <= 3) {
				// Par 3 or less defaults to N, matching OnClickDN choosing "03" for those holes.
				holeList [i].FindChild ("Button").FindChild ("Text").GetComponent<Text>().text = "N";
			} else {
				holeList [i].FindChild ("Button").FindChild ("Text").GetComponent<Text>().text = "D";
			}
		}

		//コース名
		GameObject.Find("OutImage").transform.FindChild("CourseText").GetComponent<Text>().text = course[0];
		GameObject.Find("InImage").transform.FindChild("CourseText").GetComponent<Text>().text = course[1];

		//ボール位置反映
		for (int i = 0; i < HOLE_MAX; i++) {
			// i / 9 is 0 for holes 0–8 (OUT) and 1 for holes 9–17 (IN); i % 9 is the column in
			// drnear.
			int index = (i / 9 == 0) ? this.outIndex : this.inIndex;

			int hole = i % 9;

			//オープンコンペ
			if (setOpenCompe) {
				//押せないようにしておく
				holeList [i].FindChild ("Button").GetComponent<Button>().interactable = false;

				//右下ボタンの文字を変更
				GameObject.Find ("Button_S").transform.FindChild ("Text").GetComponent<Text>().text = "戻る";

			//それ以外の場合
			} else {
				//押せるようにしておく
				holeList [i].FindChild ("Button").GetComponent<Button>().interactable = true;

				//右下ボタンの文字を変更
				GameObject.Find ("Button_S").transform.FindChild ("Text").GetComponent<Text>().text = "決定";
			}

			// Reads drnear with no null check, so Drnear must be set before this scene loads.
			switch (drnear [index, hole]) {
			case "01":
				// オープンコンペの場合、またはチーム選択の場合
				if ( setOpenCompe || RoundData.EventMode == 2 || RoundData.EventMode == 3 ) {
					//グレー表示
					holeList [i].FindChild ("Button").GetComponent<Image> ().color = new Color32 ((byte)128, (byte)128, (byte)128, 255);
					holeList [i].FindChild ("Button").transform.FindChild ("Text").GetComponent<Text> ().color = new Color32 ((byte)128, (byte)128, (byte)128, 255);
				} else {
					//白背景
					holeList [i].FindChild ("Button").GetComponent<Image> ().color = new Color32 ((byte)255, (byte)255, (byte)255, 255);
					holeList [i].FindChild ("Button").transform.FindChild ("Text").GetComponent<Text> ().color = new Color32 ((byte)0, (byte)0, (byte)0, 255);
				}
				break;
			case "02":
				//緑背景
				holeList [i].FindChild ("Button").GetComponent<Image> ().color = new Color32 ((byte)0, (byte)176, (byte)80, 255);
				break;
			case "03":
				//黄背景
				holeList [i].FindChild ("Button").GetComponent<Image> ().color = new Color32 ((byte)255, (byte)224, (byte)0, 255);
				break;
			default:
				break;
			}

		}
	}

	//クリック処理
	public void OnClickDN (int index) {
		// index is the button's 0–17 position, mapped to course row and column the same way as in
		// Start.
		int outIn = (index / 9 == 0) ? this.outIndex : this.inIndex;
		int hole = index % 9;

		// Tapping a green or yellow hole clears it to "01"; tapping any other hole marks it "03"
		// if par is 3 or less, else "02". Example: a white par-3 hole turns yellow, then white on
		// the next tap.
		switch (drnear [outIn, hole]) {
		//黄色か、緑色だったら、白背景
		case "02":
		case "03":
			holeList [index].FindChild ("Button").GetComponent<Image>().color = new Color32 ((byte)255, (byte)255, (byte)255, 255);
			drnear [outIn, hole] = "01";
			break;
		//それ以外だったら、パー３かどうかチェック
		default:
			//パー３の場合は、黄色
			if (RoundData.Par [index] <= 3) {
				holeList [index].FindChild ("Button").GetComponent<Image>().color = new Color32 ((byte)255, (byte)224, (byte)0, 255);
				drnear [outIn, hole] = "03";
			//それ以外は、緑
			} else {
				holeList [index].FindChild ("Button").GetComponent<Image>().color = new Color32 ((byte)0, (byte)176, (byte)80, 255);
				drnear [outIn, hole] = "02";
			}
			break;
		}
	}

	//決定
	public void OnClickEnter () {
		//シミュレーションの場合
		if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
			// Passes back the array, including the changes made by OnClickDN on this screen.
			SimulationStart.Drnear = drnear;
		
			//前の画面に戻る
			Shutter.BackPrevScene ("SimulationStart");
		//ラウンドの場合
		} else {
			CourseSetting.Drnear = drnear;
		
			//前の画面に戻る
			Shutter.BackPrevScene ("CourseSetting");
		}
	}
}
