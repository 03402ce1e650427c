/*
 * Fetches one round's details from the server, shows them as a generated scrolling list, and runs
 * the chain of requests that starts the round. Start and OnClickUpdate call API.GetRound with the
 * static SendData. GetRoundSuccess keeps the response, copies its fields into the static RoundData
 * and GolfCourseData holders through GetInfoColumn, and then builds the list through
 * SetInfoColumn. Starting a round runs StartRoundJson, then GetScoreJson, then GetGolfData, and
 * each success handler sends the next request, so each one depends on RoundData fields written by
 * the handlers before it. Fail handles failures for the first three requests, and the isGetRound
 * flag tells it whether the failed call was the round fetch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// The static fields outlive the scene, so the caller has to set SendData and PrevScene before this
/// scene loads. Start reads both at once, and later handlers read compe_seq, group_id and event_seq
/// from SendData.
/// </summary>
public class RoundInfo : MonoBehaviour
{
    /// <summary>プレイヤーの最大人数</summary>
    private const int PLAYER_MAX = 4;
    /// <summary>ホールの最大数</summary>
    private const int HOLE_MAX   = 18;
    //RoundInfoData
    private static Dictionary<string, object> searchData;
    /// <summary>
    /// 検索用データ
    /// </summary>
    public static Dictionary<string, object> SearchData
    {
        set
        {
            searchData = value;
        }
    }
    /// <summary>
    /// This is the request body for API.GetRound, and it is reused to build the start-round and
    /// score requests. No code checks for missing keys, so compe_seq, group_id and event_seq must
    /// be present, because GetInfoColumn, RoundStart, RoundStartSuccess and StartRequest call
    /// ToString on them directly.
    /// </summary>
    private static IDictionary s_sendData;
    /// <summary>
    /// 送信用データ
    /// </summary>
    public static IDictionary SendData
    {
        set
        {
            s_sendData = value;
        }
    }
    //パネルとテキストのプレハブ.
    public GameObject separatePanelPrefub;
    /// <summary>
    /// SetInfoColumn clones these templates for every row below the info text. The height in each
    /// clone's own sizeDelta drives the stacking arithmetic, and most rows keep the prefab's
    /// anchoredPosition x.
    /// </summary>
    public GameObject headerTextPrefub;
    public GameObject contentTextPrefub;


    //ルート情報.
    private Dictionary<string, object> m_RoundData;

    //遷移経緯を判定する用.
    private static string prevScene = string.Empty;
    /// <summary>遷移経緯を設定するシーンのセッタ</summary>
    public static string PrevScene
    {
        // The field is static, so the value set by the previous scene is still there when Start
        // runs; OnClickReturn clears it when going back to RoundScore.
        set 
        {
            prevScene = value;
        }
    }

    //ルート情報アプデごとにリストの一番下にラウンド情報見れるよメッセージを表示させることが出る.
    //初回のみ出ればいいのでそのフラグ用メンバ変数.
    private static bool viewMessageFlg;

    //アプデ管理フラグと通信中フラグ.
    private bool isGetRound = false;
    /// <summary>
    /// isGetRound is raised just before each GetRound request and cleared by GetRoundSuccess or
    /// Fail, whichever answers. updateFlg becomes true once the fixed rows have been moved down for
    /// a two-line course name, so a later refresh does not move them a second time.
    /// </summary>
    private bool updateFlg  = false;

    //グリーンID.
    private string greenID  = "1";

    /// <summary>ラウンドルールのメール文章表示ボタンのセッタ</summary>
    public static bool ViewMessageFlg
    {
        set
        {
            viewMessageFlg = value;
        }
    }

    /// <summary>
    /// 起動処理
    /// </summary>
    private void Start()
    {
        // Only the exact value RoundScore selects this branch. Any other value, including the
        // empty default, takes the branch that shows Next and a TOP return label.
        if (prevScene == "RoundScore") {

            //BackFrame_Nabigeshonの次へボタンをを見えなくする.
            GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Next_Button").gameObject.SetActive(false);

            //戻るボタンのテキストをラウンド再開に変更する.
            GameObject.Find("Return_Button").transform.FindChild("Text").GetComponent<Text>().text = "ラウンド再開";

            //履歴表示なら.
            if (RoundData.Status == RoundData.ROUND_STATUS.HISTORY) {

                // In history mode the edit text and the mail button are hidden, and the return
                // label is set again, overriding the label assigned just above.
                GameObject.Find("EditText").GetComponent<Text>().enabled = false;
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Mail_Button").gameObject.SetActive(false);
                GameObject.Find("Return_Button").transform.FindChild("Text").GetComponent<Text>().text = "戻る";

            //ラウンド中なら.
            }else {

                // During a live round the same three controls are set to their visible state
                // explicitly, rather than left to whatever state the scene objects start in.
                GameObject.Find("EditText").GetComponent<Text>().enabled = true;
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Mail_Button").gameObject.SetActive(true);
                GameObject.Find("Return_Button").transform.FindChild("Text").GetComponent<Text>().text = "ラウンド再開";

            }

        //新規登録直後なら.
        }else {

            //BackFrame_Nabigeshonの次へボタンをを見えるようにする.
            GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Next_Button").gameObject.SetActive(true);

            //戻るボタンのテキストをTOPへ戻るに変更する.
            GameObject.Find("Return_Button").transform.FindChild("Text").GetComponent<Text>().text = "TOPへ戻る";

            // Next stays disabled until GetRoundSuccess enables it, so the user cannot go on
            // before the round data has been stored. GameObject.Find only returns active objects,
            // which is why this lookup comes after the SetActive(true) above.
            GameObject.Find("Next_Button").GetComponent<Button>().interactable = false;

        }

        try {

            // The mail button stays disabled until GetRoundSuccess has assigned m_RoundData, which
            // OnClickSendMail reads without a null check.
            GameObject.Find("Mail_Button").GetComponent<Button>().interactable = false;

        }catch (System.Exception e) {
            //何もしない.
            //初回登録だとメールボタンないからExceptionおきる.
        }

        (GameObject.Find("Scroll_List")).GetComponent<RectTransform>().sizeDelta = new Vector2((GameObject.Find("Scroll_List")).GetComponent<RectTransform>().sizeDelta.x, 0);

        // The indicator is stopped at the end of GetRoundSuccess, after the list has been built.
        Popup.StartIndicator();

        // The flag is raised before the request goes out, so the handler that answers knows this
        // call was a round fetch.
        isGetRound = true;
        // Maintenance, NetworkDisable and Timeout only show a message box. A successful response
        // goes to GetRoundSuccess and an HTTP-level failure goes to Fail.
        API.GetRound(this, s_sendData, Maintenance, NetworkDisable, Timeout, GetRoundSuccess, Fail);

    }

    //ルートをセットする.
    private void SetInfoColumn(Dictionary<string, object> roundData)
    {

        // Rebuilds the whole info view from one GetRound response. It fills the fixed text fields,
        // sizes the info block to its text, regenerates the group rows under DeleteObject, and
        // finally sets the scroll content height. Every key is read through the indexer and
        // ToString with no checks, so each one must be present.
        GameObject.Find("GolfCourseText").GetComponent<Text>().text = DBUtil.GetGolfCourseName(roundData["golf_course_id"].ToString());//ゴルフ場名.
        Vector2 textSize = GameObject.Find("GolfCourseText").GetComponent<RectTransform>().sizeDelta;

        bool isMultiStringFlag = false;
        // sub is how far everything below the course name moves when the name wraps: the preferred
        // height minus a fixed 40. For example, a preferred height of 86 gives sub = 46, and the
        // name box itself grows to 86 high.
        float sub = 0;
        //ゴルフ場名の文字が枠外の場合.

        if (GameObject.Find("GolfCourseText").GetComponent<Text>().preferredWidth > textSize.x) {

            //2行になった時に下げる量.
            sub = GameObject.Find("GolfCourseText").GetComponent<Text>().preferredHeight - 40;

            //大きさを変える.
            textSize.y = GameObject.Find("GolfCourseText").GetComponent<Text>().preferredHeight;
            // The flag only controls the one-time move further down; the resized name box keeps
            // its new size on later refreshes.
            isMultiStringFlag = true;

            //大きさ変更.
            GameObject.Find("GolfCourseText").GetComponent<RectTransform>().sizeDelta = textSize;

        }

        string eventCode = string.Empty;
        // Inserts a space before the characters at index 2 and 6, so a code ABCDEFGHIJ is shown as
        // AB CDEF GHIJ. A code shorter than three characters gets no space. The mail body uses the
        // raw code without spaces.
        for (int idx = 0; idx < roundData["event_code"].ToString().Length; ++idx) {
            if (idx == 2 || idx == 6) {
                eventCode += " ";
            }
            eventCode += roundData["event_code"].ToString()[idx];

        }

        GameObject.Find("EventCodeText").GetComponent<Text>().text = eventCode;//イベントコード.

        GameObject.Find("EventPassText").GetComponent<Text>().text = roundData["event_pass"].ToString();//イベントパスワード.
        // The raw password, event name, play date and info also go into the static RoundData
        // holder. Only the displayed name and creator text pass through Util.FitString.
        RoundData.RoundPass = roundData["event_pass"].ToString();

        GameObject.Find("EventNameText").GetComponent<Text>().text = Util.FitString(roundData["event_name"].ToString(), GameObject.Find("EventNameText").transform);//イベント名.
        RoundData.RoundName = roundData["event_name"].ToString();

        GameObject.Find("PlayDateText").GetComponent<Text>().text = roundData["play_date"].ToString();//プレイ日.
        RoundData.PlayDate = roundData["play_date"].ToString();

        GameObject.Find("CreateText").GetComponent<Text>().text = Util.FitString(roundData["mk_mem_name"].ToString(), GameObject.Find("CreateText").transform);//作成者.

        // This block runs at most once per component instance, because updateFlg stays true
        // afterwards. If a later response has a shorter course name, the rows keep their moved
        // positions.
        if (isMultiStringFlag && !updateFlg) {

            //位置修正.
            Vector2 position = GameObject.Find("GolfCourseSeparatePanel").GetComponent<RectTransform>().anchoredPosition;
            // Every fixed element from the course separator down to InfoHeaderText moves down by
            // sub. InfoText is then placed relative to InfoHeaderText, so it follows without its
            // own adjustment.
            position.y -= sub;
            GameObject.Find("GolfCourseSeparatePanel").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventCodeText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventCodeText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventCodeHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventCodeHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventPassText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventPassText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventPassHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventPassHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventNameText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventNameText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("EventNameHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("EventNameHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("PlayDateText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("PlayDateText").GetComponent<RectTransform>().anchoredPosition = position;
            
            position = GameObject.Find("PlayDateHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("PlayDateHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("CreateText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("CreateText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("CreateHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("CreateHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("SeparatePanel").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("SeparatePanel").GetComponent<RectTransform>().anchoredPosition = position;

            position = GameObject.Find("InfoHeaderText").GetComponent<RectTransform>().anchoredPosition;
            position.y -= sub;
            GameObject.Find("InfoHeaderText").GetComponent<RectTransform>().anchoredPosition = position;

            updateFlg = true;
        }

        GameObject.Find("InfoText").GetComponent<Text>().text = roundData["info"].ToString();//お知らせ.
        RoundData.Info = roundData["info"].ToString();
        // InfoText is sized to its preferred height and centred just below InfoHeaderText, using y
        // = headerY - headerHeight/2 - infoHeight/2. With the header at -500, a header height of
        // 40 and a preferred height of 60, the centre lands at -500 - 20 - 30 = -550.
        float subValue = GameObject.Find("InfoText").GetComponent<Text>().preferredHeight;
        RectTransform infoRect = GameObject.Find("InfoText").GetComponent<RectTransform>();
        infoRect.anchoredPosition = new Vector2(GameObject.Find("InfoText").GetComponent<RectTransform>().anchoredPosition.x, GameObject.Find("InfoHeaderText").GetComponent<RectTransform>().anchoredPosition.y - GameObject.Find("InfoHeaderText").GetComponent<RectTransform>().sizeDelta.y / 2.0f - subValue / 2.0f);
        GameObject.Find("InfoText").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("InfoText").GetComponent<RectTransform>().sizeDelta.x, subValue);

        //あらかじめつくっていたSeparatePanelと子供たちを一旦Destroyする.
        Transform destroyParent = GameObject.Find("DeleteObject").transform;
        // Removes the rows generated by the previous call. Destroy takes effect at the end of the
        // frame, and the new clones are only parented after this loop has finished.
        foreach (Transform tran in destroyParent) {
            Destroy(tran.gameObject);
        }

        //項目ごとの区切り.
        GameObject separatePanel = Instantiate(separatePanelPrefub) as GameObject;
        // SetParent with worldPositionStays false keeps the prefab's local layout values, so the
        // anchoredPosition assigned next is relative to DeleteObject.
        separatePanel.transform.SetParent(destroyParent, false);
        Vector2 obj1Position = GameObject.Find("InfoText").GetComponent<RectTransform>().anchoredPosition;
        Vector2 obj1Size = GameObject.Find("InfoText").GetComponent<RectTransform>().sizeDelta;
        // Every generated row uses the same stacking rule: centreY = previousCentreY -
        // previousHeight/2 - ownHeight/2, which puts its top edge on the previous row's bottom
        // edge. With InfoText centred at -550 and 60 high, and a separator 4 high, the separator
        // centre is -550 - 30 - 2 = -582.
        separatePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(obj1Position.x, obj1Position.y - obj1Size.y / 2.0f - separatePanel.GetComponent<RectTransform>().sizeDelta.y / 2.0f);

        //グループ情報ヘッダーをつくる.
        GameObject groupInfoHeaderText = Instantiate(headerTextPrefub) as GameObject;
        groupInfoHeaderText.transform.SetParent(destroyParent, false);
        Vector2 obj2Position = separatePanel.GetComponent<RectTransform>().anchoredPosition;
        Vector2 obj2Size = separatePanel.GetComponent<RectTransform>().sizeDelta;
        groupInfoHeaderText.GetComponent<RectTransform>().anchoredPosition = new Vector2(obj2Position.x, obj2Position.y - obj2Size.y / 2.0f - groupInfoHeaderText.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
        groupInfoHeaderText.GetComponent<Text>().font = FontChecker.ReturnMatchFont(groupInfoHeaderText.GetComponent<Text>());

        // With an empty group list, the header is hidden but keeps its computed position, and the
        // loop below runs zero times.
        List<object> groupList = roundData["group_list"] as List<object>;

        //組情報なかったら、ヘッダーごと消しちゃう.
        if (groupList.Count == 0) {
            groupInfoHeaderText.SetActive(false);
        }

        // These carry the bottom row of each group into the next group's separator. scrollSize is
        // overwritten per group, so the last group decides the list height.
        Vector2 prevObjPosition = groupInfoHeaderText.GetComponent<RectTransform>().anchoredPosition;
        Vector2 prevObjSize     = groupInfoHeaderText.GetComponent<RectTransform>().sizeDelta;
        float scrollSize        = 0.0f;

        //組の数だけ追加していく.
        for (int idx = 0; idx < groupList.Count; ++idx) {

            // Each group produces, in order: a separator, play date, OUT course, IN course, start
            // hole, the member header, and one row per member.
            Dictionary<string, object> groupData = groupList[idx] as Dictionary<string, object>;

            //区切り線.
            GameObject separatePanel2 = Instantiate(separatePanelPrefub) as GameObject;
            separatePanel2.transform.SetParent(destroyParent, false);
            Vector2 separatePanel2Position = prevObjPosition;
            Vector2 separatePanel2Size     = prevObjSize;
            // Only the y of this separator comes from the previous row; its x stays at the prefab
            // value, whereas the first separator copies InfoText's x.
            separatePanel2.GetComponent<RectTransform>().anchoredPosition = new Vector2(separatePanel2.GetComponent<RectTransform>().anchoredPosition.x, separatePanel2Position.y - separatePanel2Size.y / 2.0f - separatePanel2.GetComponent<RectTransform>().sizeDelta.y / 2.0f);

            GameObject playDateHeader = Instantiate(headerTextPrefub) as GameObject;
            GameObject playDateContent = Instantiate(contentTextPrefub) as GameObject;
            playDateHeader.transform.SetParent(destroyParent, false);
            playDateContent.transform.SetParent(destroyParent, false);
            Vector2 separateObjPosition = separatePanel2.GetComponent<RectTransform>().anchoredPosition;
            Vector2 separateObjSize     = separatePanel2.GetComponent<RectTransform>().sizeDelta;
            playDateHeader.GetComponent<RectTransform>().anchoredPosition  = new Vector2(playDateHeader.GetComponent<RectTransform>().anchoredPosition.x,  separateObjPosition.y - separateObjSize.y / 2.0f - playDateHeader.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            // The header and content cells are both stacked from the same previous row, so they
            // share a y and sit on one line. Only the header's height feeds the next row.
            playDateContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(playDateContent.GetComponent<RectTransform>().anchoredPosition.x, separateObjPosition.y - separateObjSize.y / 2.0f - playDateContent.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            playDateHeader.GetComponent<Text>().text  = "プレイ日";
            playDateContent.GetComponent<Text>().text = groupData["play_date"].ToString();
            playDateHeader.GetComponent<Text>().font  = FontChecker.ReturnMatchFont(playDateHeader.GetComponent<Text>());
            playDateContent.GetComponent<Text>().font = FontChecker.ReturnMatchFont(playDateContent.GetComponent<Text>());

            GameObject outHeader = Instantiate(headerTextPrefub) as GameObject;
            GameObject outContent = Instantiate(contentTextPrefub) as GameObject;
            outHeader.transform.SetParent(destroyParent, false);
            outContent.transform.SetParent(destroyParent, false);
            Vector2 outHeaderPosition = playDateHeader.GetComponent<RectTransform>().anchoredPosition;
            Vector2 outHeaderSize     = playDateHeader.GetComponent<RectTransform>().sizeDelta;
            outHeader.GetComponent<RectTransform>().anchoredPosition  = new Vector2(outHeader.GetComponent<RectTransform>().anchoredPosition.x,  outHeaderPosition.y - outHeaderSize.y / 2.0f - outHeader.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            outContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(outContent.GetComponent<RectTransform>().anchoredPosition.x, outHeaderPosition.y - outHeaderSize.y / 2.0f - outContent.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            outHeader.GetComponent<Text>().text = "OUTコース";
            try {
                // If the course name lookup fails, the exception is swallowed and the content cell
                // keeps the prefab's text. The IN course below works the same way.
                outContent.GetComponent<Text>().text = DBUtil.GetCourseName(roundData["golf_course_id"].ToString(), groupData["out_course_id"].ToString());
            }catch (System.Exception e) {
                //何もしない.
            }
            outHeader.GetComponent<Text>().font  = FontChecker.ReturnMatchFont(outHeader.GetComponent<Text>());
            outContent.GetComponent<Text>().font = FontChecker.ReturnMatchFont(outContent.GetComponent<Text>());

            GameObject inHeader = Instantiate(headerTextPrefub) as GameObject;
            GameObject inContent = Instantiate(contentTextPrefub) as GameObject;
            inHeader.transform.SetParent(destroyParent, false);
            inContent.transform.SetParent(destroyParent, false);
            Vector2 inHeaderPosition = outHeader.GetComponent<RectTransform>().anchoredPosition;
            Vector2 inHeaderSize     = outHeader.GetComponent<RectTransform>().sizeDelta;
            inHeader.GetComponent<RectTransform>().anchoredPosition = new Vector2(inHeader.GetComponent<RectTransform>().anchoredPosition.x, inHeaderPosition.y - inHeaderSize.y / 2.0f - inHeader.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            inContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(inContent.GetComponent<RectTransform>().anchoredPosition.x, inHeaderPosition.y - inHeaderSize.y / 2.0f - inContent.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            inHeader.GetComponent<Text>().text = "INコース";
            try {
                inContent.GetComponent<Text>().text = DBUtil.GetCourseName(roundData["golf_course_id"].ToString(), groupData["in_course_id"].ToString());
            }catch (System.Exception e) {
                //何もしない.
            }
            inHeader.GetComponent<Text>().font  = FontChecker.ReturnMatchFont(inHeader.GetComponent<Text>());
            inContent.GetComponent<Text>().font = FontChecker.ReturnMatchFont(inContent.GetComponent<Text>());

            GameObject startHoleHeader = Instantiate(headerTextPrefub) as GameObject;
            GameObject startHoleContent = Instantiate(contentTextPrefub) as GameObject;
            startHoleHeader.transform.SetParent(destroyParent, false);
            startHoleContent.transform.SetParent(destroyParent, false);
            Vector2 startHoleHeaderPosition = inHeader.GetComponent<RectTransform>().anchoredPosition;
            Vector2 startHoleHeaderSize     = inHeader.GetComponent<RectTransform>().sizeDelta;
            startHoleHeader.GetComponent<RectTransform>().anchoredPosition  = new Vector2(startHoleHeader.GetComponent<RectTransform>().anchoredPosition.x,  startHoleHeaderPosition.y - startHoleHeaderSize.y / 2.0f - startHoleHeader.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            startHoleContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(startHoleContent.GetComponent<RectTransform>().anchoredPosition.x, startHoleHeaderPosition.y - startHoleHeaderSize.y / 2.0f - startHoleContent.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            startHoleHeader.GetComponent<Text>().text  = "スタートホール";
            // Shows the group's start_hole exactly as received, followed by the hole suffix, with
            // no conversion.
            startHoleContent.GetComponent<Text>().text = groupData["start_hole"].ToString() + "ホール";
            startHoleHeader.GetComponent<Text>().font  = FontChecker.ReturnMatchFont(startHoleHeader.GetComponent<Text>());
            startHoleContent.GetComponent<Text>().font = FontChecker.ReturnMatchFont(startHoleContent.GetComponent<Text>());

            GameObject memberHeader = Instantiate(headerTextPrefub) as GameObject;
            memberHeader.transform.SetParent(destroyParent, false);
            Vector2 memberHeaderPosition = startHoleHeader.GetComponent<RectTransform>().anchoredPosition;
            Vector2 memberHeaderSize     = startHoleHeader.GetComponent<RectTransform>().sizeDelta;
            memberHeader.GetComponent<RectTransform>().anchoredPosition = new Vector2(memberHeader.GetComponent<RectTransform>().anchoredPosition.x, memberHeaderPosition.y - memberHeaderSize.y / 2.0f - memberHeader.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
            memberHeader.GetComponent<Text>().text = "ラウンドメンバー";
            memberHeader.GetComponent<Text>().font = FontChecker.ReturnMatchFont(memberHeader.GetComponent<Text>());

            // members

            Vector2 prevMemberPosition = memberHeaderPosition;
            // Member stacking starts from the start-hole row, not from memberHeader, so the first
            // name lands at memberHeader's own y, beside it like the other content cells. Each
            // later name goes below the previous one. With no members, prevMember stays at the
            // start-hole row.
            Vector2 prevMemberSize     = memberHeaderSize;

            List<object> memberList = groupData["member_list"] as List<object>;

            for (int memIdx = 0; memIdx < memberList.Count; ++memIdx) {

                Dictionary<string, object> memberData = memberList[memIdx] as Dictionary<string, object>;

                GameObject member = Instantiate(contentTextPrefub) as GameObject;
                member.transform.SetParent(destroyParent, false);
                member.GetComponent<RectTransform>().anchoredPosition = new Vector2(member.GetComponent<RectTransform>().anchoredPosition.x, prevMemberPosition.y - prevMemberSize.y / 2.0f - member.GetComponent<RectTransform>().sizeDelta.y / 2.0f);
                member.GetComponent<Text>().text = Util.FitString(memberData["mem_name"].ToString(), member.transform);
                member.GetComponent<Text>().font = FontChecker.ReturnMatchFont(member.GetComponent<Text>());

                prevMemberPosition = member.GetComponent<RectTransform>().anchoredPosition;
                prevMemberSize     = member.GetComponent<RectTransform>().sizeDelta;
            }

            // The x comes from memberHeader, but the next separator only uses this y and this
            // height, both taken from the last member row.
            prevObjPosition = new Vector2(memberHeader.GetComponent<RectTransform>().anchoredPosition.x, prevMemberPosition.y);
            prevObjSize     = prevMemberSize;

            // This is the distance from the list origin down to the bottom edge of the last row,
            // -y + height/2. A last member centred at -900 and 40 high gives 920.
            scrollSize      = -prevObjPosition.y + prevObjSize.y / 2.0f;

        }

        // With no groups, the height is measured to the bottom of the hidden group header. The
        // content height set below is never smaller than Scroll_Image's height, so short lists
        // still fill the viewport.
        if (groupList.Count == 0) {
            scrollSize = -prevObjPosition.y + prevObjSize.y / 2.0f;
        }

        (GameObject.Find("Scroll_List")).GetComponent<RectTransform>().sizeDelta = new Vector2((GameObject.Find("Scroll_List")).GetComponent<RectTransform>().sizeDelta.x, Mathf.Max((GameObject.Find("Scroll_Image")).GetComponent<RectTransform>().sizeDelta.y, scrollSize));

    }

    /// <summary>
    /// Fetches the round again with the same SendData. Like OnClickSendMail, OnClickReturn and
    /// RoundStart, it does nothing while MapDownloader.DisplayFlag is set. The new response
    /// replaces m_RoundData and rebuilds the list.
    /// </summary>
    public void OnClickUpdate()
    {

        if (MapDownloader.DisplayFlag) {
            return;
        }

        Popup.StartIndicator();

        isGetRound = true;
        API.GetRound(this, s_sendData, Maintenance, NetworkDisable, Timeout, GetRoundSuccess, Fail);

    }

    //メンテナンス中処理.
    private void Maintenance()
    {
        // Maintenance, NetworkDisable and Timeout are shared by every API call in this class. They
        // pass no callback and do not clear isGetRound.
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"+ System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }

    //アクセス失敗処理.
    private void NetworkDisable()
    {
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    //タイムアウト処理.
    private void Timeout()
    {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    //成功時処理.
    private void GetRoundSuccess(WWW www)
    {

        // Clearing the flag first keeps a later Fail from the round-start chain from disabling
        // Next_Button. Next_Button is enabled again further down anyway, and both attempts
        // tolerate the button being inactive, as it is when the screen was opened from RoundScore.
        if (isGetRound) {

            isGetRound = false;

            try {
                //次へボタンを活性化.
                GameObject.Find("Next_Button").GetComponent<Button>().interactable = true;
            } catch (System.Exception e) {
                //何もしない.
            }

        }

        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;

        // m_RoundData is assigned before the result checks, so it holds this response even when a
        // check below returns early.
        m_RoundData = resData;

        if (!resData.ContainsKey("result")) {
            Debug.LogError("DataSuccessionでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        int result = -1;
        if (!int.TryParse(resData["result"].ToString(), out result)) {
            Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        // A nonzero result is logged but does not stop processing, and the list is still built.
        // Only 202 has an extra effect: it sets OwnerData.NonBillingFlg.
        if (result != 0) {
            Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + resData["result"] + "]");

            if (result == 202) {
                OwnerData.NonBillingFlg = true;
            }

        }

        // Util.LoadScoreData runs only when RoundData.Status is ROUND, not for history.
        if (RoundData.Status == RoundData.ROUND_STATUS.ROUND) {
            Util.LoadScoreData();
        }

        try {
            //次へボタンを活性化.
            GameObject.Find("Next_Button").GetComponent<Button>().interactable = true;
        } catch (System.Exception e) {
            //何もしない.
        }

        try {
            //メールボタンを活性化.
            GameObject.Find("Mail_Button").GetComponent<Button>().interactable = true;
        } catch (System.Exception e) {
            //何もしない.
        }

        // GetInfoColumn stores the round state and starts the map preload; SetInfoColumn then
        // builds the view from the same dictionary.
        GetInfoColumn(resData);
        SetInfoColumn(resData);

        //インジケータフラグを折る.
        Popup.StopIndicator();

    }

    //データ取得と一時データ保存をする.
    private void GetInfoColumn(Dictionary<string, object> resData)
    {


        // These values are stored as the server value minus one, so weather_class 1 becomes 0 and
        // start_hole 10 becomes 9. int.Parse throws on text that is not numeric.
        RoundData.WeatherClass = int.Parse(resData["weather_class"].ToString()) - 1;
        RoundData.WindClass    = int.Parse(resData["wind_class"].ToString()) - 1;
        RoundData.CompeSeq     = s_sendData["compe_seq"].ToString();
        RoundData.EventSeq     = s_sendData["event_seq"].ToString();
        // When event_seq is empty or "0", the compe_seq value is used in its place.
        // GetGolfDataSuccess applies the same rule again.
        if (string.IsNullOrEmpty(RoundData.EventSeq) || RoundData.EventSeq == "0") {
            RoundData.EventSeq = RoundData.CompeSeq;
        }
        RoundData.GroupID      = s_sendData["group_id"].ToString();
        RoundData.OutCourseID  = resData["out_course_id"].ToString();
        RoundData.InCourseID   = resData["in_course_id"].ToString();
        RoundData.StartHole    = int.Parse(resData["start_hole"].ToString()) - 1;
        RoundData.GreenID      = resData["green_id"].ToString();
        RoundData.PlayDate     = resData["play_date"].ToString();
        GolfCourseData.GolfCourseID = resData["golf_course_id"].ToString();

        // All three fields share one try block, so if event_mode fails to parse, the start and end
        // times also keep their previous values.
        try {
            //数字じゃない時おかしいから、try.
            RoundData.EventMode      = int.Parse(resData["event_mode"].ToString());
            RoundData.EventStartTime = resData["event_start"].ToString();
            RoundData.EventEndTime   = resData["event_end"].ToString();
        }catch (System.Exception e) {
           //処理なし.
        }

        //DRNear情報.
        System.Collections.Generic.Dictionary<string, string>[] courseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        Dictionary<string, object> drNearList = resData["drnear_list"] as Dictionary<string, object>;
        int count = courseData.Length;
        // DrNearList gets one row per course of this golf course, taken from DBUtil's local list,
        // and nine columns. A course found in drnear_list fills columns 0 to 8 from keys "1" to
        // "9"; a course missing there keeps a row of nulls. For example, with three courses where
        // only the second is returned, rows 0 and 2 stay null.
        RoundData.DrNearList = new string[count, 9];

        for (int idx = 0; idx < RoundData.DrNearList.GetLength(0); ++idx) {

            string cid = courseData[idx]["course_id"].ToString();

            if (drNearList.ContainsKey(cid)) {

                Dictionary<string, object> cns = drNearList[cid] as Dictionary<string, object>;

                for (int num = 0; num < RoundData.DrNearList.GetLength(1); ++num) {

                    RoundData.DrNearList[idx, num] = cns[(num + 1).ToString()].ToString();

                }

            }

        }

        // The filled array is passed through DrNearFixUpdate and replaced by its result before the
        // map preload for the course starts.
        RoundData.DrNearList = RoundData.DrNearFixUpdate(RoundData.DrNearList);

        //全ファイルチェック開始(MapDispDataあるとき).
        MapDownloader.StartMapDataPreload(GolfCourseData.GolfCourseID);

    }

    /// <summary>
    /// ゴルフ場情報取得成功時
    /// </summary>
    /// <param name="www">W w.</param>
    private void GetGolfDataSuccess(WWW www)
    {
        // Handles the GetGolfData reply, which is requested either after GetScoreSuccess or after
        // Fail sees a 403. It reads OutCourseID, InCourseID and GreenID, stored by GetInfoColumn,
        // and MemberID and TeeID, stored by GetScoreSuccess, using whatever values they hold at
        // that moment.
        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;
        if (!resData.ContainsKey("result")) {
            Debug.LogError("GetGolfDataでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        int result = -1;
        if (!int.TryParse(resData["result"].ToString(), out result)) {
            Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        // Unlike GetRoundSuccess, a nonzero result other than 202 stops here. A 202 sets
        // NonBillingFlg and processing continues.
        if (result != 0) {
            Debug.LogError("GetGolfDataでresultが0じゃなかったよ！[" + resData["result"] + "]");

            if (result == 202) {
                OwnerData.NonBillingFlg = true;
            } else {
                Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
                return;
            }

        }

        //パーデータと距離データ.
        List<object> courseData = resData["course"] as List<object>;
        // Nine-hole arrays are filled from par1 to par9, hcp1 to hcp9 and dnc1 to dnc9 of the
        // entry whose course_id matches the out or in course. Both conditions are tested, so one
        // entry fills both halves when out and in are the same course. A half with no matching
        // entry keeps zeros and nulls.
        int[] outPar  = new int[9];
        int[] outHcp  = new int[9];
        string[] outDnc = new string[9];
        int[] inPar   = new int[9];
        int[] inHcp   = new int[9];
        string[] inDnc = new string[9];
        foreach (object cd in courseData) {

            Dictionary<string, object> data = cd as Dictionary<string, object>;
            if (data["course_id"].ToString() == RoundData.OutCourseID) {
                for (int idx = 0; idx < 9; ++idx) {
                    outPar[idx] = int.Parse(data["par" + (idx + 1).ToString()].ToString());
                    outHcp[idx] = int.Parse(data["hcp" + (idx + 1).ToString()].ToString());
                    outDnc[idx] = data["dnc" + (idx + 1).ToString()].ToString();
                }
            }
            if (data["course_id"].ToString() == RoundData.InCourseID) {
                for (int idx = 0; idx < 9; ++idx) {
                    inPar[idx] = int.Parse(data["par" + (idx + 1).ToString()].ToString());
                    inHcp[idx] = int.Parse(data["hcp" + (idx + 1).ToString()].ToString());
                    inDnc[idx] = data["dnc" + (idx + 1).ToString()].ToString();
                }
            }

        }

        // The arrays are joined as out then in, so indices 0 to 8 hold the out course and 9 to 17
        // the in course; index 10, for example, is the second hole of the in course.
        int[] par    = new int[outPar.Length + inPar.Length];
        int[] hcp    = new int[outHcp.Length + inHcp.Length];
        string[] dnc = new string[outDnc.Length + inDnc.Length];
        System.Array.Copy(outPar, par, outPar.Length);
        System.Array.Copy(inPar, 0, par, outPar.Length, inPar.Length);
        System.Array.Copy(outHcp, hcp, outHcp.Length);
        System.Array.Copy(inHcp, 0, hcp, outHcp.Length, inHcp.Length);
        System.Array.Copy(outDnc, dnc, outDnc.Length);
        System.Array.Copy(inDnc, 0, dnc, outDnc.Length, inDnc.Length);

        RoundData.Par = par;
        RoundData.Hcp = hcp;
        RoundData.Dnc = dnc;

        string tid = string.Empty;

        // tid is the tee of the owner among the members loaded by GetScoreSuccess. If the owner
        // appears more than once, the last match wins. If the owner is absent, tid stays empty and
        // no distance entry matches.
        for (int idx = 0; idx < RoundData.MemberID.Length; ++idx) {
            if (RoundData.MemberID[idx] == OwnerData.MemberID) {
                tid = RoundData.TeeID[idx];
            }
        }

        // Yardages are only read from an entry whose course, tee and green all match; otherwise
        // those nine values stay 0.
        int[] outDist = new int[9];
        int[] inDist  = new int[9];

        // CourseDetail is rebuilt with every entry, whether or not it matches, and each entry's
        // keys are logged.
        RoundData.CourseDetail = new List<object>();
        List<object> cDetail = resData["course_detail"] as List<object>;
        foreach (object cd in cDetail) {

            Dictionary<string, object> data = cd as Dictionary<string, object>;
            RoundData.CourseDetail.Add(data);
            if (data["course_id"].ToString() == RoundData.OutCourseID
                && data["tee_id"].ToString() == tid
                && data["green_id"].ToString() == RoundData.GreenID) {
                for (int idx = 0; idx < 9; ++idx) {
                    outDist[idx] = int.Parse(data["yds" + (idx + 1).ToString()].ToString());
                }
            }
            if (data["course_id"].ToString() == RoundData.InCourseID
                && data["tee_id"].ToString() == tid
                && data["green_id"].ToString() == RoundData.GreenID) {
                for (int idx = 0; idx < 9; ++idx) {
                    inDist[idx] = int.Parse(data["yds" + (idx + 1).ToString()].ToString());
                }
            }
            foreach (string key in data.Keys) {
                Debug.Log("[GetGolfData][course]" + key + " -> " + data[key]);
            }
        }

        int[] dist = new int[outDist.Length + inDist.Length];
        System.Array.Copy(outDist, dist, outDist.Length);
        System.Array.Copy(inDist, 0, dist, outDist.Length, inDist.Length);
        RoundData.Yds = dist;

        // The score screen's current hole starts at the zero-based start hole that GetInfoColumn
        // stored.
        RoundScore.Hole = RoundData.StartHole;
        if (RoundData.Status == RoundData.ROUND_STATUS.ROUND) {
            Util.LoadScoreData();
        }

        if (string.IsNullOrEmpty(RoundData.EventSeq) || RoundData.EventSeq == "0") {
            RoundData.EventSeq = RoundData.CompeSeq;
        }

        RoundData.DrNearList = RoundData.DrNearFixUpdate(RoundData.DrNearList);

        //MapDispDataのリセット.
        MapData.dataReset();
        // Map and shot data are reset before coordinate_no is parsed, so a parse failure leaves
        // them empty rather than holding the previous data.
        ShotPosition.DataReset();


        int wt;
        // coordinate_no goes with the location list into SetMapDispData. The map check starts only
        // after all four lists have been handed to MapData.
        if (!int.TryParse(resData["coordinate_no"].ToString(), out wt)) {
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        List<object> disp = resData["location"] as List<object>;
        MapData.SetMapDispData(wt, disp);

        List<object> detail = resData["location_detail"] as List<object>;
        MapData.SetMapPointData(detail);

        List<object> files = resData["file"] as List<object>;
        MapData.SetMapFileName(files);

        List<object> adv = resData["advice"] as List<object>;
        MapData.SetAdvice(adv);

        MapDownloader.StartMapDataCheck(GolfCourseData.GolfCourseID);

    }

    /// <summary>
    /// ゴルフ場情報取得失敗時
    /// </summary>
    /// <param name="www">W w.</param>
    private void GetGolfDataFail(WWW www)
    {
        // Uses the same status mapping as Fail, but it has no 403 branch and does not touch
        // Next_Button.
        string resCode = string.Empty;
        try {
            //無い場合がある.
            if (www.responseHeaders.ContainsKey("STATUS")) {
                resCode = www.responseHeaders["STATUS"];
            }else {
                resCode = www.responseHeaders["NULL"];
            }
        } catch (System.Exception e) {
            resCode = www.error;
        }

        Debug.Log("InputRoundResponseCode:" + resCode);

        // The branches are tested in order and use Contains, so the first code found anywhere in
        // the text decides. A 401, or the text No authentication challenges found, shows a success
        // message whose callback is Util.GoFirstScene.
        if (resCode.Contains("400")) {
            //パラメータ不正
            Popup.PopupMessageBox("システムエラーです。", null);

        } else if (resCode.Contains("401") || resCode.Contains("No authentication challenges found")) {
            //入力データ正常.
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);

        } else if (resCode.Contains("404")) {
            //Responseなし.
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);

        } else if (resCode.Contains("405")) {
            //NGワード.
            Popup.PopupMessageBox("NGワードです。", null);

        } else if (resCode.Contains("406")) {
            //データなし.
            Popup.PopupMessageBox("データがありません。", null);

        } else {
            //その他.
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// 検索失敗時
    /// </summary>
    /// <param name="www">Www.</param>
    private void Fail(WWW www)
    {

        // Fail handles GetRound, StartRoundJson and GetScoreJson. It disables Next_Button only
        // while isGetRound marks a pending round fetch, so failures in the round-start chain leave
        // the button as it was.
        if (isGetRound) {

            isGetRound = false;

            try {
                //次へボタンを非活性化.
                GameObject.Find("Next_Button").GetComponent<Button>().interactable = false;
            } catch (System.Exception e) {
                //何もしない.
            }

        }

        string resCode = string.Empty;
        try
        {
            //無い場合がある.
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                resCode = www.responseHeaders["STATUS"];
            }
            else
            {
                resCode = www.responseHeaders["NULL"];
            }
        }
        catch (System.Exception e)
        {
            resCode = www.error;
        }

        Debug.Log("InputRoundResponseCode:" + resCode);

        if (resCode.Contains("400")) {
            //パラメータ不正
            Popup.PopupMessageBox("システムエラーです。", null);

        } else if (resCode.Contains("401") || resCode.Contains("No authentication challenges found")) {
            //入力データ正常.
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);

        } else if (resCode.Contains("403")) {

            //ゴルフ場の情報を取得する.
            IDictionary api_sendData = new Hashtable();
            // A 403 shows no message. Instead it requests the golf course data for
            // GolfCourseData.GolfCourseID, and processing continues in GetGolfDataSuccess or
            // GetGolfDataFail.
            api_sendData.Add("mem_no", OwnerData.MemberID);
            api_sendData.Add("device_id", Util.GetDeviceID());
            api_sendData.Add("golf_course_id", GolfCourseData.GolfCourseID);
            API.GetGolfData(this, api_sendData, Maintenance, NetworkDisable, Timeout, GetGolfDataSuccess, GetGolfDataFail);

        } else if (resCode.Contains("404")) {
            //Responseなし.
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);

        } else if (resCode.Contains("405")) {
            //NGワード.
            Popup.PopupMessageBox("NGワードです。", null);

        } else if (resCode.Contains("406")) {
            //データなし.
            Popup.PopupMessageBox("データがありません。", null);

        } else {
            //その他.
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// ラウンド開始処理.
    /// </summary>
    public void RoundStart()
    {
        //DRNearをループで回する関係上.
        RoundData.DrNearList = RoundData.DrNearList;

        // The round start is skipped entirely while the map downloader's display flag is set.
        if (MapDownloader.DisplayFlag) {
            return;
        }

        // The request carries compe_seq and group_id from SendData. On success, RoundStartSuccess
        // fetches the scores, and the score handler then fetches the golf course data.
        IDictionary api_sendData = new Hashtable();
        api_sendData.Add("mem_no", OwnerData.MemberID);
        api_sendData.Add("device_id", Util.GetDeviceID());
        api_sendData.Add("compe_seq", s_sendData["compe_seq"].ToString());
        api_sendData.Add("group_id", s_sendData["group_id"].ToString());

        Popup.StartIndicator();
        API.StartRoundJson(this, api_sendData, Maintenance, NetworkDisable, Timeout, RoundStartSuccess, Fail);

    }

    private void RoundStartSuccess(WWW www)
    {
        // Logs every key of the response. Calling ToString on a null value throws
        // NullReferenceException, and the catch turns that into a null log line.
        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in resData.Keys) {
            try {
                Debug.Log("[RoundStart] " + key + " -> " + resData[key].ToString());
            } catch (System.NullReferenceException e) {
                Debug.Log("[RoundStart] " + key + " -> null");
            }
        }
        if (!resData.ContainsKey("result")) {
            Debug.LogError("RoundStartaでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        int result = -1;
        if (!int.TryParse(resData["result"].ToString(), out result)) {
            Debug.LogError("RoundStartでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // Only 3 has an effect: it shows a message with GoTop as its callback and stops the chain.
        // Values 1, 2 and any other value go on to the score request.
        switch (result) {
            case 1:
                break;
            case 2:
                break;
            case 3:
                Popup.PopupMessageBox("このラウンドのメンバーから削除されたためイベントに参加できません。", GoTop);
                return;
            default:
                break;
        }

        viewMessageFlg = false;

        IDictionary api_sendData = new Hashtable();
        api_sendData.Add("mem_no", OwnerData.MemberID);
        api_sendData.Add("device_id", Util.GetDeviceID());
        api_sendData.Add("compe_seq", s_sendData["compe_seq"].ToString());
        api_sendData.Add("group_id", s_sendData["group_id"].ToString());
        api_sendData.Add("hole_no", "99");
        api_sendData.Add("ext_flg", "1");

        API.GetScoreJson(this, api_sendData, Maintenance, NetworkDisable, Timeout, GetScoreSuccess, Fail);

    }

    /// <summary>
    /// This is the callback of the removed-member message in RoundStartSuccess. It saves score data
    /// before going back to Top.
    /// </summary>
    private void GoTop()
    {
        Util.SaveScoreData(false);
        Shutter.BackPrevScene("Top");
    }

    //成功時処理.
    private void GetScoreSuccess(WWW www)
    {
        Dictionary<string, object> resData = Json.Deserialize(www.text) as Dictionary<string, object>;
        // This walk of the response only writes debug output. It recognises lists and dictionaries
        // from the text of the default ToString of the generic collections, which is their type
        // name.
        foreach (string key in resData.Keys) {
            try {
                Debug.Log("[GetScore] " + key + " -> " + resData[key].ToString());
                if (resData[key].ToString().Contains("List")) {
                    List<object> lists = resData[key] as List<object>;
                    foreach (var list in lists) {
                        Dictionary<string, object> keyAndValues = list as Dictionary<string, object>;
                        foreach (string innerKey in keyAndValues.Keys) {
                            Debug.Log("[GetScore][" + key + "]" + innerKey + " -> " + keyAndValues[innerKey].ToString());
                            if (keyAndValues[innerKey].ToString().Contains("Dictionary")) {
                                Dictionary<string, object> datas = keyAndValues[innerKey] as Dictionary<string, object>;
                                foreach (string innerKey2 in datas.Keys) {
                                    Debug.Log("[GetScore][" + key + "][" + innerKey + "]" + innerKey2 + " -> " + datas[innerKey2].ToString());
                                }
                            }
                        }
                    }
                }
            } catch (System.NullReferenceException e) {
                Debug.Log("[GetScore] " + key + " -> null");
            }
        }

        if (!resData.ContainsKey("result")) {
            Debug.LogError("GetScoreでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        int result = -1;
        if (!int.TryParse(resData["result"].ToString(), out result)) {
            Debug.LogError("GetScoreでresultの変換に失敗したよ！[" + resData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        if (!resData.ContainsKey("member_list")) {
            Debug.LogError("GetScoreでmember_listが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        List<object> memberList = resData["member_list"] as List<object>;

        // At most PLAYER_MAX members are read, and any further entries are ignored. Member slots
        // that this response does not fill keep their previous values, since the arrays are not
        // cleared here.
        for (int idx = 0; idx < Mathf.Min(PLAYER_MAX, memberList.Count); ++idx) {

            Dictionary<string, object> member = memberList[idx] as Dictionary<string, object>;

            RoundData.MemberID[idx]    = member["mem_no"].ToString();
            RoundData.NotMemberID[idx] = member["not_mem_no"].ToString();
            RoundData.MemberName[idx]  = member["mem_name"].ToString();
            RoundData.TeeID[idx]       = member["tee_id"].ToString();
            RoundData.CancelFlg[idx]   = member["cancel_flg"].ToString();
            RoundData.FriendID[idx]    = member["friend_no"].ToString();

            Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;


            for (int hole = 0; hole < HOLE_MAX; ++hole) {

                // score_list is keyed by the hole number as text, "1" to "18", and each hole is
                // stored at index 0 to 17. All HOLE_MAX keys must be present.
                Dictionary<string, object> score = scoreList[(hole + 1).ToString()] as Dictionary<string, object>;

                RoundData.ScoreInputFlg[idx, hole] = score["score_flg"].ToString();
                RoundData.Score[idx, hole]         = int.Parse(score["score"].ToString());
                // A score of 0 is stored as -1.
                if (RoundData.Score[idx, hole] == 0) {
                    RoundData.Score[idx, hole] = -1;
                }
                RoundData.Putt[idx, hole]          = int.Parse(score["pat"].ToString());
                // A putt count of 0 becomes 2 only when score_flg is empty or "0". For example,
                // score_flg "0" with pat 0 stores 2, while score_flg "1" with pat 0 keeps 0.
                if (RoundData.Putt[idx, hole] == 0) {
                    if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[idx, hole]) || RoundData.ScoreInputFlg[idx, hole] == "0") {
                        RoundData.Putt[idx, hole] = 2;
                    }
                }
                RoundData.Point[idx, hole]         = int.Parse(score["point"].ToString());

                // Per-hole play details are kept only for the owner's own row, in one-dimensional
                // arrays. guard_bunker_flg and par_on_flg are true for any value except "0",
                // whereas sand_save_flg is true only for "1".
                if (member["mem_no"].ToString() == OwnerData.MemberID) {
                    RoundData.FairClass[hole]       = score["fair_class"].ToString();
                    RoundData.TeeOffClubClass[hole] = score["tee_off_club_class"].ToString();
                    RoundData.GuardBunkerFlg[hole]  = score["guard_bunker_flg"].ToString() == "0" ? false : true;
                    RoundData.PenaltyCount[hole]    = int.Parse(score["penalty_count"].ToString());
                    RoundData.OBCount[hole]         = int.Parse(score["ob_count"].ToString());
                    RoundData.DrYds[hole]           = int.Parse(score["dr_yds"].ToString());
                    RoundData.NearYds[hole]         = int.Parse(score["near_yds"].ToString());
                    RoundData.ParOnFlg[hole]        = score["par_on_flg"].ToString() == "0" ? false : true;
                    RoundData.SandSaveFlg[hole]     = score["sand_save_flg"].ToString() == "1" ? true : false;
                }
            }

        }

        //ゴルフ場の情報を取得する。.
        IDictionary api_sendData = new Hashtable();
        api_sendData.Add("mem_no", OwnerData.MemberID);
        api_sendData.Add("device_id", Util.GetDeviceID());
        api_sendData.Add("golf_course_id", GolfCourseData.GolfCourseID);
        // GetGolfDataSuccess continues from here and reads the MemberID and TeeID values filled in
        // just above.
        API.GetGolfData(this, api_sendData, Maintenance, NetworkDisable, Timeout, GetGolfDataSuccess, GetGolfDataFail);

    }

    //-----------------
    //イベントハンドラ.
    //-----------------

    /// <summary>
    /// メール送信　ボタン
    /// </summary>
    public void OnClickSendMail()
    {

        if (MapDownloader.DisplayFlag) {
            return;
        }

        string subject = "GOLFGEAR「ラウンド招待のお知らせ」";
        // The subject and body are each percent-encoded before they are joined into the mailto
        // URL, so characters such as & or line breaks in the text cannot split the query.
        subject = System.Uri.EscapeDataString(subject);

        // Angle brackets in user-entered text are replaced by their full-width forms before the
        // body is built.
        string ownerName = OwnerData.Name.Replace("<", "＜").Replace(">", "＞");

        string p_event_name = m_RoundData["event_name"].ToString().Replace("<", "＜").Replace(">", "＞");
        string p_mk_mem     = m_RoundData["mk_mem_name"].ToString().Replace("<", "＜").Replace(">", "＞");
        string p_info       = m_RoundData["info"].ToString().Replace("<", "＜").Replace(">", "＞");

        string body = "あなたは" + ownerName + "からラウンドに招待されました。" + System.Environment.NewLine + "by GOLFGEAR";

        body += System.Environment.NewLine + "iPhone:https://itunes.apple.com/jp/app/id000000000" + System.Environment.NewLine + "Android:https://play.google.com/store/apps/details?id=com.example.golfgear" + System.Environment.NewLine;

        body += System.Environment.NewLine + "コース名:" + DBUtil.GetGolfCourseName(GolfCourseData.GolfCourseID) + System.Environment.NewLine + "---------------------------";
        body += System.Environment.NewLine + "イベントコード:" + m_RoundData["event_code"].ToString();
        // An empty event_pass is shown with the not-set wording instead of a blank value.
        body += System.Environment.NewLine + "イベントパスワード:" + (string.IsNullOrEmpty(m_RoundData["event_pass"].ToString()) == true ? "設定なし" : m_RoundData["event_pass"].ToString());
        body += System.Environment.NewLine + "イベント名:" + p_event_name;
        body += System.Environment.NewLine + "プレイ日:" + m_RoundData["play_date"].ToString();
        body += System.Environment.NewLine + "作成者:" + p_mk_mem;
        body += System.Environment.NewLine + "---------------------------";
        body += System.Environment.NewLine + "お知らせ:" + p_info;
        body += System.Environment.NewLine + "---------------------------";
        body += System.Environment.NewLine + "組情報";

        // The groups come from m_RoundData, the last GetRound response, not from the built list.
        // Course names come from DBUtil using the id stored in GolfCourseData.
        List<object> groupList = m_RoundData["group_list"] as List<object>;
        for (int idx = 0; idx < groupList.Count; ++idx) {

            Dictionary<string, object> group = groupList[idx] as Dictionary<string, object>;

            body += System.Environment.NewLine + "- - - - - - - - - - - - - -";
            body += System.Environment.NewLine + "OUTコース名:" + DBUtil.GetCourseName(GolfCourseData.GolfCourseID, group["out_course_id"].ToString());
            body += System.Environment.NewLine + "INコース名:" + DBUtil.GetCourseName(GolfCourseData.GolfCourseID, group["in_course_id"].ToString());
            // The hole suffix is appended only when start_hole does not already contain it, so 10
            // becomes 10ホール and an already suffixed value is left as it is.
            body += System.Environment.NewLine + "スタート:" + (group["start_hole"].ToString().Contains("ホール") ? group["start_hole"].ToString() : group["start_hole"].ToString() + "ホール");
            body += System.Environment.NewLine + "[ラウンドメンバー]";

            List<object> memberList = group["member_list"] as List<object>;
            for (int mdx = 0; mdx < memberList.Count; ++mdx) {
                Dictionary<string, object> member = memberList[mdx] as Dictionary<string, object>;

                string p_memName = member["mem_name"].ToString().Replace("<", "＜").Replace(">", "＞");
                body += System.Environment.NewLine + p_memName;
            }
        }

        body += System.Environment.NewLine + "---------------------------";

        // The whole body is encoded at once, after all of its lines have been joined.
        body = System.Uri.EscapeDataString(body);

        // メール起動
        Application.OpenURL("mailto:?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// 戻るボタンイベントハンドラ
    /// </summary>
    public void OnClickReturn()
    {

        if (MapDownloader.DisplayFlag) {
            return;
        }

        //ラウンド中に戻るを押したらスコア画面に戻る.
        if (prevScene == "RoundScore") {
            // prevScene is static, so it is cleared here. Otherwise the next time this screen is
            // entered from anywhere else, Start would still take the RoundScore branch.
            prevScene = string.Empty;
            Shutter.BackPrevScene("RoundScore");
        } else {
            Shutter.BackPrevScene("Top");
        }
    }

    /// <summary>
    /// 会場制ルールダイアログでYESを押した時の処理
    /// </summary>
    public void YesAction()
    {

        // Sends the same round-start request as RoundStart after a short delay, but without
        // RoundStart's MapDownloader.DisplayFlag check.
        StartCoroutine(StartRequest());

    }

    IEnumerator StartRequest()
    {

        // WaitForSeconds uses scaled time, so the 0.2 second delay follows Time.timeScale.
        yield return new WaitForSeconds(0.2f);


        IDictionary api_sendData = new Hashtable();
        api_sendData.Add("mem_no", OwnerData.MemberID);
        api_sendData.Add("device_id", Util.GetDeviceID());
        api_sendData.Add("compe_seq", s_sendData["compe_seq"].ToString());
        api_sendData.Add("group_id", s_sendData["group_id"].ToString());

        Popup.StartIndicator();
        API.StartRoundJson(this, api_sendData, Maintenance, NetworkDisable, Timeout, RoundStartSuccess, Fail);

    }

}
