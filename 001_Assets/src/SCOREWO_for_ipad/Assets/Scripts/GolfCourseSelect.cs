/*
 * Lets the user find a golf course by typed search or pick one from a saved history, then hands
 * the chosen row to the next scene. Search results, history rows, the displayed list and the
 * search text sit in static fields, so they survive a scene change and Start can rebuild the list
 * when the user comes back. SetSearchList picks which array to show from isHistory and rebuilds
 * the scroll list from alternating prefab rows; each row's click handler carries its row index
 * into OnClickSearchList. The static HistoryMode flag decides whether a pick goes to the
 * course-setting scene or back to the history list. On touch devices, OnGUI and Update copy the
 * device keyboard text into the search bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// ゴルフ場選択
/// </summary>
public class GolfCourseSelect : MonoBehaviour {
    /** 薄灰色ボタン.*/
    public GameObject lightGrayButton;
    /** 灰色ボタン.*/
    public GameObject grayButton;
    /** 検索時データ.*/
    private static Dictionary<string, string>[] searchData;
    /** 履歴時データ.*/
    private static Dictionary<string, string>[] historyData;
    /** 表示するリスト.*/
    private static Dictionary<string, string>[] setList;
    /** 履歴かどうか.*/
    private bool isHistory;
    /** モード.*/
    private static bool s_historyMode;
    /** テキストボックスの一時保存.*/
    private static string searchStr = string.Empty;
    /** キーボード入力値の一時保存.*/
    string inputStr = string.Empty;
    /** Unityのキーボード.*/
    private TouchScreenKeyboard searchKeyboard = null;

    /// <summary>
    /// 検索時のデータを初期化
    /// </summary>
    public static void ResetSearchData() {
        // Clears only the search results; searchStr and setList are kept, so Start may still
        // restore the search bar text, but the next SetSearchList in search mode shows an empty
        // list.
        searchData = null;
    }

    /// <summary>
    /// 利用モードのプロパティ
    /// </summary>
    /// <value>The history mode.</value>
    public static bool HistoryMode {
        get {
            return s_historyMode;
        }
        set {
            // Static so a mode set by a caller before this scene loads is still read in Start;
            // OnClickRetrun, OnClickReset and a history-mode pick all set it back to false.
            s_historyMode = value;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init() {
        // Clears the saved search text, the search results and the displayed list, so the next
        // Start takes its initial branch and shows an empty search list; historyData is left as it
        // is.
        searchStr = string.Empty;
        searchData = null;
        setList = null;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    void Start() {
        Resources.UnloadUnusedAssets();

        // Googleアナリティクス
        GoogleAnalytics.PageTracking(this, "ゴルフ場選択");

        // The search bar is restored only when both the saved text and a previous list exist; the
        // list itself is not reused, since SetSearchList reassigns setList from searchData or
        // historyData.
        if (!string.IsNullOrEmpty(searchStr) && (setList != null)) {
            Debug.Log("再設定");
            GameObject.Find("SearchBar").GetComponent<InputField>().text = searchStr;
        } else {
            // 初期化
            Debug.Log("初期化");
            // searchData is not cleared on this path, so results from an earlier search can still
            // be drawn by the SetSearchList call below.
            searchStr = string.Empty;
            setList = null;
        }
        // isHistory is read only after the coroutine's first yield, by which point it is false, so
        // search results are shown.
        StartCoroutine(SetSearchList());

        // キャンバスの位置を固定
        GameObject.Find("SearchCanvas").GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
        GameObject.Find("SearchCanvas").GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
        GameObject.Find("SearchCanvas").GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        GameObject.Find("SearchCanvas").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        // Sibling index 0 makes the canvas render first among its siblings, so later siblings draw
        // over it.
        GameObject.Find("SearchCanvas").transform.SetAsFirstSibling();

        // キャンバスの状態を初期化
        isHistory = false;

        // 履歴モードでないならリセットを非表示
        if (!s_historyMode) {
            // Outside history mode the reset button is deactivated; GameObject.Find skips inactive
            // objects, so it cannot be found again in this scene.
            GameObject.Find("GolfCourseReset_Button").SetActive(false);
        }
    }

    /// <summary>
    /// 戻るをクリック.
    /// </summary>
    public void OnClickRetrun() {
        // Saves the search text so Start can restore it when this scene loads again; if the search
        // bar cannot be read, the previous value is kept.
        try {
            // 検索用語を退避
            searchStr = GameObject.Find("SearchBar").GetComponent<InputField>().text;
        } catch (Exception) {
        }

        if (!s_historyMode) {
            // Outside history mode the return target depends on round status: simulation goes back
            // to its start scene, anything else to round creation.
            if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
                // シミュレーション開始へ復帰
                Shutter.BackPrevScene("SimulationStart");
            } else {
                // ラウンド作成へ復帰
                Shutter.BackPrevScene("RoundCreate");
            }
        } else {
            // Clearing the flag means the next load of this scene starts in normal selection mode.
            s_historyMode = false;
            // 履歴一覧へ復帰
            Shutter.BackPrevScene("HistoryList");
        }
    }

    /// <summary>
    /// リセットをクリック
    /// </summary>
    public void OnClickReset() {
        s_historyMode = false;
        // Reset leaves history mode and sends the history list an id of "0" with an all-courses
        // label instead of a chosen course.
        HistoryList.strLinksId = "0";
        HistoryList.strLinksName = "ゴルフ場全コース";
        Shutter.GoNextScene("HistoryList");
    }

    /// <summary>
    /// 検索をクリック
    /// </summary>
    public void OnClickSearch() {
        Popup.StartIndicator();
        string strSearch = string.Empty;
        try {
            strSearch = GameObject.Find("SearchBar").GetComponent<InputField>().text;
        } catch (Exception) {
            strSearch = string.Empty;
        }

        if (string.IsNullOrEmpty(strSearch)) {
            // 未入力
            Popup.PopupMessageBox("検索語句が空です。" + System.Environment.NewLine + "語句を入力して検索ボタンを押してください。", null);
            return;
        }
        // Started by name, so the string travels as the coroutine's single object argument, which
        // Search converts back with ToString.
        StartCoroutine("Search", strSearch);
    }

    /// <summary>
    /// 検索
    /// </summary>
    /// <param name="str">String.</param>
    IEnumerator Search(object str) {
        // Yields one frame before the database call, which lets the indicator started in
        // OnClickSearch be drawn first.
        yield return null;
        var strSearch = str.ToString();
        Debug.Log("検索文字列:" + strSearch);
        // Overwrites the static results, so they stay available to Start and the search tab after
        // the scene is left.
        searchData = DBUtil.GetGolfCourseSearch(strSearch);
        // Zero results only remove the rows; SetSearchList is not run, so setList still holds the
        // previous list.
        if (searchData.Length == 0) {
            // 検索結果0
            // リストをクリア
            foreach (Transform child in GameObject.Find("Scroll_List").transform) {
                Destroy(child.gameObject);
            }

            Popup.PopupMessageBox("検索結果が0件です。" + System.Environment.NewLine + "検索ワードを変更して再度検索してください。", null);
        } else if (searchData.Length >= 100) {
            // 100 or more results are still all shown; because of the yield, the list is built
            // before the message asks the user to narrow the search.
            yield return StartCoroutine(SetSearchList());
            Popup.PopupMessageBox("検索結果が100件以上です。" + System.Environment.NewLine + "検索ワードを変更して再度検索してください。", null);
        } else {
            yield return StartCoroutine(SetSearchList());
            Popup.StopIndicator();
        }
    }

    /// <summary>
    /// 検索結果と履歴結果のタブ切り替え
    /// </summary>
    public void OnClickSearchTab() {
        // The tab buttons swap sibling indices so the selected tab comes later in the hierarchy
        // and draws on top; if the search tab is already later, nothing moves.
        int searchButtonPriority = GameObject.Find("SearchButton").transform.GetSiblingIndex();
        int histButtonPriority = GameObject.Find("HistButton").transform.GetSiblingIndex();
        if (searchButtonPriority < histButtonPriority) {
            GameObject.Find("SearchButton").transform.SetSiblingIndex(histButtonPriority);
            GameObject.Find("HistButton").transform.SetSiblingIndex(searchButtonPriority);
        }

        // キャンパスの表示
        GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SearchCanvas").gameObject.SetActive(true);

        // Search mode makes SetSearchList show searchData, which gives an empty list while it is
        // null.
        isHistory = false;
        StartCoroutine(SetSearchList());
    }

    /// <summary>
    /// 検索結果と履歴結果のタブ切り替え
    /// </summary>
    public void OnClickHistoryTab() {
        int searchButtonPriority = GameObject.Find("SearchButton").transform.GetSiblingIndex();
        int histButtonPriority = GameObject.Find("HistButton").transform.GetSiblingIndex();
        // Mirror of OnClickSearchTab: the history button is moved after the search button only
        // when it is currently before it.
        if (searchButtonPriority > histButtonPriority) {
            GameObject.Find("SearchButton").transform.SetSiblingIndex(histButtonPriority);
            GameObject.Find("HistButton").transform.SetSiblingIndex(searchButtonPriority);
        }

        // キャンパスの非表示
        GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SearchCanvas").gameObject.SetActive(false);

        // リストをクリア
        foreach (Transform child in GameObject.Find("Scroll_List").transform) {
            Destroy(child.gameObject);
        }

        // History is a JSON array of objects kept in PlayerPrefs under this key; with nothing
        // saved, the method returns after clearing the rows and leaves isHistory and historyData
        // unchanged.
        string strHistory = PlayerPrefs.GetString("golfCourseSelectData", string.Empty);
        if (string.IsNullOrEmpty(strHistory)) {
            return;
        }

        // Each parsed object's values are converted with ToString (a number 12 becomes "12"), so
        // history rows have the same string-to-string shape as search rows.
        var groupList = Json.Deserialize(strHistory) as List<object>;

        var getDataList = new List<Dictionary<string, string>>();

        foreach (var group in groupList) {
            var hashtable = new Dictionary<string, string>();

            var items = group as Dictionary<string, object>;
            foreach (string key in items.Keys) {
                hashtable[key] = items[key].ToString();
            }

            getDataList.Add(hashtable);
        }

        // Replaces the previous history snapshot; like searchData, it is static.
        historyData = getDataList.ToArray();

        isHistory = true;
        StartCoroutine(SetSearchList());
    }

    /// <summary>
    /// リストをクリック
    /// </summary>
    public void OnClickSearchList(int index) {
        try {
            // 検索用語を退避
            searchStr = GameObject.Find("SearchBar").GetComponent<InputField>().text;
        } catch (Exception) {
        }

        // index comes from SetListener and matches the row's position in setList when the rows
        // were built.
        foreach (var key in setList[index].Keys) {
            Debug.Log("[SearchClick]:" + key + " -> " + setList[index][key]);
        }

        // Outside history mode the selection goes to the course-setting scene through its static
        // setters, including the whole row, which is saved there only on confirm.
        if (!s_historyMode) {
            // [ゴルフ場設定]へ
            GolfCourseSet.GolfCourseID = setList[index]["golf_course_id"].ToString();
            GolfCourseSet.MapAddress = setList[index]["golf_course_address"].ToString();
            GolfCourseSet.TelNumber = setList[index]["golf_course_number"].ToString();
            GolfCourseSet.GolfCourseName = setList[index]["golf_course_name"].ToString();
            GolfCourseSet.SelectGolfCourseData = setList[index];
            Shutter.GoNextScene("GolfCourseSet");
        } else {
            // 履歴モード
            s_historyMode = false;
            // 履歴一覧へ
            HistoryList.strLinksId = setList[index]["golf_course_id"].ToString();
            HistoryList.strLinksName = setList[index]["golf_course_name"].ToString();
            // In history mode the pick is saved as a selection right away, before going to the
            // history list.
            Util.SaveGolfCourseSelectData(setList[index]);
            Shutter.GoNextScene("HistoryList");
        }
    }

    /// <summary>
    /// 検索又は履歴のリストを設定
    /// </summary>
    IEnumerator SetSearchList() {
        // The indicator is stopped at both exits below.
        Popup.StartIndicator();

        // scrollRectを折りたたむ
        RectTransform scrollRectTrans = GameObject.Find("Scroll_List").GetComponent<RectTransform>();
        Vector2 v = GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta;
        // Collapses the content to zero height before the old rows are removed; Destroy takes
        // effect at the end of the frame, so the one-frame yield below lets the old rows go before
        // new ones are added.
        scrollRectTrans.sizeDelta = new Vector2(v.x, 0);

        // リストをクリア
        foreach (Transform child in GameObject.Find("Scroll_List").transform) {
            Destroy(child.gameObject);
        }

        yield return null;

        // セットするリスト
        if (isHistory) {
            // 履歴
            setList = historyData;
        } else {
            // 検索
            setList = searchData;
        }

        float height = 0;
        Transform listTransform = GameObject.Find("Scroll_List").transform;

        // With no data, for example before any search, the list is left empty with zero height.
        if (setList == null) {
            GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);
            Popup.StopIndicator();
            yield break;
        }

        for (int i = 0; i < setList.Length; i++) {
            GameObject button;
            // Even indices use the light gray prefab and odd ones the gray one, so the rows
            // alternate.
            if (i%2==0) {
                button = Instantiate(lightGrayButton) as GameObject;
            } else {
                button = Instantiate(grayButton) as GameObject;
            }

            // Rows stack downward: height starts at 0 and drops by each row's height, so rows 80
            // high sit at y = 0, -80 and -160, and three rows leave height at -240.
            button.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height);
            button.transform.SetParent(listTransform, false);
            button.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(setList[i]["golf_course_name"], button.transform.FindChild("GolfCourseText"));
            button.transform.FindChild("AddressText").GetComponent<Text>().text = Util.FitString(setList[i]["golf_course_address"], button.transform.FindChild("AddressText"));
            height -= button.transform.GetComponent<RectTransform>().sizeDelta.y;
            // The font is chosen after the text is set, because FontChecker is given the Text
            // component that holds it.
            button.transform.FindChild("GolfCourseText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("GolfCourseText").GetComponent<Text>());
            button.transform.FindChild("AddressText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("AddressText").GetComponent<Text>());
            // SetListener copies i, so each row's click passes its own index.
            yield return StartCoroutine(SetListener(button, i));
        }

        // 高さ調整
        GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, -height);

        // The content height was just set to -height, the sum of all row heights, so the scroll
        // area fits the rows.
        Popup.StopIndicator();
    }

    /// <summary>
    /// リストに各々のリスナー設定
    /// </summary>
    /// <param name="button">Button.</param>
    private IEnumerator SetListener(GameObject button, int i) {
        // A local copy of the loop index gives each lambda its own value; the coroutine ends at
        // once and only attaches the listener.
        int setIndex = i;
        button.transform.GetComponent<Button>().onClick.AddListener(() => { OnClickSearchList(setIndex); });
        yield break;
    }

    /// <summary>
    /// 入力値を制限をして、表示させる
    /// </summary>
    /// <param name="str">String.</param>
    public void OnChangeString(string str) {
        // Ignores the argument and rereads the search bar, passes the text through
        // Util.CheckInputString, and writes the result back.
        string strTarget = GameObject.Find("SearchBar").GetComponent<InputField>().text;
        strTarget = Util.CheckInputString(strTarget);
        GameObject.Find("SearchBar").GetComponent<InputField>().text = strTarget;
    }

    /// <summary>
    /// キーボードが表示されてる時のみ
    /// </summary>
    void Update() {
        // While the device keyboard is open, the search bar and searchStr are kept equal to the
        // text captured in OnGUI, with the caret moved to the end.
        if ((null != searchKeyboard) && (TouchScreenKeyboard.visible == true)) {
            try {
                GameObject.Find("SearchBar").GetComponent<InputField>().text = this.inputStr;
                GameObject.Find("SearchBar").GetComponent<InputField>().MoveTextEnd(true);
            } catch (Exception) {
            }
            searchStr = inputStr;
        }
    }

    /// <summary>
    /// キーボード呼び出し
    /// </summary>
    public void OnClickSearchInput() {
        try {
            // The keyboard opens with the current search bar text; while searchKeyboard is
            // non-null, OnGUI and Update keep the bar in sync with it, and OnGUI drops it once the
            // keyboard reports done.
            searchKeyboard = TouchScreenKeyboard.Open(GameObject.Find("SearchBar").GetComponent<InputField>().text, TouchScreenKeyboardType.Default);
        } catch (Exception) {
        }
    }

    /// <summary>
    /// OnGUIはシーン上に表示されるGUIが1回描画されるたびに複数回呼び出される
    /// </summary>
    void OnGUI() {
        // Copies the keyboard text into inputStr on every GUI call; any exception is swallowed, so
        // syncing simply skips that call.
        try {
            // キーボードのチェック
            if (null != searchKeyboard) {
                // キーボードのデータを変数に格納
                this.inputStr = searchKeyboard.text;

                // 入力値にフォーマットがあるかどうか
                if ((TouchScreenKeyboard.visible == true) && GameObject.Find("SearchBar").GetComponent<InputField>().text != this.inputStr) {
                    // Checked only when the text differs from the bar, and written back into the
                    // keyboard only when the check changed it, so the user sees the filtered text.
                    this.inputStr = Util.CheckInputString(inputStr);
                    if (this.inputStr != searchKeyboard.text) {
                        searchKeyboard.text = this.inputStr;
                    }
                }

                // OKかどうかチェック
                if (searchKeyboard.done)
                    searchKeyboard = null;
            }
        } catch (Exception) {
        }
    }
}
