/*
 * Builds a vertical list of tee buttons from the static TeeList and passes the chosen tee back to
 * the previous scene. memberIndex and teeList are static and can only be written through their
 * properties, so a caller must set them before this scene starts. Start resizes FrameImage to fit
 * the list, then creates one button per entry. A click writes the choice to SimulationStart or
 * MemberSetting, depending on RoundData.Status.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MyTeeSet : MonoBehaviour {
	private static int memberIndex = 0;
	
	public static int MemberIndex {
		set { memberIndex = value; }
	}
	private static Dictionary<string, string>[] teeList;
	
	public static Dictionary<string, string>[] TeeList {
		set { teeList = value; }
	}
	public GameObject teeButtonPrefub;
	public Sprite[] TEE_IMAGE;
	// Use this for initialization
	void Start () {
		int space = 10;//ボタン間のスペース

		//オブジェクトのサイズを格納する
		Vector2 sizeDelta = teeButtonPrefub.GetComponent<RectTransform>().sizeDelta;
		// Frame height is n button heights plus n+1 gaps; for example 3 buttons 100 high give 300
		// + 40 = 340.
		float frameHeight = sizeDelta.y * teeList.Length+ space * (teeList.Length+1);
		
		//枠のサイズを再設定する
		GameObject.Find("FrameImage").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("FrameImage").GetComponent<RectTransform>().sizeDelta.x, frameHeight);

		
		//親transform
		Transform parentObject = GameObject.Find("FrameImage").transform;

		for (int i = 0; i < teeList.Length; i++) {

			GameObject teeButton = Instantiate (teeButtonPrefub) as GameObject;

			teeButton.transform.SetParent (parentObject, false);

			//アイコンの画像決定
			int index = int.Parse(teeList[i]["icon_class"].ToString()) / 10 - 1;
			// The sprite index is icon_class / 10 - 1 in integer division, so 10 maps to 0 and 25
			// maps to 1.
			teeButton.transform.FindChild("Image").GetComponent<Image>().sprite = TEE_IMAGE[index];

			//ティ名決定
			teeButton.transform.FindChild("Text").GetComponent<Text>().text = teeList[i]["tee_name"].ToString();
			// A fresh copy per iteration gives each listener its own index instead of the shared
			// loop variable.
			int teeListIndex = i;
			//タッチイベント
			teeButton.GetComponent<Button>().onClick.AddListener(() => { OnClickTee(teeListIndex); } );
		}
	}
	
	void OnClickTee (int index) {
		if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
		{
			SimulationStart.TeeID = teeList[index]["tee_id"].ToString();
			Shutter.BackPrevScene("SimulationStart");
		}
		else
		{
			// The tee's icon class and ID are stored in the member slot chosen by memberIndex.
			MemberSetting.MemberTee[memberIndex] = teeList[index]["icon_class"].ToString();
			MemberSetting.MemberTeeID[memberIndex] = teeList[index]["tee_id"].ToString();
			Shutter.BackPrevScene("MemberSetting");
		}


	}
	public void OnClickRetrun()
	{
		if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
		{
			Shutter.BackPrevScene("SimulationStart");
		}
		else
		{
			Shutter.BackPrevScene("MemberSetting");
		}
	}
	
	
}
