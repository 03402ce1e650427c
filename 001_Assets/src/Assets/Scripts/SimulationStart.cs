/*
 * Runs a Unity pre-round setup screen where one player picks a golf course, an out/in course pair,
 * a green, a start hole, a tee, a per-hole drnear code table and an auto-input switch, then starts
 * a simulated round. The selections live in static fields, so they survive trips to the picker
 * scenes and back, and Start redraws every label and button from them on each load. When no
 * yardage is loaded yet, Start requests the golf data from the API. GetGolfDataSuccess then stores
 * the course lists, SetCourseData fills RoundData's 18-hole par, handicap, dnc and yardage arrays,
 * and the Next button is enabled. Next rebuilds those arrays for the chosen tee, loads the
 * leaderboard and checks map files. startSimulationRound then saves the auto-input flag if needed
 * and sends the start request that leads to the RoundScore scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Each load of the screen runs Start against the static state below. Init clears most of that
/// state for a new golf course, but startHole, autoInputFlg and prevScene are left untouched. Every
/// 18-element array built here holds the nine out-course holes first, then the nine in-course
/// holes.
/// </summary>
public class SimulationStart : MonoBehaviour
{
    /// <summary>
    /// Picked by index throughout Start: index 0 is used for enabled buttons and index 1 for
    /// disabled ones.
    /// </summary>
    public Sprite[] BUTTON_IMAGE;
    /// <summary>
    /// Indexed by a tee's icon_class divided by 10, minus 1. Index 2 is shown as a placeholder
    /// before any golf course is picked.
    /// </summary>
    public Sprite[] TEE_IMAGE;

    /// <summary>
    /// Empty means no golf course has been chosen, which makes Start draw the first-visit layout
    /// with every picker except the golf course disabled.
    /// </summary>
    private static string s_strGolfCourseName = string.Empty;
    /// <summary>
    /// Holds the out and in course names joined by "x". Every reader splits on 'x' and takes
    /// element 0 as out and element 1 as in, so this holds only while the course names themselves
    /// contain no 'x'.
    /// </summary>
    private static string courseName = string.Empty;
    private static string greenName = string.Empty;
    /// <summary>
    /// Display text such as "10ホール". Readers recover the number by removing "ホール" and subtracting
    /// one, which gives the zero-based hole index 9 in that example.
    /// </summary>
    private static string startHole = "1ホール";
    /// <summary>
    /// One row per course of the golf course, in DBUtil's list order, with nine columns per row.
    /// Each cell is a two-character code, and "01" marks an unset hole.
    /// </summary>
    private static string[,] drnear;
    /// <summary>
    /// Stays empty until Start falls back to the golf course's default tee.
    /// </summary>
    private static string teeID = string.Empty;

    /// <summary>
    /// The local auto-score choice. startSimulationRound compares it with
    /// OwnerData.SimulationAutoInputFlg to decide whether the profile must be updated first.
    /// </summary>
    private static bool autoInputFlg;

    /// <summary>
    /// Course rows from the last successful golf data response, each carrying par1..par9,
    /// hcp1..hcp9 and dnc1..dnc9. NextSet and SetDrivingData read it, and Init clears it.
    /// </summary>
    private static List<object> courseData;

    public static string GolfCourseName
    {
        set
        {
            s_strGolfCourseName = value;
        }
    }

    public static string CourseName
    {
        get { return courseName; }
        set { courseName = value; }
    }

    public static string GreenName
    {
        set
        {
            greenName = value;
        }
    }

    public static string StartHole
    {
        set
        {
            startHole = value;
        }
    }

    public static string[,] Drnear
    {
        set { drnear = value; }
    }

    public static bool AutoInputFlg
    {
        get { return autoInputFlg; }
        set { autoInputFlg = value; }
    }

    public static string TeeID
    {
        set
        {
            teeID = value;
        }
    }

    /// <summary>
    /// Name of the scene that opened this one. "SimulationSetting" locks the golf course and course
    /// choices, hides Next and makes Return rebuild the yardage before going back there.
    /// OnClickReturn clears it after that round trip.
    /// </summary>
    private static string prevScene = string.Empty;
    public static string PrevScene
    {
        set { prevScene = value; }
    }

    private static Dictionary<string, int> ce;

    private static Dictionary<string, int> cf;

    void Start()
    {
        GameObject.Find("PlayerText").GetComponent<Text>().text = Util.FitString(OwnerData.Name, GameObject.Find("PlayerText").transform);
        // From SimulationSetting, Next is hidden entirely; the Return button carries the settings
        // back instead.
        if (prevScene == "SimulationSetting")
        {
            // コース選択ボタンをはじく
            GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(false); // 無効
        }
        else
        {
            GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(true); // 有効

            // 次のページへボタンの初期化
            // 外 > 内の順でコースデータがAPI通信で取得できていれば10ヤード以上のはず
            if (RoundData.Yds[0] == 0)
            {
                GameObject.Find("Next_Button").GetComponent<Button>().interactable = false;
            }
            else
            {
                GameObject.Find("Next_Button").GetComponent<Button>().interactable = true;
            }
        }

        if (string.IsNullOrEmpty(s_strGolfCourseName))
        {
            // 初回
            GameObject.Find("GolfCourseText").GetComponent<Text>().text = "ゴルフ場選択";
            // The red prompt marks the golf course as the one choice still needed. Course, green,
            // drnear and tee are all given the disabled sprite and made non-interactive until it
            // is made.
            GameObject.Find("GolfCourseText").GetComponent<Text>().color = Color.red;
            GameObject.Find("CourseText").GetComponent<Text>().text = "コース選択";
            GameObject.Find("CourseText").GetComponent<Text>().color = Color.white;
            GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
            GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;

            GameObject.Find("GreenText").GetComponent<Text>().text = "グリーン選択";
            GameObject.Find("GreenText").GetComponent<Text>().color = Color.white;
            GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
            GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;

            GameObject.Find("StartHoleText").GetComponent<Text>().text = startHole;  // 開始ホールは初回のみ「1ホール」を表示し、2回目以降は保持を続ける

            GameObject.Find("DrNearText").GetComponent<Text>().text = "未設定";
            GameObject.Find("DrNearText").GetComponent<Text>().color = Color.white;
            GameObject.Find("DN_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
            GameObject.Find("DN_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;

            // いったん白いTEEにしておく
            GameObject.Find("TeeImage").GetComponent<Image>().sprite = TEE_IMAGE[2];
            GameObject.Find("Tee_Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
            GameObject.Find("Tee_Button").GetComponent<Button>().interactable = false;
        }
        else
        {
            // Same zero-yardage test as above. With a golf course already chosen but no yardage,
            // the golf data is requested again, and the rest of Start does not wait for the reply;
            // it draws from the local DB lists.
            if(RoundData.Yds[0] == 0)
            {
                Popup.StartIndicator();

                // 外 > 内の順でコースデータがAPI通信で取得できていなければコースデータを再取得
                // APIへのGET通信
                IDictionary sendData = new Hashtable(){
                        { "mem_no", OwnerData.MemberID }, 
                        { "device_id", Util.GetDeviceID() },
                        { "golf_course_id", GolfCourseData.GolfCourseID},
                    };
                // The GolfData* handlers each offer a retry through GetGolfData, unlike the plain
                // handlers used for the leaderboard, profile and round start requests.
                API.GetGolfData(this, sendData, GolfDataMaintenance, GolfDataNetworkDisable, GolfDataTimeout, GetGolfDataSuccess, GolfDataFail);
            }

            // Text colour follows one rule across the screen: dark grey 50,50,50 for a button the
            // player can use, white for a locked one. From SimulationSetting the golf course is
            // locked.
            if (prevScene != "SimulationSetting")
            {
                GameObject.Find("GolfCourse_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
                GameObject.Find("GolfCourse_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
                GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString(s_strGolfCourseName, GameObject.Find("GolfCourseText").transform,20);
                GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            }
            else // 前の画面がシミュレーション事前設定の場合
            {
                GameObject.Find("GolfCourse_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
                GameObject.Find("GolfCourse_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
                GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString(s_strGolfCourseName, GameObject.Find("GolfCourseText").transform, 20);
                GameObject.Find("GolfCourseText").GetComponent<Text>().color = Color.white;
            }

            // With no course pair yet, the default pair is the first two courses in the DB list. A
            // golf course with only one course gets it as both out and in, so a single course "A"
            // gives "AxA".
            if (string.IsNullOrEmpty(courseName))
            {
                // 初回起動
                // 2本組の場合
                Dictionary<string, string>[] courceList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
                // Element 0 is read without a length check, so this relies on the DB listing at
                // least one course for the golf course.
                string curcourceOne = courceList[0]["course_name"].ToString();
                string curcourceTwo = courceList[0]["course_name"].ToString();

                if (courceList.Length > 1)
                {
                    curcourceTwo = courceList[1]["course_name"].ToString();
                }
                // セパレータは「x」
                courseName = curcourceOne + "x" + curcourceTwo;

                GameObject.Find("CourseText").GetComponent<Text>().text = Util.FitString(courseName, GameObject.Find("CourseText").transform);
                // Course picking is offered only when there are three or more courses and the
                // screen was not opened from SimulationSetting. With two or fewer courses, the
                // default pair is the only possible choice.
                if (DBUtil.GetCourseList(GolfCourseData.GolfCourseID).Length <= 2 || prevScene == "SimulationSetting")
                {
                    // ゴルフ場のコースデータが3つ以上あったら選択肢を出す
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
                    GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
                    GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                }
            }
            else
            {
                // 初回起動以降
                GameObject.Find("CourseText").GetComponent<Text>().text = Util.FitString(courseName, GameObject.Find("CourseText").transform);
                // Same rule as in the first-visit branch; only where the label text comes from
                // differs.
                if (DBUtil.GetCourseList(GolfCourseData.GolfCourseID).Length <= 2 || prevScene == "SimulationSetting")
                {
                    // ゴルフ場のコースデータが3つ以上あったら選択肢を出す
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
                    GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
                    GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
                    GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                }
            }

            if (string.IsNullOrEmpty(greenName))
            {
                // Defaults to the first green listed for the golf course, so index 0 must exist.
                greenName = DBUtil.GetGreenList(GolfCourseData.GolfCourseID)[0]["green_name"].ToString();
            }

            // ゴルフ場のグリーンが二つ以上あったら設定できるようにする
            if (DBUtil.GetGreenList(GolfCourseData.GolfCourseID).Length <= 1)
            {
                GameObject.Find("GreenText").GetComponent<Text>().text = greenName;

                GameObject.Find("GreenText").GetComponent<Text>().color = Color.white;
                GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
                GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
            }
            else
            {
                GameObject.Find("GreenText").GetComponent<Text>().text = greenName;
                GameObject.Find("GreenText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
                GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
                GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
            }

            // 開始ホールのテキスト設定
            GameObject.Find("StartHoleText").GetComponent<Text>().text = startHole;  // 開始ホールは初回のみ「1ホール」を表示し、2回目以降は保持を続ける

            // ドラコレデータ読み込み
            if (drnear == null)
            {
                // 第二引数の9は1行に9ホール分のデータが入ることを示す
                // コースの本数だけ配列を作る
                string[,] initDrnear = new string[DBUtil.GetCourseList(GolfCourseData.GolfCourseID).Length, 9];
                for (int i = 0; i < initDrnear.GetLength(0); i++)
                {
                    for (int j = 0; j < initDrnear.GetLength(1); j++)
                    {
                        initDrnear[i, j] = "01"; // ドラコレ未設定用コードで初期化しておく
                    }
                }

                drnear = initDrnear;
                RoundData.DrNearList = drnear;
                GameObject.Find("DrNearText").GetComponent<Text>().text = "未設定";
            }
            else
            {
                string dnText = string.Empty;

                // ドラコレデータがあったら設定済みにする
                int outCourseNum = 0;   // イン、アウトのそれぞれアウトのインデックス
                int inCourseNum = 0;   // イン、アウトのそれぞれインのインデックス

                // Maps the chosen out and in names back to their row indexes in the DB course
                // list. A name that is not found leaves its index at 0, which then reads row 0 of
                // drnear.
                string[] sepCrs = courseName.Split('x'); // ’x’でゴルフ場のコース名を分割して保存
                var courceList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
                for (int i = 0; i < courceList.Length; i++)
                {
                    if (courceList[i]["course_name"] == sepCrs[0])
                    {
                        outCourseNum = i; // コース一覧の中にイン、アウトがどこにあるかを出している
                    }
                    if (courceList[i]["course_name"] == sepCrs[1])
                    {
                        inCourseNum = i;  // コース一覧の中にイン、アウトがどこにあるかを出している
                    }
                }
                var drnearAHole = new List<int>(); // 1つのホールの設定
                var drnearAll = new List<int>();   // 1つのゴルフ場の設定
                // Holes coded "02" go into drnearAHole and holes coded "03" go into drnearAll,
                // with in-course holes shifted by 9 so indexes run 0..17. For example, out hole 3
                // coded "02" adds 2, and in hole 1 coded "03" adds 9. Only whether either list
                // ends up non-empty affects the label.
                for (int i = 0; i < drnear.GetLength(1); i++)
                {
                    // イン、アウトのうちアウトのホール
                    switch (drnear[outCourseNum, i])
                    {

                        case "02":
                            drnearAHole.Add(i);
                            break;
                        case "03":
                            drnearAll.Add(i);
                            break;
                        default:
                            break;
                    }
                    // イン、アウトのうちインのホール
                    switch (drnear[inCourseNum, i])
                    {

                        case "02":
                            drnearAHole.Add(i + 9);
                            break;
                        case "03":
                            drnearAll.Add(i + 9);
                            break;
                        default:
                            break;
                    }
                }
                dnText = string.Empty;
                if (drnearAHole.Count == 0 && drnearAll.Count == 0)
                {
                    dnText = "未設定";
                }
                else
                {
                    dnText = "設定あり";
                }

                // The table is published to RoundData whether or not any hole is set.
                RoundData.DrNearList = drnear;
                GameObject.Find("DrNearText").GetComponent<Text>().text = dnText;
            }
            // Whichever branch ran, the drnear button is enabled once a golf course is chosen.
            GameObject.Find("DrNearText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            GameObject.Find("DN_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
            GameObject.Find("DN_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;

            // 前回のティを覚えておく
            if (string.IsNullOrEmpty(teeID))
            {
                // The tee choice persists across visits; only when it is empty does the golf
                // course's default tee fill it.
                teeID = DBUtil.GetTeeDefault(GolfCourseData.GolfCourseID)["tee_id"];
            }
            // TEE色設定
            Debug.Log("teeID:" + teeID);
            // Stays at sprite 0 when teeID matches no tee in the list.
            int teeIcon = 0;
            Dictionary<string, string>[] teelist_t = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
            for (int i = 0; i < teelist_t.Length; i++)
            {
                if (teeID == teelist_t[i]["tee_id"])
                {
                    // Integer division turns icon_class into a sprite index: "30" gives 30/10-1 =
                    // 2, and "15" gives 1-1 = 0. If several tees share the ID, the last match
                    // wins.
                    teeIcon = int.Parse(teelist_t[i]["icon_class"]) / 10 - 1;
                }
            }

            Debug.Log("teeIcon:" + teeIcon);
            GameObject.Find("TeeImage").GetComponent<Image>().sprite = TEE_IMAGE[teeIcon];
            GameObject.Find("Tee_Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
            GameObject.Find("Tee_Button").GetComponent<Button>().interactable = true;
        }

        // 自動入力のボタン設定
        if(autoInputFlg)
        {
            // The selected button gets the yellow tint 255,224,0 and the other stays plain white.
            // OnClickAutoInput applies the same colours when the player taps.
            GameObject.Find("ONButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
            GameObject.Find("OFFButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            GameObject.Find("ONButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            GameObject.Find("OFFButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        // Clearing the golf course name makes the next Start draw the first-visit layout. Nulling
        // drnear and courseData forces both to be rebuilt for the next golf course.
        s_strGolfCourseName = string.Empty;
        courseName = string.Empty;
        greenName = string.Empty;

        drnear = null;

        teeID = string.Empty;
        courseData = null;

        // Also resets the round hole index and the power-gauge and shot-position state held by
        // other classes.
        RoundScore.Hole = 0;

        PowerGage.ClearFlagTbl();
        ShotPosition.DataReset();
    }

    /// <summary>
    /// 前のシーンに戻る
    /// </summary>
    public void OnClickReturn()
    {
        // シミュレーション事前設定か、ドライビング精度要素の事前設定
        if (prevScene == "SimulationSetting")
        {
            // Pushes the owner, tee and drnear into RoundData. The yardage is then rebuilt with
            // the player's tee before returning, and the start hole text is stored as a zero-based
            // index, so "1ホール" becomes 0.
            SetGolfData(); // セッティングしたデータをゴルフデータに格納する

            // ティー情報取得
            //配列作る。9ホール分
            int[] outYds = new int[9];
            int[] inYds = new int[9];
            // Rows are matched against RoundData.OutCourseID and InCourseID as already set by
            // SetCourseData or NextSet, against the chosen teeID, and against the green ID looked
            // up from greenName. A half with no matching row stays all zeros.
            List<object> courseDetailList = RoundData.CourseDetail;
            foreach (object courseDetailData in courseDetailList)
            {
                Dictionary<string, object> data = courseDetailData as Dictionary<string, object>;

                // out と in 分ループを繰り返す
                if(data["course_id"].ToString() == RoundData.OutCourseID && 
                    data["tee_id"].ToString() == teeID &&
                    data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
                {
                    // The nine yardage keys are yds1 to yds9; int.Parse throws if any value is
                    // missing or non-numeric.
                    for(int i = 0; i < 9; i++)
                    {
                        outYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                    }
                }
                if (data["course_id"].ToString() == RoundData.InCourseID &&
                    data["tee_id"].ToString() == teeID &&
                    data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID, greenName))
                {
                    for (int i = 0; i < 9; i++)
                    {
                        inYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                    }
                }

                // Logs every field of the row. ToString on a null value throws, and the catch logs
                // that key as null instead.
                foreach (string key in data.Keys)
                {
                    try
                    {
                        Debug.Log("[GetGolfData][course]" + key + " -> " + data[key].ToString());
                    }
                    catch (System.Exception)
                    {
                        Debug.Log("[GetGolfData][course]" + key + " -> null");
                    }
                }
            }

            // inとoutの設定をまとめる処理
            int[] yds = new int[outYds.Length + inYds.Length];
            // Out holes fill indexes 0..8 and in holes fill 9..17 of the combined array.
            System.Array.Copy(outYds, yds, outYds.Length);
            System.Array.Copy(inYds, 0, yds, outYds.Length, inYds.Length);


            // データをRoundDataに格納する
            RoundData.Yds = yds;

            // 開始ホールを格納する
            RoundData.StartHole = int.Parse(startHole.Replace("ホール", string.Empty)) - 1;

            //prefを空文字に初期化
            prevScene = string.Empty;

            // シミュレーション事前設定へ遷移する
            Shutter.BackPrevScene( "SimulationSetting");
        }
        else
        {
            // 一つ前のシーンに戻る
            Shutter.BackPrevScene( "Top");
        }
    }

    /// <summary>
    /// 次のページへ
    /// </summary>
    public void OnClickNext()
    {
        // The indicator is shown before the frame-spread work in NextSet and stays up through the
        // leaderboard request that follows.
        Popup.StartIndicator();

        StartCoroutine(NextSet());
    }
    /// <summary>
    /// Rebuilds the 18-hole par, handicap, dnc and yardage arrays for the chosen course pair and
    /// tee, yielding one frame per list entry. It then requests the leaderboard, and ListSuccess or
    /// a failure handler carries on from there.
    /// </summary>
    private IEnumerator NextSet()
    {
        SetGolfData();

        // ゴルフコース(中身はデータベーズの値) と プレーヤーのドライビング精度データセット
        int outCourseID = 0;
        // Placeholder values; both are overwritten by the DB lookups below.
        int inCourseID = 1;

        // courceNameに入ってるコース名をパースしてコースIDを取得する
        string[] courseNameSplit = courseName.Split('x');
        // The course IDs come from the local DB by name and are stored in RoundData as strings for
        // the comparisons and the request.
        outCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNameSplit[0]);
        inCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNameSplit[1]);

        RoundData.OutCourseID = outCourseID.ToString();
        RoundData.InCourseID = inCourseID.ToString();

        // courseData is the list kept by the last GetGolfDataSuccess, and Next is only made
        // interactable once that data has loaded.
        List<object> courseList = courseData;
        // 配列のサイズ作ってる。9ホール分
        int[] outPar = new int[9];
        int[] outHcp = new int[9];
        string[] outDnc = new string[9];
        int[] inPar = new int[9];
        int[] inHcp = new int[9];
        string[] inDnc = new string[9];
        foreach (object _courseData in courseList)
        {
            Dictionary<string, object> data = _courseData as Dictionary<string, object>;

            // If the out and in courses share an ID, both checks match the same row, and the two
            // halves get identical values.
            if(data["course_id"].ToString() == outCourseID.ToString())
            {
                for (int i = 0; i < 9; i++)
                {
                    // 入っている値はStringだから型を当てる
                    outPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    outHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    outDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }
            if (data["course_id"].ToString() == inCourseID.ToString())
            {
                for (int i = 0; i < 9; i++)
                {
                    inPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    inHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    inDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }

            foreach (string key in data.Keys)
            {
                Debug.Log("[GetGolfData][course]" + key + " -> " + data[key]);
            }
            // Yields after each course row, so building the arrays is spread across frames.
            yield return null;
        }

        int[] par = new int[outPar.Length + inPar.Length];
        int[] hcp = new int[outHcp.Length + inHcp.Length];
        string[] dnc = new string[outDnc.Length + inDnc.Length];

        // C#の配列結合処理
        System.Array.Copy(outPar, par, outPar.Length);
        System.Array.Copy(inPar, 0, par, outPar.Length, inPar.Length);
        System.Array.Copy(outHcp, hcp, outHcp.Length);
        System.Array.Copy(inHcp, 0, hcp, outHcp.Length, inHcp.Length);
        System.Array.Copy(outDnc, dnc, outDnc.Length);
        System.Array.Copy(inDnc, 0, dnc, outDnc.Length, inDnc.Length);

        RoundData.Par = par;
        RoundData.Hcp = hcp;
        RoundData.Dnc = dnc;

        // ティー情報取得
        //配列作る。9ホール分
        int[] outYds = new int[9];
        int[] inYds = new int[9];
        // Yardages here use the player's teeID, unlike SetCourseData, which uses the default tee.
        // Choosing a different tee therefore changes RoundData.Yds only at this point.
        List<object> courseDetailList = RoundData.CourseDetail;
        foreach (object courseDetailData in courseDetailList)
        {
            Dictionary<string, object> data = courseDetailData as Dictionary<string, object>;

            // out と in 分ループを繰り返す
            if (data["course_id"].ToString() == outCourseID.ToString() && 
                data["tee_id"].ToString() == teeID &&
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    outYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }

            if (data["course_id"].ToString() == inCourseID.ToString() && 
                data["tee_id"].ToString() == teeID &&
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    inYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }

            foreach (string key in data.Keys)
            {
                try
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> " + data[key].ToString());
                }
                catch (System.Exception)
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> null");
                }
            }

            // One frame per detail row, as in the course loop above.
            yield return null;
        }

        int[] yds = new int[outYds.Length + inYds.Length];

        // C#の配列結合処理
        System.Array.Copy(outYds, yds, outYds.Length);
        System.Array.Copy(inYds, 0, yds, outYds.Length, inYds.Length);

        RoundData.Yds = yds;

        // Refreshed here as well, since SetGolfData ran at the start of this coroutine.
        RoundData.DrNearList = drnear;

        // APIへのGET通信
        IDictionary sendData = new Hashtable(){
            { "mem_no", OwnerData.MemberID }, 
            { "device_id", Util.GetDeviceID() },
            { "golf_course_id", GolfCourseData.GolfCourseID},
            { "out_course_id", RoundData.OutCourseID},
            { "in_course_id",RoundData.InCourseID},
        };
        // Sends the golf course and both course IDs. The plain handlers are used, so a failure
        // only shows a message and offers no retry.
        API.ListAllLeaderBoard(this, sendData, Maintenance, NetworkDisable, Timeout, ListSuccess, Fail);
    }

    /// <summary>
    /// ラウンド開始
    /// </summary>
    public void startSimulationRound()
    {
	    Popup.StartIndicator();

        // When the server-side flag already equals the local choice, the profile update is skipped
        // and the round starts directly. Otherwise UpdateProfile runs first, and its success
        // handler starts the round.
        if (OwnerData.SimulationAutoInputFlg == autoInputFlg)
        {
            //2回目以降はサーバへの値の保存を行わない
            IDictionary sendData = new Hashtable(){
                    { "mem_no", OwnerData.MemberID }, 
                    { "device_id", Util.GetDeviceID() },
                    { "golf_course_id", GolfCourseData.GolfCourseID},
                };
            API.StartSimulationJson(this, sendData, Maintenance, NetworkDisable, Timeout, StartSimulationSuccess, Fail);
        }
        else
        {
            // The auto-input choice is sent as auto_score_flg "1" or "0".
            IDictionary sendData = new Hashtable(){
                    { "mem_no", OwnerData.MemberID }, 
                    { "device_id", Util.GetDeviceID() },
                    { "auto_score_flg", (autoInputFlg  ? "1" : "0") },
                };

            API.UpdateProfile(this, sendData, Maintenance, NetworkDisable, Timeout, UpdateSuccess, Fail);
        }

    }

    /// <summary>
    /// Records the saved flag locally so that the next start skips the profile update, then sends
    /// the same start request as the direct path.
    /// </summary>
    private void UpdateSuccess(WWW www)
    {
        // 自動入力の変更フラグ更新
        OwnerData.SimulationAutoInputFlg = autoInputFlg;

        IDictionary sendData = new Hashtable(){
                    { "mem_no", OwnerData.MemberID }, 
                    { "device_id", Util.GetDeviceID() },
                    { "golf_course_id", GolfCourseData.GolfCourseID},
                };

        API.StartSimulationJson(this, sendData, Maintenance, NetworkDisable, Timeout, StartSimulationSuccess, Fail);
    }
    /// <summary>
    /// Shared by the leaderboard, profile and start requests. The null callback means the popup
    /// only closes and offers no retry.
    /// </summary>
    private void Maintenance()
    {
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
            "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }
    private void NetworkDisable()
    {
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
            "通信環境の良いところで再度アクセスしてください。", null);
    }
    private void Timeout()
    {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine +
            "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// ゴルフデータ取得 - 試合前
    /// </summary>
    /// <param name="www">通信結果</param>
    private void GetGolfDataSuccess(WWW www)
    {
        // The response is a MiniJSON object. Every top-level key is logged, and null values are
        // caught and logged as null.
        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in resData.Keys)
        {
            try
            {
                Debug.Log("[GetGolfData] " + key + " -> " + resData[key].ToString());
            }
            catch (System.NullReferenceException)
            {
                Debug.Log("[GetGolfData] " + key + " -> null");
            }
        }

        // The checks run in order: a missing result, then a non-numeric result, then a non-zero
        // result. Each failure shows the same message and returns before any course or map state
        // is touched.
        if(!resData.ContainsKey("result"))
        {
            Debug.LogError("GetGolfDataでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int apiResult = -1;
        if(!int.TryParse(resData["result"].ToString(),out apiResult))
        {
            Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // Code 202 only raises OwnerData.NonBillingFlg, and processing continues as if the call
        // had succeeded. Any other non-zero code stops here.
        if (apiResult != 0)
        {
            Debug.LogError("GetGolfDataでresultが0じゃなかったよ！[" + resData["result"] + "]");

            // 課金やめてると202だから
            if (apiResult == 202)
            {
                OwnerData.NonBillingFlg = true;
            }
            else
            {
                Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                    "何度も続くようであれば開発元に連絡してください。", null);
                return;
            }
        }

        // コースデータ保存
        courseData = resData["course"] as List<object>;

        // コース詳細データ保存
        RoundData.CourseDetail = new List<object>();
        // RoundData.CourseDetail was just replaced by a fresh list, so detail rows from an earlier
        // golf course do not linger.
        List<object> courseDetailList = resData["course_detail"] as List<object>;
        foreach (object courseDetailData in courseDetailList)
        {
            Dictionary<string, object> data = courseDetailData as Dictionary<string, object>;
            RoundData.CourseDetail.Add(data);
        }

        // コースデータをセットする
        SetCourseData(resData);

        // MAP情報をセットする
        MapData.dataReset();
        // Map and shot state are cleared before the new map data is loaded.
        ShotPosition.DataReset();

        int coordinateNo;
        // SetCourseData has already filled RoundData by this point. A bad coordinate_no therefore
        // leaves the course arrays set but the map data cleared, and the Next button is not
        // enabled.
        if(!int.TryParse(resData["coordinate_no"].ToString(),out coordinateNo))
        {
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        List<object> locationList = resData["location"] as List<object>;
        // coordinate_no is passed together with the location list to MapData.SetMapDispData.
        MapData.SetMapDispData(coordinateNo, locationList);

        List<object> locationDetailList = resData["location_detail"] as List<object>;
        MapData.SetMapPointData(locationDetailList);

        List<object> fileList = resData["file"] as List<object>;
        MapData.SetMapFileName(fileList);

        // アドバイスデータを取得
        List<object> adviceList = resData["advice"] as List<object>;
        MapData.SetAdvice(adviceList);

        // Reached only after every check has passed. This is what unlocks Next after Start found
        // no yardage.
        GameObject.Find("Next_Button").GetComponent<Button>().interactable = true;
    }
    /// <summary>
    /// Derives both course IDs from courseName and builds par, handicap and dnc from the response's
    /// course list. Yardage comes from course_detail using the golf course's default tee. The
    /// results are written to RoundData and the busy indicator is stopped; this runs synchronously
    /// inside GetGolfDataSuccess.
    /// </summary>
    private void SetCourseData(Dictionary<string,object> resData)
    {
        // ゴルフコース(中身はデータベーズの値) と プレーヤーのドライビング精度設定する
        //コース名を'x'でsplit操作をして[0]がアウト[1]がイン
        RoundData.OutCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseName.Split('x')[0]).ToString();
        RoundData.InCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseName.Split('x')[1]).ToString();

        List<object> courseList = resData["course"] as List<object>;

        //配列作る。9ホール分
        int[] outPar = new int[9];
        int[] outHcp = new int[9];
        string[] outDnc = new string[9];
        int[] inPar = new int[9];
        int[] inHcp = new int[9];
        string[] inDnc = new string[9];
        foreach (object _courseData in courseList)
        {
            Dictionary<string, object> data = _courseData as Dictionary<string, object>;

            // out と in 分ループを繰り返す
            if (data["course_id"].ToString() == RoundData.OutCourseID)
            {
                for (int i = 0; i < 9; i++)
                {
                    outPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    outHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    outDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }
            if (data["course_id"].ToString() == RoundData.InCourseID)
            {
                for (int i = 0; i < 9; i++)
                {
                    inPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    inHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    inDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }

            foreach (string key in data.Keys)
            {
                Debug.Log("[GetGolfData][course]" + key + " -> " + data[key]);
            }
        }

        // inとoutの設定をまとめる処理
        int[] par = new int[outPar.Length + inPar.Length];
        int[] hcp = new int[outHcp.Length + inHcp.Length];
        string[] dnc = new string[outDnc.Length + inDnc.Length];
        // Combined arrays: the out course at indexes 0..8 and the in course at 9..17.
        System.Array.Copy(outPar, 0, par, 0, outPar.Length);
        System.Array.Copy(inPar, 0, par, outPar.Length, inPar.Length);
        System.Array.Copy(outHcp, 0, hcp, 0, outHcp.Length);
        System.Array.Copy(inHcp, 0, hcp, outHcp.Length, inHcp.Length);
        System.Array.Copy(outDnc, 0, dnc, 0, outDnc.Length);
        System.Array.Copy(inDnc, 0, dnc, outDnc.Length, inDnc.Length);
        RoundData.Par = par;
        RoundData.Hcp = hcp;
        RoundData.Dnc = dnc;

        // ティー情報取得
        //配列作る。9ホール分
        //デフォルトのティーIDを使う
        string teeIDTmp = DBUtil.GetTeeDefault(GolfCourseData.GolfCourseID)["tee_id"];
        int[] outYds = new int[9];
        int[] inYds = new int[9];
        List<object> courseDetailList = resData["course_detail"] as List<object>;
        foreach (object courseDetailData in courseDetailList)
        {
            Dictionary<string, object> data = courseDetailData as Dictionary<string, object>;

            // out と in 分ループを繰り返す
            if (data["course_id"].ToString() == RoundData.OutCourseID && 
                data["tee_id"].ToString() == teeIDTmp && 
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    outYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }
            if (data["course_id"].ToString() == RoundData.InCourseID && 
                data["tee_id"].ToString() == teeIDTmp && 
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    inYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }

            foreach (string key in data.Keys)
            {
                try
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> " + data[key].ToString());
                }
                catch (System.Exception)
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> null");
                }
            }
        }

        // inとoutの設定をまとめる処理
        int[] yds = new int[outYds.Length + inYds.Length];
        System.Array.Copy(outYds, yds, outYds.Length);
        System.Array.Copy(inYds, 0, yds, outYds.Length, inYds.Length);

        // Any nonzero first yardage here is what Start's Yds[0] test sees on the next load, so no
        // further golf data request is made.
        RoundData.Yds = yds;

        // Closes the indicator opened by Start or GetGolfData before the request.
        Popup.StopIndicator();
    }

    /// <summary>
    /// 一覧取得(成功)
    /// </summary>
    /// <param name="www">通信結果</param>
    private void ListSuccess(WWW www)
    {
        // Same result validation as GetGolfDataSuccess, except that a non-zero result just stops
        // the indicator with no message, and code 202 gets no special handling.
        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in resData.Keys)
        {
            try
            {
                Debug.Log("[GetGolfData] " + key + " -> " + resData[key].ToString());
            }
            catch (System.NullReferenceException)
            {
                Debug.Log("[GetGolfData] " + key + " -> null");
            }
        }

        if (!resData.ContainsKey("result"))
        {
            Debug.LogError("GetGolfDataでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int apiResult = -1;
        if (!int.TryParse(resData["result"].ToString(), out apiResult))
        {
            Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
                "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        if (apiResult != 0)
        {
            Debug.LogError("GetGolfDataでresultが0じゃなかったよ！[" + resData["result"] + "]");
            Popup.StopIndicator();
            return;
        }

        // The leaderboard list is handed to LeaderBoardRanking for use beyond this screen.
        LeaderBoardRanking.LoadedList = resData["leaderboard"] as List<object>;

        // A per-golf-course flag from the local DB chooses the path: a map resource check through
        // MapDownloader, or a notice whose close callback is startSimulationRound.
        MapData.MapFileOnServer = DBUtil.GetMapFileOnServerFlag(GolfCourseData.GolfCourseID);
        if (MapData.MapFileOnServer)
        {
            // マップリソースを確認にいく
            MapDownloader.StartMapDataCheck(GolfCourseData.GolfCourseID);
        }
        else
        {
            // 終わり。自動入力か手動入力へ
            Popup.PopupMessageBox("このゴルフ場はマップデータがないため、GPSナビ機能は使用できません。", startSimulationRound);
        }
    }

    /// <summary>
    /// 一覧取得(エラー)
    /// </summary>
    /// <param name="www">通信結果</param>
    private void Fail(WWW www)
    {
        string code = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                code = www.responseHeaders["STATUS"];
            }
            else
            {
                code = www.responseHeaders["NULL"];
            }
        }
        catch (System.Exception)
        {
            code = www.error;
        }

        Debug.Log("InputRoundResponseCode:" + code);

        // Codes are matched as substrings in this order, and the first match wins; for example,
        // "HTTP/1.1 404 Not Found" shows the communication error. Text that matches nothing falls
        // through to the generic communication message.
        if (code.Contains("400"))       // システムエラー
        {
            Popup.PopupMessageBox("システムエラーです。", null);
        }
        else if (code.Contains("401") ||
            code.Contains("No authentication challenges found"))  // 認証エラー
        {
            Popup.PopupMessageBox("認証エラーです。", null);
        }
        else if (code.Contains("404"))  // 通信エラー
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
                "通信環境の良いところで再度アクセスしてください。", null);
        }
        else if (code.Contains("405"))  // NGワード
        {
            Popup.PopupMessageBox("NGワードです。", null);
        }
        else if (code.Contains("406"))  // データがありません
        {
            Popup.PopupMessageBox("データがありません。", null);
        }
        else                // その他
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
                "通信環境の良いところで再度アクセスしてください。", null);
        }

    }

    /// <summary>
    /// 事前のラウンド開始成功時
    /// </summary>
    /// <param name="www">通信結果</param>
    private void StartSimulationSuccess(WWW www)
    {
        // 開始ホールを記録
        RoundScore.Hole = int.Parse(startHole.Replace("ホール", string.Empty)) - 1;

        // 開始ホールの設定
        RoundData.StartHole = RoundScore.Hole;

        // The start hole text "1ホール" becomes index 0 and is written to both RoundScore.Hole and
        // RoundData.StartHole before the RoundScore scene loads.
        Shutter.GoNextScene( "RoundScore");
    }


    /// <summary>
    /// ゴルフ場の変更画面に戻る（ゴルフ場変更ボタン押下時）
    /// </summary>
    public void OnClickGolfCourse()
    {
        Shutter.GoNextScene( "GolfCourseSelect");
    }

    /// <summary>
    /// コースの変更画面に戻る(コース変更ボタン押下時)
    /// </summary>
    public void OnClickCourse()
    {
        Shutter.GoNextScene("CourseSelect");
    }

    /// <summary>
    /// グリーンの変更画面に戻る(グリーン変更ボタン押下時)
    /// </summary>
    public void OnClickGreen()
    {
        Shutter.GoNextScene( "GreenSet");
    }

    /// <summary>
    /// 開始ホール変更画面に戻る(開始ホール変更ボタン押下時)
    /// </summary>
    public void OnClickStartHole()
    {
        Shutter.GoNextScene( "StartHall");
    }

    /// <summary>
    /// ドライビングエリア変更画面に戻る(ドライビングエリア変更ボタン押下時)
    /// </summary>
    public void OnClickDN()
    {
        // As with Next, the indicator stays up while SetDrivingData builds the arrays across
        // frames.
        Popup.StartIndicator();

        StartCoroutine(SetDrivingData());
    }

    /// <summary>
    /// The same rebuild as NextSet with the player's tee, plus storing the start hole index. It
    /// then hands drnear to DrivingSet and switches scene instead of calling the API.
    /// </summary>
    private IEnumerator SetDrivingData()
    {
        // ゴルフコース(中身はデータベーズの値) と プレーヤーのドライビング精度データセット
        int outCourseID = 0;
        int inCourseID = 1;

        //アウトとインのそれぞれのコース名を取得
        string[] courseNameSplit = courseName.Split('x');
        // Uses the same 'x' split of courseName as every other reader.
        outCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNameSplit[0]);
        inCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNameSplit[1]);

        List<object> courseList = courseData;

        //配列作る。9ホール分
        int[] outPar = new int[9];
        int[] outHcp = new int[9];
        string[] outDnc = new string[9];
        int[] inPar = new int[9];
        int[] inHcp = new int[9];
        string[] inDnc = new string[9];

        //配列にデータ格納
        foreach (object _courseData in courseList)
        {
            Dictionary<string, object> data = _courseData as Dictionary<string, object>;

            if (data["course_id"].ToString() == outCourseID.ToString())
            {
                for (int i = 0; i < 9; i++)
                {
                    // 入っている値はStringだから型を当てる
                    outPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    outHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    outDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }
            if (data["course_id"].ToString() == inCourseID.ToString())
            {
                for (int i = 0; i < 9; i++)
                {
                    // 入っている値はStringだから型を当てる
                    inPar[i] = int.Parse(data["par" + (i + 1).ToString()].ToString());
                    inHcp[i] = int.Parse(data["hcp" + (i + 1).ToString()].ToString());
                    inDnc[i] = data["dnc" + (i + 1).ToString()].ToString();
                }
            }

            foreach (string key in data.Keys)
            {
                Debug.Log("[GetGolfData][course]" + key + " -> " + data[key]);
            }

            // Yields after each course row, as in NextSet.
            yield return null;
        }

        int[] par = new int[outPar.Length + inPar.Length];
        int[] hcp = new int[outHcp.Length + inHcp.Length];
        string[] dnc = new string[outDnc.Length + inDnc.Length];

        //outとinの各配列を結合する
        System.Array.Copy(outPar, par, outPar.Length);
        System.Array.Copy(inPar, 0, par, outPar.Length, inPar.Length);
        System.Array.Copy(outHcp, hcp, outHcp.Length);
        System.Array.Copy(inHcp, 0, hcp, outHcp.Length, inHcp.Length);
        System.Array.Copy(outDnc, dnc, outDnc.Length);
        System.Array.Copy(inDnc, 0, dnc, outDnc.Length, inDnc.Length);

        //まとめた値をセッティング
        RoundData.Par = par;
        RoundData.Hcp = hcp;
        RoundData.Dnc = dnc;

        // ティー情報取得
        //配列作る。9ホール分
        int[] outYds = new int[9];
        int[] inYds = new int[9];
        List<object> courseDetailList = RoundData.CourseDetail;
        foreach (object courseDetailData in courseDetailList)
        {
            Dictionary<string, object> data = courseDetailData as Dictionary<string, object>;

            // out と in 分ループを繰り返す
            if (data["course_id"].ToString() == outCourseID.ToString() && 
                data["tee_id"].ToString() == teeID && 
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    outYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }

            if (data["course_id"].ToString() == inCourseID.ToString() && 
                data["tee_id"].ToString() == teeID && 
                data["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID,greenName))
            {
                for (int i = 0; i < 9; i++)
                {
                    inYds[i] = int.Parse(data["yds" + (i + 1).ToString()].ToString());
                }
            }

            foreach (string key in data.Keys)
            {
                try
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> " + data[key].ToString());
                }
                catch (System.Exception)
                {
                    Debug.Log("[GetGolfData][course]" + key + " -> null");
                }
            }

            // Yields after each detail row.
            yield return null;
        }

        // inとoutの設定をまとめる処理
        int[] yds = new int[outYds.Length + inYds.Length];
        System.Array.Copy(outYds, yds, outYds.Length);
        System.Array.Copy(inYds, 0, yds, outYds.Length, inYds.Length);
        // 開始ホールを格納する
        RoundData.StartHole = int.Parse(startHole.Replace("ホール", string.Empty)) - 1;
        RoundData.Yds = yds;

        // Handed over before the scene change, so DrivingSet receives the current table, including
        // the all-"01" table built on a first visit.
        DrivingSet.Drnear = drnear;
        Shutter.GoNextScene( "DrivingSet");
    }


    /// <summary>
    /// 自動入力ボタンをタップしたとき
    /// </summary>
    public void OnClickAutoInput(bool autoFlg)
    {
        // Stored statically so that Start restores the highlight when the screen is loaded again.
        autoInputFlg = autoFlg;
        if (autoInputFlg)
        {
            GameObject.Find("ONButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
            GameObject.Find("OFFButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            GameObject.Find("ONButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            GameObject.Find("OFFButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
        }
    }

    /// <summary>
    /// MyTeeの変更画面に戻る(MyTee変更ボタン押下時)
    /// </summary>
    public void OnClickPlayerTee()
    {
        // Member slot 0 is the owner, matching the first slot filled by SetGolfData.
        MyTeeSet.MemberIndex = 0;

        // The tee list is read fresh from the DB for the current golf course on each tap.
        MyTeeSet.TeeList = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
        Shutter.GoNextScene( "MyTreeSet");
    }

    /// <summary>
    /// ゴルフデータ格納
    /// </summary>
    private void SetGolfData()
    {
        // ゴルフコースのデータを入れる
        RoundData.MemberID = new string[] { OwnerData.MemberID, string.Empty, string.Empty, string.Empty };
        // Four-slot arrays with only slot 0 filled, for the owner. That slot's NotMemberID is
        // "-1", and every other slot is an empty string.
        RoundData.NotMemberID = new string[] { "-1", string.Empty, string.Empty, string.Empty };
        RoundData.MemberName = new string[] { OwnerData.Name, string.Empty, string.Empty, string.Empty };
        RoundData.TeeID = new string[] { teeID, string.Empty, string.Empty, string.Empty };
        // Republishes the current drnear table, so RoundData always matches the static field after
        // this call.
        RoundData.DrNearList = drnear;
    }

    /// <summary>
    /// ゴルフデータ再取得
    /// </summary>
    private void GetGolfData()
    {
         // The retry path sends the same request as Start. It is used as the close callback of
         // every GolfData* error popup, so each dismissal sends the request again.
         Popup.StartIndicator();

        IDictionary sendData = new Hashtable(){
                    { "mem_no", OwnerData.MemberID }, 
                    { "device_id", Util.GetDeviceID() },
                    { "golf_course_id", GolfCourseData.GolfCourseID},
                };
        API.GetGolfData(this, sendData, GolfDataMaintenance, GolfDataNetworkDisable, GolfDataTimeout, GetGolfDataSuccess, GolfDataFail);
    }

    /// <summary>
    /// This handler and the next two pass GetGolfData as the popup callback, so closing the popup
    /// retries the golf data request.
    /// </summary>
    private void GolfDataMaintenance()
    {
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
               "ご不便をおかけいたしますが再開までもうしばらくお待ちください。",GetGolfData);
    }
    private void GolfDataNetworkDisable()
    {
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
                    "通信環境の良いところで再度アクセスしてください。" + System.Environment.NewLine + "再実行します。",GetGolfData);
    }
    private void GolfDataTimeout()
    {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine +
                    "通信環境の良いところで再度アクセスしてください。" + System.Environment.NewLine + "再実行します。",GetGolfData);
    }
    /// <summary>
    /// Same status mapping as Fail, but every branch retries on dismissal, including the
    /// authentication and NGワード cases.
    /// </summary>
    private void GolfDataFail(WWW www)
    {
        string code = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                code = www.responseHeaders["STATUS"];
            }
            else
            {
                code = www.responseHeaders["NULL"];
            }
        }
        catch (System.Exception)
        {
            code = www.error;
        }

        Debug.Log("InputRoundResponseCode:" + code);

        if (code.Contains("400"))       // システムエラー
        {
            Popup.PopupMessageBox("システムエラーです。",GetGolfData);
        }
        else if (code.Contains("401") ||
            code.Contains("No authentication challenges found"))  // 認証エラー
        {
            Popup.PopupMessageBox("認証エラーです。", GetGolfData);
        }
        else if (code.Contains("404"))  // 通信エラー
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
               "通信環境の良いところで再度アクセスしてください。" + System.Environment.NewLine + "再実行します。",GetGolfData);
        }
        else if (code.Contains("405"))  // NGワード
        {
            Popup.PopupMessageBox("NGワードです。",GetGolfData);
        }
        else if (code.Contains("406"))  // データがありません
        {
            Popup.PopupMessageBox("データがありません。",GetGolfData);
        }
        else                // その他
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
              "通信環境の良いところで再度アクセスしてください。" + System.Environment.NewLine + "再実行します。", GetGolfData);
        }
    }
}
