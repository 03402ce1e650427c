/*
 * Shows the golf course picked in the selection scene and lets the user confirm it, open its
 * address in a map or call it. The selection scene fills the static fields through write-only
 * properties before this scene loads. Start reads them to enable buttons and to build a text
 * listing each course from the database with its total yards. Confirming saves the whole selected
 * row, stores the course id, and returns to simulation start or round creation depending on the
 * round status.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// [ゴルフ場設定]
/// </summary>
public class GolfCourseSet : MonoBehaviour {
    /** ゴルフ場ID */
    private static string golfCourseID;
    /** 住所文字列.*/
    private static string mapAddress = string.Empty;
    /** ゴルフ場電話番号.*/
    private static string telNumber = string.Empty;
    /** ゴルフ場名.*/
    private static string golfCourseName = string.Empty;
    /** 選択した全てのデータ.*/
    private static object selectGolfCourseData;

    /// <summary>
    /// The golf course I.
    /// </summary>
    public static string GolfCourseID {
        set {
            golfCourseID = value;
        }
    }

    /// <summary>
    /// 住所のプロパティ
    /// </summary>
    public static string MapAddress {
        set {
            mapAddress = value;
        }
    }

    /// <summary>
    /// 番号のプロパティ
    /// </summary>
    public static string TelNumber {
        set {
            telNumber = value;
        }
    }

    /// <summary>
    /// ゴルフ場名のプロパティ
    /// </summary>
    public static string GolfCourseName {
        set {
            golfCourseName = value;
        }
    }

    /// <summary>
    /// 検索と履歴の選択した全データ
    /// </summary>
    public static object SelectGolfCourseData {
        // Kept as object and passed unchanged to Util.SaveGolfCourseSelectData on confirm.
        set {
            selectGolfCourseData = value;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        // 電話ボタンは空なら無効に
        if (string.IsNullOrEmpty(telNumber)) {
            // A missing number disables the call button; otherwise the number becomes the button
            // label.
            GameObject.Find("Button_Tel").GetComponent<Button>().interactable = false;
        } else {
            // 表示を書き換え
            GameObject.Find("Button_Tel").transform.FindChild("Text").GetComponent<Text>().text = telNumber;

            // iPad・iPodの場合は電話ボタンは不要
            if (SystemInfo.deviceModel.Contains("iPad") || SystemInfo.deviceModel.Contains("iPod")) {
                // On device models whose names contain iPad or iPod, calling is disabled, but the
                // number stays visible as the label.
                GameObject.Find("Button_Tel").GetComponent<Button>().interactable = false;
            }
        }

        // 地図表示
        if (string.IsNullOrEmpty(mapAddress)) {
            // With no address, the map button is disabled and keeps its prefab label.
            GameObject.Find("Button_Map").GetComponent<Button>().interactable = false;
        } else {
            GameObject.Find("Button_Map").transform.FindChild("Text").GetComponent<Text>().text = "住所マップ表示";
        }

        // コース情報
        var courses = DBUtil.GetGolfCourseCourseData(golfCourseID);
        // The text starts with name and address, then one line per course; a row with yds_sum 3200
        // and course_name OUT adds "3200Y (OUT)".
        string cousrInfo = golfCourseName + System.Environment.NewLine + mapAddress + System.Environment.NewLine;
        foreach (var course in courses) {
            cousrInfo += course["yds_sum"] + "Y (" + course["course_name"] + ")" + System.Environment.NewLine;
        }
        GameObject.Find("CourseDetailText").GetComponent<Text>().text = cousrInfo;
    }

    /// <summary>
    /// 地図表示
    /// </summary>
    public void OnClickMap() {
        // OpenGoogleMap runs only if the user answers yes.
        Popup.PopupYesCancelBox("Googleマップでゴルフ場の住所を表示します。" + System.Environment.NewLine + "よろしいですか？", OpenGoogleMap, null);
    }

    /// <summary>
    /// Googleマップを開く
    /// </summary>
    void OpenGoogleMap() {
        var googleMapAddress = mapAddress;
        // The course name is quoted and placed before the address, and the whole string is
        // percent-encoded for use as the destination.
        var escapeAddress = Uri.EscapeDataString("\"" + golfCourseName + "\" " + googleMapAddress);
        // Uses the app URL scheme when Binding reports that it can be opened, otherwise the web
        // map with driving directions; both pass today's date and the current time.
        if (Binding.CanOpenGoogleMap()) {
            Application.OpenURL("comgooglemaps://?daddr=" + escapeAddress + "&date=" + DateTime.Today.ToString("yyyy/MM/dd") + "&time=" + DateTime.Now.ToString("HH:mm"));
        } else {
            Application.OpenURL("https://maps.google.co.jp/maps?daddr=" + escapeAddress + "&date=" + DateTime.Today.ToString("yyyy/MM/dd") + "&time=" + DateTime.Now.ToString("HH:mm")+"&dirflg=d");
        }
    }

    /// <summary>
    /// 電話
    /// </summary>
    public void OnClickTel() {
        Popup.PopupYesCancelBox(telNumber + System.Environment.NewLine + "以上の番号に電話をかけますか？", Call, null);
    }

    /// <summary>
    /// 電話をかける
    /// </summary>
    void Call() {
        // Hyphens are removed before the tel: URL is built, so 1-2-3 becomes 123.
        string str = telNumber.Replace("-", string.Empty);
        Application.OpenURL("tel:" + str);
    }

    /// <summary>
    /// [確定]をクリック
    /// </summary>
    public void OnClickEnter() {
        // 選択ゴルフ場情報の保存
        Util.SaveGolfCourseSelectData(selectGolfCourseData);

        // ゴルフ場情報を保存
        GolfCourseData.GolfCourseID = golfCourseID;

        // シミュレーション開始へ
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
            // For a simulation, the simulation start and round data are reset, then the status is
            // set back to simulation after RoundData.Init.
            SimulationStart.Init();
            SimulationStart.GolfCourseName = golfCourseName;

            RoundData.Init();
            RoundData.Status = RoundData.ROUND_STATUS.SIMULATION;

            Shutter.BackPrevScene("SimulationStart");
        } else {
            // ラウンド作成へ復帰
            RoundCreate.GolfName = golfCourseName;
            Shutter.BackPrevScene("RoundCreate");
        }
    }
}
