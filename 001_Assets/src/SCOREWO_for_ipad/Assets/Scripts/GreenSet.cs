/*
 * Lists the greens of the current golf course as buttons and returns the chosen green name to the
 * scene the user came from, which is simulation start or course setting depending on the round
 * status.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class GreenSet : MonoBehaviour {

    public GameObject buttonPrefub;  
    private Dictionary<string, string>[] greenList;

    void Start() {
        greenList = DBUtil.GetGreenList(GolfCourseData.GolfCourseID);
        // 表示コース数から枠を設定
        RectTransform frameTrans = GameObject.Find("GreenFrameImage").GetComponent<RectTransform>();
        // Frame height is 100 per green, plus 10 between greens, plus 30; for example, 2 greens
        // give 200 + 10 + 30 = 240. The layout group gets the same height without the extra 30.
        frameTrans.sizeDelta = new Vector2(frameTrans.sizeDelta.x, (greenList.Length * 100 + (greenList.Length - 1) * 10 + 30));
        // 表示コース数からレイアウトグループの枠を設定
        RectTransform layoutGroupTrans = GameObject.Find("GreenLayout").GetComponent<RectTransform>();
        layoutGroupTrans.sizeDelta = new Vector2(layoutGroupTrans.sizeDelta.x, (greenList.Length * 100) + ((greenList.Length - 1) * 10));

        Transform listTransform = GameObject.Find("GreenLayout").transform;
        for (int i = 0; i < greenList.Length; i++) {
            GameObject objButton = Instantiate(buttonPrefub) as GameObject;
            objButton.transform.SetParent(listTransform, false);
            objButton.transform.GetComponentInChildren<Text>().text = greenList[i]["green_name"];

            // A local copy of the loop index gives each listener its own value.
            int index = i;
            objButton.transform.GetComponent<Button>().onClick.AddListener(() => { OnClick(index); });
        }
    }

    void OnClick(int index) {
        // Simulation rounds send the name to simulation start, other rounds to course setting;
        // OnClickReturn uses the same split.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
            SimulationStart.GreenName = greenList[index]["green_name"];
            Shutter.BackPrevScene("SimulationStart");
        } else {
            CourseSetting.Green = greenList[index]["green_name"];
            Shutter.BackPrevScene("CourseSetting");
        }
    }

    public void OnClickReturn() {
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
            Shutter.BackPrevScene("SimulationStart");
        } else {
            Shutter.BackPrevScene("CourseSetting");
        }
    }
}
