/*
 * Shows one hole of a round at a time with every player's score, putts, running over-par total,
 * projected 18-hole total, tee icon and finishing order, and runs the server calls that save, end
 * or abort the round. Start sets up the screen, hooks flipScript's hole-change actions and draws
 * through SetData, which reads only the static RoundData arrays and the static hole index. Each
 * server call goes through an API method that takes maintenance, network, timeout, success and
 * failure callbacks, and each success handler starts the next call. Ending runs: optional score
 * upload, then shot upload, then hole-out, then an event score for event modes 2 and 3. Aborting
 * uploads scores first only when some hole's UpdateFlg is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using MiniJSON;

public class RoundScore : MonoBehaviour {
    /// <summary>
    /// Loops read RoundData's player arrays up to PLAYER_MAX and its hole arrays up to HOLE_MAX, so
    /// those arrays need at least 4 player rows and 18 hole columns.
    /// </summary>
    private readonly int PLAYER_MAX = 4;
    private readonly int HOLE_MAX = 18;

    /// <summary>
    /// The zero-based index of the hole on screen. It is static, so it keeps its value when the
    /// scene is loaded again, and it is passed to LeaderBoardDN as it is, without adding one.
    /// </summary>
    private static int hole = 0;
    public static int Hole {
        get { return hole; }
        set { hole = value; }
    }

    /// <summary>
    /// Set in Start before the first SetData call, because SetData calls SetActive on it straight
    /// away.
    /// </summary>
    private GameObject saveAndEnd;
    /// <summary>
    /// TEE_IMAGE is indexed by the tee class worked out from icon_class in SetData. ORDER_IMAGE is
    /// indexed by a rank from 0 (top) to the member count minus one.
    /// </summary>
    public Sprite[] TEE_IMAGE = null;
    public Sprite[] ORDER_IMAGE = null;

    /// <summary>
    /// Set to true by the hole-change callbacks. SetData then only clears the flag, and calls
    /// Popup.StopIndicator only when the flag is false.
    /// </summary>
    private bool isChange = false;

    /// <summary>
    /// Built once, on first use in SetData. It maps the code "02" to 0, which shows D_Button, and
    /// "03" to 1, which shows N_Button. Any other code hides both buttons.
    /// </summary>
    private static Dictionary<string, int> naviClassDict;

    /// <summary>
    /// Order matters here: saveAndEnd has to be found and the flip actions hooked before SetData
    /// runs. The GPS and the power-gauge touch mode are turned off after the first draw.
    /// </summary>
    private void Start(){
        // 引継ぎデータ保存
        Util.SaveScoreData(true);

        // Zero anchors at 0 and 1, a zero sizeDelta and a zero anchoredPosition stretch SaveCanvas
        // over its whole parent. overrideSorting lets the canvas use its own sort order.
        GameObject.Find("SaveCanvas").GetComponent<Canvas>().overrideSorting = true;
        GameObject.Find("SaveCanvas").GetComponent<RectTransform>().anchorMin = new Vector2(0,0);
        GameObject.Find("SaveCanvas").GetComponent<RectTransform>().anchorMax = new Vector2(1,1);
        GameObject.Find("SaveCanvas").GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        GameObject.Find("SaveCanvas").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
        GameObject.Find("SaveCanvas").GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);

        // Starts false, so the first SetData call from Start stops the indicator.
        isChange = false;

        // In a status other than ROUND, only the Background_Panel update button stays. The info
        // button shows only in HISTORY, and the edit label reads end.
        if(RoundData.Status != RoundData.ROUND_STATUS.ROUND){
            GameObject.Find("Background_Panel").transform.FindChild("Update_Button").gameObject.SetActive(true);
            GameObject.Find("SlideCanvas").transform.FindChild("Update_Button").gameObject.SetActive(false);
            if(RoundData.Status == RoundData.ROUND_STATUS.HISTORY){
                GameObject.Find("SlideCanvas").transform.FindChild("InfoButton").gameObject.SetActive(true);
            }else{
                GameObject.Find("SlideCanvas").transform.FindChild("InfoButton").gameObject.SetActive(false);
            }
            GameObject.Find("EditText").GetComponent<Text>().text = "終了";
        }else{
            // In a live round, both update buttons and the info button show, and the edit label
            // reads save and interrupt on two lines.
            GameObject.Find("Background_Panel").transform.FindChild("Update_Button").gameObject.SetActive(true);
            GameObject.Find("SlideCanvas").transform.FindChild("Update_Button").gameObject.SetActive(true);
            GameObject.Find("SlideCanvas").transform.FindChild("InfoButton").gameObject.SetActive(true);
            GameObject.Find("EditText").GetComponent<Text>().text = "保存"+System.Environment.NewLine+"中断";
        }

        saveAndEnd = GameObject.Find("SaveAndEndButton");

        // OnClickLeftHole and OnClickRightHole only ask flipScript to flip. flipScript then calls
        // these actions, which move hole and redraw.
        flipScript.HoleLeftChangeAction = LeftHoleChange;
        flipScript.HoleRightChangeAction = RightHoleChange;

        SetData();

        //スコア表示中にGPS停止
        GpsControl.StopGps();

        //スコア表示中にパワーゲージ停止。画面タッチにより呼び出される前に設定する
        PowerGage.TouchPlayMode = false;
    }

    /// <summary>
    /// Redraws the whole screen for the current hole from RoundData. It is called from Start, from
    /// the hole-change callbacks and from server-sync callbacks, so it must not depend on a fresh
    /// scene.
    /// </summary>
    private void SetData(){
        // Save-and-end shows only in ROUND status, and only when slot 0 has a score for all 18
        // holes. One hole with ScoreInputFlg "0" or a negative score hides it, such as an
        // unentered -1 on hole 18.
        if(RoundData.Status != RoundData.ROUND_STATUS.ROUND){
            saveAndEnd.SetActive (false);
        }else{
            bool each = true;
            for(int i=0; i<HOLE_MAX; i++){
                if(RoundData.ScoreInputFlg[0,i] == "0" || RoundData.Score[0,i] < 0){
                    each = false;
                    break;
                }
            }
            saveAndEnd.SetActive (each);
        }

        // The label is one-based, so hole 0 shows "1".
        Text mat1 = GameObject.Find("HoleText").GetComponent<Text>();
        mat1.text = (hole+1).ToString();
        GameObject.Find("ParText").GetComponent<Text>().text = RoundData.Par[hole].ToString();
        GameObject.Find("YdsText").GetComponent<Text>().text = RoundData.Yds[hole].ToString();
        GameObject.Find("HcpText").GetComponent<Text>().text = RoundData.Hcp[hole].ToString();

        // Finds where the out and in course IDs sit in the course list. Both stay 0 when nothing
        // matches, and with duplicate IDs the last match wins.
        int outCourseIndex = 0;
        int inCourseIndex = 0;
        Dictionary<string, string>[] courseList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        for(int i=0; i<courseList.Length; i++){
            if(courseList[i]["course_id"].ToString() == RoundData.OutCourseID){
                outCourseIndex = i;
            }
            if(courseList[i]["course_id"].ToString() == RoundData.InCourseID){
                inCourseIndex = i;
            }
        }

        // Holes 0 to 8 read the out-course row and holes 9 to 17 the in-course row, at column hole
        // % 9. For example, hole 12 reads row inCourseIndex, column 3. Rows that GetEventSuccess
        // did not fill hold null.
        string naviClass = RoundData.DrNearList[((hole<9)?outCourseIndex:inCourseIndex),(hole%9)];
        if(naviClass != null){
            if(naviClassDict == null){
                naviClassDict = new Dictionary<string, int>(2){
                    {"02", 0},{"03", 1}
                };
            }

            int naviClassValue;
            // Code 0 shows D_Button and hides N_Button, code 1 does the opposite, and each fits
            // its label font with FontChecker. Unknown codes and null entries hide both buttons.
            if(naviClassDict.TryGetValue(naviClass, out naviClassValue)){
                switch(naviClassValue){
                case 0:
                    GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("D_Button").gameObject.SetActive (true);
                    GameObject.Find("D_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(GameObject.Find("D_Text").GetComponent<Text>());
                    GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("N_Button").gameObject.SetActive (false);
                    break;
                case 1:
                    GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("D_Button").gameObject.SetActive (false);
                    GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("N_Button").gameObject.SetActive (true);
                    GameObject.Find("N_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(GameObject.Find("N_Text").GetComponent<Text>());
                    break;
                }
            }else{
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("D_Button").gameObject.SetActive (false);
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("N_Button").gameObject.SetActive (false);
            }
        }else{
            GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("D_Button").gameObject.SetActive (false);
            GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("N_Button").gameObject.SetActive (false);
        }

        // Read once before the player loop, because every player's tee lookup scans this list.
        Dictionary<string, string>[] teeList = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);

        // Each player slot is handled on its own. An empty MemberID hides that slot's panel and
        // skips the rest of the loop body.
        for(int p=0; p<PLAYER_MAX; p++){
            if(string.IsNullOrEmpty(RoundData.MemberID[p])){
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("PlayerScore"+p).gameObject.SetActive (false);
                continue;
            }else{
                GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("SlideCanvas").FindChild("PlayerScore"+p).gameObject.SetActive (true);
                GameObject.Find("NameText"+p).GetComponent<Text>().text = Util.FitString(RoundData.MemberName[p], GameObject.Find("NameText"+p).transform);
                // The member image shows only when MemberID parses to a number above zero.
                // int.Parse throws on a non-numeric ID.
                GameObject.Find("MemberImage"+p).GetComponent<Image>().enabled = (int.Parse(RoundData.MemberID[p]) > 0);
            }
            int score = RoundData.Score[p,hole];
            int putt = RoundData.Putt[p,hole];
            // A score of zero or less means the hole has not been entered. It is drawn as black
            // "0" on a white button.
            if(score <= 0){
                GameObject.Find("ScoreText"+p).GetComponent<Text>().text = "0";
                GameObject.Find("ScoreText"+p).GetComponent<Text>().color = Color.black;

                GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            }else{
                GameObject.Find("ScoreText"+p).GetComponent<Text>().text = RoundData.Score[p,hole].ToString();
                GameObject.Find("ScoreText"+p).GetComponent<Text>().color = Color.white;

                // The button colour depends on strokes against par: -1, 0, +1, +2 and +3 each have
                // a fixed colour. The default case covers -2 or better (red) and +4 or worse
                // (purple). For example, 2 on a par 4 gives -2, which is red.
                switch(score - RoundData.Par[hole]){
                case -1:
                    GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(255, 192, 0, 255);
                    break;
                case 0:
                    GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(0, 176, 80, 255);
                    break;
                case 1:
                    GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(0, 176, 240, 255);
                    break;
                case 2:
                    GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(0, 112, 192, 255);
                    break;
                case 3:
                    GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(0, 32, 96, 255);
                    break;
                // Only results at least two under par or at least four over par reach this branch,
                // so the sign alone chooses red or purple.
                default:
                    if(RoundData.Score[p,hole] - RoundData.Par[hole] < 0){
                        GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
                    }else{
                        GameObject.Find("ScoreButton"+p).GetComponent<Image>().color = new Color32(128, 0, 128, 255);
                    }
                    break;
                }
            }

            // Putts show "-" when the score is missing or the putt count is negative, even if a
            // putt count is stored.
            if(score <= 0 || putt < 0){
                GameObject.Find("PuttText"+p).GetComponent<Text>().text = "-";
            }else{
                GameObject.Find("PuttText"+p).GetComponent<Text>().text = putt.ToString();
            }

            // ここからショートスキン関連
            int parTotal = 0;
            // Only holes with a positive score count toward the over-par total. For example,
            // scores 5 and 3 on par 4 and par 3 give 8 - 7 = +1, shown as "+1" in white. An even
            // total shows "±0" in white, and an under-par total shows in red.
            int scoreTotal = 0;
            int expCount = 0;
            for(int i=0; i<HOLE_MAX; i++){
                int s = RoundData.Score[p,i];
                if(s > 0){
                    parTotal += RoundData.Par[i];
                    scoreTotal += s;
                    expCount++;
                }
            }
            int disp = scoreTotal-parTotal;
            string overText = string.Empty;
            if(disp == 0){
                overText = "±0";
                GameObject.Find("OverText"+p).GetComponent<Text>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }else if(disp > 0){
                overText = "+" + disp.ToString();
                GameObject.Find("OverText"+p).GetComponent<Text>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }else{
                overText = disp.ToString();
                GameObject.Find("OverText"+p).GetComponent<Text>().color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            }
            GameObject.Find("OverText"+p).GetComponent<Text>().text = overText;

                // parSum adds up every entry of RoundData.Par, giving the full-course par that the
                // forecast is built on.
                int parSum = 0;
                foreach(int par in RoundData.Par){
                    parSum += par;
                }

                // The forecast is course par plus the current over-par rate scaled to 18 holes.
                // With no holes played, holeShin stays 0 and the forecast is just parSum.
                int holeShin = 0;
                int playHole = expCount;
                if(playHole != 0){
                    // For example, +3 after 6 holes gives 3 / 6 * 18 = 9, so a par-72 course
                    // forecasts 81. Mathf.RoundToInt sends exact halves to the even integer, so +1
                    // after 4 holes gives 4.5, which becomes 4.
                    holeShin = UnityEngine.Mathf.RoundToInt((float)disp / (float)playHole * 18.0f);
                }
                GameObject.Find("ForecastText"+p).GetComponent<Text>().text = ((parSum+holeShin)).ToString();
            // ここまでショートスキン関連

            int teeClass = 0;
            // Finds the player's tee by comparing strings. When no tee matches, teeClass stays 0
            // and the first tee sprite is used.
            foreach(Dictionary<string,string> teeData in teeList){
                if(teeData["tee_id"] == RoundData.TeeID[p].ToString()){
                    // Integer division by 10, minus one. For example, icon_class "30" gives 3 - 1
                    // = 2, which is TEE_IMAGE[2].
                    teeClass = (int.Parse(teeData["icon_class"])/10)-1;
                    break;
                }
            }
            GameObject.Find("TeeImage"+p).GetComponent<Image>().sprite = TEE_IMAGE[teeClass];
        }

            // Counts every non-empty MemberID. The ranking below reads score rows 0 to memberCount
            // - 1, so it matches the players only when the filled slots come first.
            int memberCount = 0;
            for(int i = 0;i < RoundData.MemberID.Length;i ++){
                if(!string.IsNullOrEmpty(RoundData.MemberID[i])){
                    memberCount ++;
                }
            }

            // Every rank starts at 0, so everyone begins tied for top. A higher number means a
            // lower place.
            int[] memberOrder = new int[memberCount];
                            
            // Ends up true when the last hole compared left more than one distinct rank. It stays
            // false when no hole had any score, or when every player is still tied, and in both
            // cases the order labels are hidden.
            bool isEqual = false;
            // 現在の順位を調べる
            for(int i=0;i < HOLE_MAX;i ++)
            {
                // スコアを取得
                int[] param = new int[memberCount];
                // 何番目のホールか
                int nowHole = (hole - i - 1);
                // 最初のホールより前は最終ホールに戻る
                if(nowHole < 0)
                {
                    // The search goes backwards from the hole before the current one and wraps
                    // past hole 0. For example, on hole 0 it checks 17, 16 and so on, and the last
                    // pass checks the current hole itself.
                    nowHole += HOLE_MAX;
                }
                // スコアが一つもないかどうか
                bool is_check = true;
                // Scores are read from this hole's column for each ranked slot. is_check stays
                // true only if no one has a positive score on this hole.
                for(int j=0; j<param.Length; j++){
                    param[j] = RoundData.Score[j,nowHole];
                    // スコアがまだ存在しているか
                    if(param[j] > 0)
                    {
                        is_check = false;
                    }
                    // An unentered score becomes 99, so it ranks below any real score.
                    if(param[j] <= 0)
                    {
                        param[j] = 99;
                    }
                }
                // スコアが一つもない場合はループを抜ける
                if(is_check){
                    break;
                }

                // ホールでの成績を比較する(ダブりがある場合は後で比較するので仮設定)
                int[] on_parum_ = new int[memberCount];
                // For each player, counts how many players had a strictly lower score on this
                // hole. Equal scores give equal counts. For example, scores 4, 5 and 4 give counts
                // 0, 2 and 0.
                for(int p=0; p<param.Length; p++){
                    for(int p2=0; p2<param.Length; p2++){
                        if(param[p] > param[p2]){
                            on_parum_[p] ++;
                        }
                    }
                }

                // 一つ前に全体で何番目だったか
                int[] Pre_stroke_ = new int[memberCount];
                // A snapshot of the ranks from before this hole. Comparisons use the old ranks, so
                // a rank raised earlier in this pass cannot change who counts as tied.
                Array.Copy(memberOrder, Pre_stroke_, memberOrder.Length);

                // 1ホール前の順位で比較し 数が多い方が上位となる
                for(int p=0; p<memberOrder.Length; p++){
                    for(int p2=0; p2<memberOrder.Length; p2++){
                        if(Pre_stroke_[p] == Pre_stroke_[p2]
                            && on_parum_[p] > on_parum_[p2]){
                            memberOrder[p] ++;
                        }
                    }
                }
                // 上の処理で同着が無くなった場合はループを抜ける
                HashSet<int> orderSet = new HashSet<int>(memberOrder);
                isEqual = (orderSet.Count != 1);
                // Stops once every rank is distinct. Otherwise the remaining ties are broken by
                // the next earlier hole.
                if(memberOrder.Length == orderSet.Count ){
                    break;
                }
            }

            // Labels indexed by rank. Ranks never exceed memberCount - 1, so they stay inside this
            // array and ORDER_IMAGE.
            string[] result = new string[4]{"Honar","2nd","3rd","4th"};
            for(int i = 0;i < 4;i ++){
                // プレイヤー以下はスルー
                if(i >= memberOrder.Length){
                    continue;
                }
                // 最初のホールから同着の場合
                if(!isEqual)
                {
                    // With no usable ranking, the order badges are hidden instead of showing a
                    // tie.
                    GameObject.Find("OrderImage"+i).GetComponent<Image>().enabled = false;
                    GameObject.Find("OrderText"+i).GetComponent<Text>().enabled = false;
                }
                // 順位表示
                else
                {
                    // The sprite and text are chosen by this slot's rank. Tied players share the
                    // same badge.
                    GameObject.Find("OrderImage"+i).GetComponent<Image>().sprite = ORDER_IMAGE[memberOrder[i]];
                    GameObject.Find("OrderText"+i).GetComponent<Text>().text = result[memberOrder[i]];
                    GameObject.Find("OrderImage"+i).GetComponent<Image>().enabled = true;
                    GameObject.Find("OrderText"+i).GetComponent<Text>().enabled = true;
                }
            }
        // After a hole flip, only the flag is cleared. Every other caller of SetData gets the
        // indicator stopped here.
        if(isChange){
            isChange = false;
        }else{
            Popup.StopIndicator();
        }
    }

    /// <summary>
    /// Only starts the flip. The hole index changes in LeftHoleChange when flipScript calls it
    /// back.
    /// </summary>
    public void OnClickLeftHole(){
        flipScript.OnClickLeft();
    }
    /// <summary>
    /// Steps back one hole and wraps from hole 0 to hole 17. isChange is set first so that SetData
    /// leaves the indicator alone.
    /// </summary>
    private void LeftHoleChange(){
        isChange = true;
        hole--;
        if(hole < 0)
        {
            hole = (HOLE_MAX-1);
        }
        SetData();
    }

    public void OnClickRightHole(){
        flipScript.OnClickRight();
    }
    /// <summary>
    /// Steps forward one hole and wraps from hole 17 to hole 0, then redraws with isChange set.
    /// </summary>
    private void RightHoleChange(){
        isChange = true;
        hole++;
        if(hole >= HOLE_MAX)
        {
            hole = 0;
        }
        SetData();
    }

    /// <summary>
    /// Score editing and point input are separate scenes. Any data they change comes back through
    /// RoundData.
    /// </summary>
    public void OnClickInputPoint(){
        Shutter.GoNextScene ("PointInput");
    }

    public void OnClickInputScore(){
        Shutter.GoNextScene ("ScoreInput1");
    }

    /// <summary>
    /// Starts the indicator and passes SetData as the sync callback. When SetData runs, isChange is
    /// false, so it stops the indicator.
    /// </summary>
    public void OnClickUpdate(){
        Popup.StartIndicator();
        RoundData.ServerSync (this, SetData);
    }

    /// <summary>
    /// Parses a score-upload reply, checks it, then copies the server's member list into RoundData,
    /// clears pending edits, saves and redraws.
    /// </summary>
    private void InputScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        // Logs every key. A null value makes ToString throw NullReferenceException, which is
        // caught so the key is logged as null.
        foreach (string key in json.Keys) {
            try{
                Debug.Log("[InputScore] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[InputScore] " + key + " -> null");
            }
        }

        // A reply with no "result" key, or with a non-integer one, shows an error popup and
        // returns before any local data is touched.
        if(!json.ContainsKey("result")){
            Debug.LogError("InputScoreでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("InputScoreでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // The server's member list replaces the local player slots by position. Slot i takes entry
        // i.
        List<object> memberData = json["member_list"] as List<object>;

        // サーバーから受け取ったデータをローカルに保存
        for(int i=0; i<RoundData.MemberID.Length; i++){
            // Slots beyond the list are cleared: empty IDs and names, and on every hole Score -1,
            // Putt 2, Point -1000 and an empty input flag.
            if(i >= memberData.Count){
                RoundData.MemberID[i] = string.Empty;
                RoundData.NotMemberID[i] = string.Empty;
                RoundData.MemberName[i] = string.Empty;
                RoundData.TeeID[i] = string.Empty;
                RoundData.CancelFlg[i] = string.Empty;
                RoundData.FriendID[i] = string.Empty;
                for(int h=0; h<HOLE_MAX; h++){
                    RoundData.ScoreInputFlg[i,h] = string.Empty;
                    RoundData.Score[i,h] = -1;
                    RoundData.Putt[i,h] = 2;
                    RoundData.Point[i,h] = -1000;
                }
                continue;
            }

            Dictionary<string, object> member = memberData[i] as Dictionary<string, object>;
            RoundData.MemberID[i] = member["mem_no"].ToString();
            RoundData.NotMemberID[i] = member["not_mem_no"].ToString();
            RoundData.MemberName[i] = member["mem_name"].ToString();
            RoundData.TeeID[i] = member["tee_id"].ToString();
            RoundData.CancelFlg[i] = member["cancel_flg"].ToString();
            RoundData.FriendID[i] = member["friend_no"].ToString();

            // score_list is keyed by one-based hole numbers as strings, so hole index h reads key
            // h+1.
            Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
            for(int h=0; h<RoundData.Score.GetLength(1); h++){
                Dictionary<string, object> eachScore = scoreList[(h+1).ToString()] as Dictionary<string, object>;
                RoundData.ScoreInputFlg[i,h] = eachScore["score_flg"].ToString();
                RoundData.Score[i,h] = int.Parse(eachScore["score"].ToString());
                // A server score of 0 is stored as -1, so "no score" is always negative on the
                // device, which is the value SetData and the save button check for.
                if(RoundData.Score[i,h] == 0){
                    RoundData.Score[i,h] = -1;
                }
                RoundData.Putt[i,h] = int.Parse(eachScore["pat"].ToString());
                RoundData.Point[i,h] = int.Parse(eachScore["point"].ToString());
            }
        }

        // フラグを初期設定に戻す
        RoundData.UpdateFlg = new bool[HOLE_MAX];
        // 引継ぎデータ保存
        Util.SaveScoreData(true);

        SetData();
    }

    /// <summary>
    /// This handler and the next two are passed as the maintenance, network and timeout callbacks
    /// to every API call here. Each only shows a message.
    /// </summary>
    private void Maintenance(){
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"+System.Environment.NewLine+"ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }

    private void NetworkDisable () {
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    private void Timeout () {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// Shared failure handler. It reads a status text from the reply headers and picks a popup by
    /// the HTTP code found in it.
    /// </summary>
    private void Fail(WWW www){
        string reasonPhrase = string.Empty;
        try {
            if (www.responseHeaders.ContainsKey("STATUS")) {
                reasonPhrase = www.responseHeaders["STATUS"];
            } else {
                reasonPhrase = www.responseHeaders["NULL"];
            }
        }
        catch(Exception e) {
            reasonPhrase = www.error;
        }
        Debug.Log("InputRoundResponseCode:" + reasonPhrase);

        // Codes are found with Contains, so a reason phrase matches whichever code comes first in
        // this chain of checks.
        if (reasonPhrase.Contains("400")) {
            Popup.PopupMessageBox("システムエラーです。", null);
        } else if (reasonPhrase.Contains("401") || reasonPhrase.Contains("No authentication challenges found")) {
            // A 401, or that authentication message, shows a notice that the data was taken over,
            // then goes to the first scene through Util.GoFirstScene.
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
        } else if (reasonPhrase.Contains("404")) {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        } else if (reasonPhrase.Contains("405")) {
            Popup.PopupMessageBox("NGワードです。", null);
        } else if (reasonPhrase.Contains("406")) {
            Popup.PopupMessageBox("データがありません。", null);
        } else if (reasonPhrase.Contains("403")) {
            // A 403 shows nothing and only stops the indicator.
            Popup.StopIndicator();
        } else {
            Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// Copies the server's scores into RoundData like the handler above, but leaves UpdateFlg
    /// unchanged. It then saves, redraws and starts the leaderboard refresh: ListRound, then
    /// ListSuccess, then GetEvent, then GetEventSuccess.
    /// </summary>
    private void GetScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[InputScore] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[InputScore] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("InputScoreでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("InputScoreでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        List<object> memberData = json["member_list"] as List<object>;

        // サーバーから受け取ったデータをローカルに保存
        for(int i=0; i<RoundData.MemberID.Length; i++){
            if(i >= memberData.Count){
                RoundData.MemberID[i] = string.Empty;
                RoundData.NotMemberID[i] = string.Empty;
                RoundData.MemberName[i] = string.Empty;
                RoundData.TeeID[i] = string.Empty;
                RoundData.CancelFlg[i] = string.Empty;
                RoundData.FriendID[i] = string.Empty;
                for(int h=0; h<HOLE_MAX; h++){
                    RoundData.ScoreInputFlg[i,h] = string.Empty;
                    RoundData.Score[i,h] = -1;
                    RoundData.Putt[i,h] = 2;
                    RoundData.Point[i,h] = -1000;
                }
                continue;
            }

            Dictionary<string, object> member = memberData[i] as Dictionary<string, object>;
            RoundData.MemberID[i] = member["mem_no"].ToString();
            RoundData.NotMemberID[i] = member["not_mem_no"].ToString();
            RoundData.MemberName[i] = member["mem_name"].ToString();
            RoundData.TeeID[i] = member["tee_id"].ToString();
            RoundData.CancelFlg[i] = member["cancel_flg"].ToString();
            RoundData.FriendID[i] = member["friend_no"].ToString();

            Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
            for(int h=0; h<HOLE_MAX; h++){
                Dictionary<string, object> eachScore = scoreList[(h+1).ToString()] as Dictionary<string, object>;
                RoundData.ScoreInputFlg[i,h] = eachScore["score_flg"].ToString();
                RoundData.Score[i,h] = int.Parse(eachScore["score"].ToString());
                if(RoundData.Score[i,h] == 0){
                    RoundData.Score[i,h] = -1;
                }
                RoundData.Putt[i,h] = int.Parse(eachScore["pat"].ToString());
                RoundData.Point[i,h] = int.Parse(eachScore["point"].ToString());
            }
        }

        // Saved before SetData, so the carry-over data on the device matches what is drawn.
        Util.SaveScoreData(true);

        SetData();

        // リーダーボードの更新
        Popup.StartIndicator();
        // SetData has just stopped the indicator, so it is started again for the leaderboard
        // chain.
        Hashtable param = new Hashtable();
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("list_type", RoundData.ListType);

        IDictionary sendparam = param;

        API.ListRound
        (
            this
          , sendparam
          , Maintenance
          , NetworkDisable
          , Timeout
	        , ListSuccess
          , Fail
        );
    }

    /// <summary>
    /// Finds this round's event sequence in the round list, then asks for the event's long-drive
    /// and near-pin data.
    /// </summary>
    private void ListSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        if(!json.ContainsKey("result")){
            Debug.LogError("ListRoundでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("ListRoundでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // Every round whose compe_seq matches sets EventSeq, so the last match wins. With no
        // match, EventSeq keeps its old value.
        List<object> roundList = json["round_list"] as List<object>;
        foreach(object roundItem in roundList){
            Dictionary<string, object> round = roundItem as Dictionary<string, object>;
            if(round["compe_seq"].ToString() == RoundData.CompeSeq){
                RoundData.EventSeq = round["event_seq"].ToString();
            }
        }

        // The GetEvent request uses the EventSeq that the loop above has just set.
        Hashtable param = new Hashtable();
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("event_seq", RoundData.EventSeq);

        IDictionary sendparam = param;

        // リーダーボードのドラコン飛距離、ニアピン距離情報を取得する
        API.GetEvent(
            this
            , sendparam
            , Maintenance
            , NetworkDisable
            , Timeout
            , GetEventSuccess
            , GetEventFail
        );
    }

    /// <summary>
    /// Rebuilds DrNearList from the event reply and stores the event mode and its start and end
    /// times. It stops the indicator only on success.
    /// </summary>
    private void GetEventSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[GetEvent] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[GetEvent] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("GetEventでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("GetEventでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // DrNearList rows follow the order of this course list. That is the same order SetData
        // uses to find outCourseIndex and inCourseIndex.
        Dictionary<string, string>[] courseList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        Dictionary<string, object> cMatList = json["drnear_list"] as Dictionary<string, object>;

        int courseListCount = courseList.Length;
        // A new array of null entries, one row per course and nine columns, replaces the old one.
        // Courses missing from drnear_list keep null rows, so both buttons stay hidden for their
        // holes.
        RoundData.DrNearList = new string[courseListCount,9];
        for(int i=0; i<RoundData.DrNearList.GetLength(0); i++){
            string courseID = courseList[i]["course_id"];

            // データを取得する
            if(cMatList.ContainsKey(courseID)){
                // Column k reads the nine-hole key k+1 as a string.
                Dictionary<string, object> drNear = cMatList[courseID] as Dictionary<string, object>;
                for(int k=0; k<RoundData.DrNearList.GetLength(1); k++){
                    RoundData.DrNearList[i,k] = drNear[(k+1).ToString()].ToString();
                }
            }
        }
        // EventMode is later read by HoleoutSuccess. Modes 2 and 3 send an extra event-score call.
        RoundData.EventMode = int.Parse(json["event_mode"].ToString());
        RoundData.EventStartTime = json["event_start"].ToString();
        RoundData.EventEndTime = json["event_end"].ToString();

        Popup.StopIndicator();
    }

    /// <summary>
    /// On failure, only the indicator is stopped, and DrNearList and the event fields keep their
    /// old values.
    /// </summary>
    private void GetEventFail(WWW www){
        Popup.StopIndicator();
    }

    /// <summary>
    /// Does nothing while a popup is showing. flipScript.IsButton is set before the confirm box
    /// appears, and Cancel sets it again.
    /// </summary>
    public void OnClickSaveAndEnd(){
        if(Popup.IsView){
            return;
        }
        flipScript.IsButton = true;
        Popup.PopupYesCancelBox("スコアを保存してラウンドを終了します。"+System.Environment.NewLine+"よろしいですか？"+System.Environment.NewLine+"終了したラウンドは履歴から確認することができます。", SaveAndEnd, null);
    }

    /// <summary>
    /// With no hole flagged in UpdateFlg, scores are not sent and the chain goes straight to the
    /// shot upload. Otherwise the scores are sent first, and HoleoutInputScoreSuccess continues
    /// with the shot upload.
    /// </summary>
    private void SaveAndEnd(){
        // データの変更点なし
        if(System.Array.IndexOf(RoundData.UpdateFlg, true) < 0){
            // ストロークデータの収集
            UpLoadStrokePoint();
        }else{
            InputScore(HoleoutInputScoreSuccess);
        }
    }

    /// <summary>
    /// The last step of ending a round, after the shots are uploaded. In ROUND status it saves the
    /// carry-over data with false. Event modes 2 and 3 then post the event score. Otherwise it
    /// shows the success popup.
    /// </summary>
    private void HoleoutSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[Holeout] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[Holeout] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("Holeoutでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("Holeoutでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // ラウンド終了
        if(RoundData.Status == RoundData.ROUND_STATUS.ROUND){
            // 引継ぎデータ保存(完全にオフライン状態)
            Util.SaveScoreData(false);
        }

        // イベント用ラウンド
        if(RoundData.EventMode == 2 || RoundData.EventMode == 3){
            // The event-score call sends both event_seq and compe_seq. Success leads to the same
            // popup and HoleoutEnd.
            Hashtable param = new Hashtable();
            param.Add("mem_no", OwnerData.MemberID);
            param.Add("device_id", Util.GetDeviceID());
            param.Add("event_seq", RoundData.EventSeq);
            param.Add("compe_seq", RoundData.CompeSeq);

            IDictionary sendparam = param;

            API.SetOpenEventScore(
                this,
                sendparam,
                Maintenance,
                NetworkDisable,
                Timeout,
                SetOpenEventScoreSuccess,
                Fail
            );
        }else{
            // ポップアップの表示
            Popup.PopupMessageBox("保存に成功しました。", HoleoutEnd);
        }
    }

    /// <summary>
    /// Checks the event-score reply the same way as the other handlers, then shows the success
    /// popup, which leads on to HoleoutEnd.
    /// </summary>
    private void SetOpenEventScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[SetOpenEventScoreSuccess] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[SetOpenEventScoreSuccess] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("SetOpenEventScoreSuccessでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("SetOpenEventScoreSuccessでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // ポップアップの表示
        Popup.PopupMessageBox("保存に成功しました。", HoleoutEnd);
    }

    /// <summary>
    /// A live round goes back to Top. The history-edit path, which OnClickSimulationEnd also routes
    /// through SaveAndEnd, goes back to HistoryRound.
    /// </summary>
    private void HoleoutEnd () {
        if(RoundData.Status == RoundData.ROUND_STATUS.ROUND){
            Shutter.BackPrevScene("Top");
        }else{
            Shutter.BackPrevScene("HistoryRound");
        }
    }

    /// <summary>
    /// Runs after the score upload in the end-of-round path. It clears the pending-edit flags,
    /// saves with false and continues to the shot upload. The member list in the reply is not
    /// copied back.
    /// </summary>
    private void HoleoutInputScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[Holeout] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[Holeout] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("Holeoutでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("Holeoutでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // フラグを初期設定に戻す
        RoundData.UpdateFlg = new bool[HOLE_MAX];
        // 引継ぎデータ保存(完全にオフライン状態)
        Util.SaveScoreData(false);

        // ストロークデータの収集
        UpLoadStrokePoint();
    }

    /// <summary>
    /// Same guard as save-and-end. The confirm box warns that the round will not be kept in
    /// history.
    /// </summary>
    public void OnClickAbortRound(){
        if(Popup.IsView){
            return;
        }
        flipScript.IsButton = true;
        Popup.PopupYesCancelBox("保存しないで終了すると履歴には残らず、ラウンド一覧からも削除されます。"+System.Environment.NewLine+"よろしいですか？", AbortRound, null);
    }

    /// <summary>
    /// With no pending edits, the abort request goes out at once. Otherwise the scores are sent
    /// first, and AbortInputScoreSuccess sends the same abort request. Both paths end in
    /// AbortSuccess.
    /// </summary>
    private void AbortRound(){
        if(System.Array.IndexOf(RoundData.UpdateFlg, true) < 0){
            // ここで処理終了
            Popup.StartIndicator();
            Hashtable param = new Hashtable();
            param.Add("mem_no", OwnerData.MemberID);
            param.Add("device_id", Util.GetDeviceID());
            param.Add("compe_seq", RoundData.CompeSeq);
            param.Add("group_id", RoundData.GroupID);
            param.Add("locate_flg", RoundData.LocateFlg);
            param.Add("navi_flg", RoundData.NaviFlg);

            IDictionary sendparam = param;

            API.AbortRoundJson
            (
                this
                , sendparam
                , Maintenance
                , NetworkDisable
                , Timeout
                , AbortSuccess
                , Fail
            );
        }else{
            // InputScore starts its own indicator, so none is started on this branch.
            InputScore(AbortInputScoreSuccess);
        }
    }

    /// <summary>
    /// After a successful abort, the data is saved with false and the scene returns to Top.
    /// </summary>
    private void AbortSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[Abort] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[Abort] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("Abortでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("Abortでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // 引継ぎデータ保存(オフライン)
        Util.SaveScoreData(false);
        Shutter.BackPrevScene("Top");
    }

    /// <summary>
    /// Score upload before an abort: clears the flags, saves with true, then sends the same abort
    /// parameters as AbortRound, which lead to AbortSuccess.
    /// </summary>
    private void AbortInputScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[Holeout] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[Holeout] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("Holeoutでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("Holeoutでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // フラグを初期設定に戻す
        RoundData.UpdateFlg = new bool[HOLE_MAX];
        // 引継ぎデータ保存
        Util.SaveScoreData(true);

        // ここで処理終了
        Hashtable param = new Hashtable();
        // These parameters must match the ones AbortRound sends directly, because both paths call
        // the same abort API.
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("compe_seq", RoundData.CompeSeq);
        param.Add("group_id", RoundData.GroupID);
        param.Add("locate_flg", RoundData.LocateFlg);
        param.Add("navi_flg", RoundData.NaviFlg);

        IDictionary sendparam = param;

        API.AbortRoundJson
        (
            this
            , sendparam
            , Maintenance
            , NetworkDisable
            , Timeout
            , AbortSuccess
            , Fail
        );
    }

    /// <summary>
    /// Interrupting only syncs with the server and shows a saved popup. Closing it goes to Top
    /// through GoTop.
    /// </summary>
    public void OnClickInterrupt(){
        if(Popup.IsView){
            return;
        }

        Popup.StartIndicator();
        RoundData.ServerSync (this, ShowInterruptMessage);
    }

    private void ShowInterruptMessage(){
        Popup.PopupMessageBox("保存に成功しました。", GoTop);
    }

    private void GoTop(){
        Shutter.BackPrevScene("Top");
    }

    /// <summary>
    /// Clears pending edits before copying the server member list into RoundData, then saves with
    /// true and returns to Top without a popup.
    /// </summary>
    private void InterruptInputScoreSuccess(WWW www){
        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[Holeout] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[Holeout] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("Holeoutでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("Holeoutでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // フラグを初期設定に戻す
        RoundData.UpdateFlg = new bool[HOLE_MAX];

        // The copying loop below works the same as in InputScoreSuccess, including clearing slots
        // beyond the list and mapping a server score of 0 to -1.
        List<object> memberData = json["member_list"] as List<object>;

        // サーバーから受け取ったデータをローカルに保存
        for(int i=0; i<RoundData.MemberID.Length; i++){
            if(i >= memberData.Count){
                RoundData.MemberID[i] = string.Empty;
                RoundData.NotMemberID[i] = string.Empty;
                RoundData.MemberName[i] = string.Empty;
                RoundData.TeeID[i] = string.Empty;
                RoundData.CancelFlg[i] = string.Empty;
                RoundData.FriendID[i] = string.Empty;
                for(int h=0; h<HOLE_MAX; h++){
                    RoundData.ScoreInputFlg[i,h] = string.Empty;
                    RoundData.Score[i,h] = -1;
                    RoundData.Putt[i,h] = 2;
                    RoundData.Point[i,h] = -1000;
                }
                continue;
            }

            Dictionary<string, object> member = memberData[i] as Dictionary<string, object>;
            RoundData.MemberID[i] = member["mem_no"].ToString();
            RoundData.NotMemberID[i] = member["not_mem_no"].ToString();
            RoundData.MemberName[i] = member["mem_name"].ToString();
            RoundData.TeeID[i] = member["tee_id"].ToString();
            RoundData.CancelFlg[i] = member["cancel_flg"].ToString();
            RoundData.FriendID[i] = member["friend_no"].ToString();

            Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
            for(int h=0; h<HOLE_MAX; h++){
                Dictionary<string, object> eachScore = scoreList[(h+1).ToString()] as Dictionary<string, object>;
                RoundData.ScoreInputFlg[i,h] = eachScore["score_flg"].ToString();
                RoundData.Score[i,h] = int.Parse(eachScore["score"].ToString());
                if(RoundData.Score[i,h] == 0){
                    RoundData.Score[i,h] = -1;
                }
                RoundData.Putt[i,h] = int.Parse(eachScore["pat"].ToString());
                RoundData.Point[i,h] = int.Parse(eachScore["point"].ToString());
            }
        }

        // 引継ぎデータ保存
        Util.SaveScoreData(true);

        // ここで処理終了
        Shutter.BackPrevScene("Top");
    }

    /// <summary>
    /// Builds and sends the score upload for every hole whose UpdateFlg is set. The caller passes
    /// the success callback, which continues its own chain. It starts the indicator but does not
    /// stop it.
    /// </summary>
    private void InputScore (System.Action<WWW> Success) {
        Popup.StartIndicator();

        List<object> memberData = new List<object>();
        for(int i=0; i<4; i++){
            // Stops at the first empty member slot, while SetData only skips empty slots. Members
            // placed after a gap are not sent.
            if(string.IsNullOrEmpty(RoundData.MemberID[i])){
                break;
            }

            Dictionary<string, object> memberInfo = new Dictionary<string, object>();
            for(int h=0; h<RoundData.UpdateFlg.Length; h++){
                if(RoundData.UpdateFlg[h]){
                    // 共通データ
                    Hashtable hole;
                    // Inside this loop the local Hashtable named hole hides the static hole index,
                    // so hole here does not mean the current hole.
                    hole = new Hashtable();
                    // Point is always sent. Score is sent as 0 when the device owner is this
                    // hole's inputter and the local score is the unset -1. Otherwise the raw score
                    // is sent.
                    hole.Add("point", RoundData.Point[i,h]);

                    // 各プレイヤーデータ
                    if(RoundData.ScoreInputFlg[i,h] == OwnerData.MemberID && RoundData.Score[i,h] == -1){
                        hole.Add("score", 0);
                    }else{
                        hole.Add("score", RoundData.Score[i,h]);
                    }
                    // With InputOtherPuttFlg on, pat goes only for holes the owner entered. With
                    // it off, pat -1 goes when the input flag is empty, the owner or "0". In every
                    // other case the key is left out.
                    if(RoundData.InputOtherPuttFlg){
                        if(RoundData.ScoreInputFlg[i,h] == OwnerData.MemberID){
                            hole.Add("pat", RoundData.Putt[i,h]);
                        }
                    }else{
                        if( string.IsNullOrEmpty(RoundData.ScoreInputFlg[i,h])
                            || RoundData.ScoreInputFlg[i,h] == OwnerData.MemberID
                            || RoundData.ScoreInputFlg[i,h] == "0"){
                            hole.Add("pat", -1);
                        }
                    }


                    // Hole-wide statistics go only with slot 0's entry, so the other players' hole
                    // tables carry just point, score and pat.
                    if(i == 0){
                        // 共通データ
                        if(!string.IsNullOrEmpty(RoundData.FairClass[h])){
                            hole.Add("fair_class", RoundData.FairClass[h]);
                        }
                        if(!string.IsNullOrEmpty(RoundData.TeeOffClubClass[h])){
                            hole.Add("tee_off_club_class", RoundData.TeeOffClubClass[h]);
                        }
                        // The bunker flag is sent as "1" or "0", and the counts and yardages as
                        // strings.
                        hole.Add("guard_bunker_flg", (RoundData.GuardBunkerFlg[h])?"1":"0");
                        hole.Add("penalty_count", RoundData.PenaltyCount[h].ToString());
                        hole.Add("ob_count", RoundData.OBCount[h].ToString());
                        hole.Add("dr_yds", RoundData.DrYds[h].ToString());
                        hole.Add("near_yds", RoundData.NearYds[h].ToString());

                        // 計算項目
                        string par_on_flg = "0";
                        // Strokes to reach the green are score minus putts. par_on_flg is "1" when
                        // par minus those strokes is at least 2. For example, par 4, score 4, 2
                        // putts gives 4 - 2 = 2, so "1". Score 5 with 2 putts gives 1, so "0".
                        if((RoundData.Par[h] - (RoundData.Score[i,h] - RoundData.Putt[i,h])) >= 2){
                            par_on_flg = "1";
                        }
                        hole.Add("par_on_flg", par_on_flg);

                        // "0" means no guard bunker. With a bunker, one putt or fewer counts as a
                        // sand save ("1"), and more putts give "2".
                        string sand_save_flg = "0";
                        if(RoundData.GuardBunkerFlg[h]){
                            if(RoundData.Putt[i,h] <= 1){
                                sand_save_flg = "1";
                            }else{
                                sand_save_flg = "2";
                            }
                        }
                        hole.Add("sand_save_flg", sand_save_flg);
                    }
                    // Holes are keyed by one-based number, and only flagged holes appear, so an
                    // unflagged hole's key is absent.
                    memberInfo[(h+1).ToString()] = hole;
                }
            }
            // Each member entry carries both IDs and that member's table of flagged holes.
            Hashtable mem = new Hashtable();
            mem.Add("mem_no", RoundData.MemberID[i]);
            mem.Add("not_mem_no", RoundData.NotMemberID[i]);
            mem.Add("score_list", memberInfo);

            memberData.Add(mem);
        }

        Hashtable param = new Hashtable();
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("compe_seq", RoundData.CompeSeq);
        param.Add("group_id", RoundData.GroupID);
        param.Add("member_list", memberData);

        IDictionary sendparam = param;

        API.InputScoreJson
        (
            this
          , sendparam
          , Maintenance
          , NetworkDisable
          , Timeout
          , Success
          , Fail
        );
    }

    /// <summary>
    /// Sends every hole's shot positions, then SetStrokePointSuccess sends the hole-out request.
    /// Public, so other code can call it too.
    /// </summary>
    public void UpLoadStrokePoint()
    {
        Popup.StartIndicator();

        Dictionary<string, object> holes = new Dictionary<string, object>();
        for(int h=0; h<ShotPosition.HOLE_TABLE_SIZE; h++)
        {
            Dictionary<string, object> shot_datas = new Dictionary<string, object>();
            // Shot indices run from 1 to SHOT_COUNT_TABLE_SIZE - 2, so the first and last table
            // entries are never sent. For a size of 10, shots 1 to 8 are sent, keyed "1" to "8".
            for(int s=1; s<ShotPosition.SHOT_COUNT_TABLE_SIZE-1; s++)
            {
                string shot_flg_ = "0";
                if(ShotPosition.ShotPositionFlag[h,s])
                    shot_flg_ = "1";

                Dictionary<string, object> shot_data_ = new Dictionary<string, object>();
                shot_data_["flg"] = shot_flg_;
                // The custom format "##0" writes a whole number with at least one digit. A
                // fractional distance such as 123.6 becomes "124", and 0.4 becomes "0".
                shot_data_["yds"] = ShotPosition.ShotDistance[h,s].ToString("##0");
                shot_data_["x"] = ShotPosition.ShotPositionX[h, s].ToString();
                shot_data_["y"] = ShotPosition.ShotPositionY[h, s].ToString();

                shot_datas[s.ToString()] = shot_data_;
            }

            // Holes are keyed one-based, so table row 0 is sent as "1".
            holes[(h+1).ToString()] = shot_datas;
        }

        Hashtable param = new Hashtable();
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("compe_seq", RoundData.CompeSeq);
        param.Add("stroke_list", holes);

        IDictionary sendparam = param;

        API.SetStrokePoint
        (
            this
            , sendparam
            , Maintenance
            , NetworkDisable
            , Timeout
            , SetStrokePointSuccess
            , Fail
        );
    }

    /// <summary>
    /// After the shots upload, sends the hole-out request with the location and navi flags. Its
    /// reply goes to HoleoutSuccess, which finishes the end-of-round chain.
    /// </summary>
    private void SetStrokePointSuccess(WWW www){

        Dictionary<string, object> json = Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in json.Keys) {
            try{
                Debug.Log("[SetStrokePoint] " + key + " -> " + json[key].ToString());
            }catch (System.NullReferenceException e){
                Debug.Log("[SetStrokePoint] " + key + " -> null");
            }
        }

        if(!json.ContainsKey("result")){
            Debug.LogError("SetStrokePointでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int resultNumber = -1;
        if(!int.TryParse(json["result"].ToString(), out resultNumber)){
            Debug.LogError("SetStrokePointでresultの変換に失敗したよ！["+json["result"]+"]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // ここで処理終了
        Hashtable param = new Hashtable();
        // These parameters match the abort request, but here they go to the hole-out API.
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("compe_seq", RoundData.CompeSeq);
        param.Add("group_id", RoundData.GroupID);
        param.Add("locate_flg", RoundData.LocateFlg);
        param.Add("navi_flg", RoundData.NaviFlg);

        IDictionary sendparam = param;

        API.HoleoutRoundJson
        (
            this
            , sendparam
            , Maintenance
            , NetworkDisable
            , Timeout
            , HoleoutSuccess
            , Fail
        );
    }

    /// <summary>
    /// In SIMULATION, confirming leaves for Top. In HISTORY, confirming runs SaveAndEnd, which
    /// returns to HistoryRound when done. Other statuses do nothing.
    /// </summary>
    public void OnClickSimulationEnd(){
        if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
            Popup.PopupYesCancelBox("シミュレーションを終了しますか？", ReturnTop, Cancel);
        }else if(RoundData.Status == RoundData.ROUND_STATUS.HISTORY){
            Popup.PopupYesCancelBox("ラウンド編集を保存して終了しますか？", SaveAndEnd, Cancel);
        }
    }

    /// <summary>
    /// Cancelling a confirm box sets flipScript.IsButton again, the same flag set before the box
    /// opened.
    /// </summary>
    private void Cancel(){
        flipScript.IsButton = true;
    }

    private void ReturnTop(){
        Shutter.BackPrevScene("Top");
    }

    /// <summary>
    /// Does nothing in simulation. Otherwise it syncs first, so RoundInfo opens with current server
    /// data.
    /// </summary>
    public void OnClickRoundInfo(){
        if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
            return;
        }
        Popup.StartIndicator();
        RoundData.ServerSync (this, GoRoundInfo);
    }

    /// <summary>
    /// Stores the return scene and the request parameters in RoundInfo's static fields before
    /// switching, so RoundInfo can load its data and come back.
    /// </summary>
    private void GoRoundInfo(){
        RoundInfo.PrevScene = "RoundScore";

        Hashtable param = new Hashtable();
        param.Add("mem_no", OwnerData.MemberID);
        param.Add("device_id", Util.GetDeviceID());
        param.Add("compe_seq", RoundData.CompeSeq);
        param.Add("event_seq", RoundData.EventSeq);
        param.Add("group_id", RoundData.GroupID);
        IDictionary sendparam = param;
        RoundInfo.SendData = sendparam;
        Shutter.GoNextScene ("RoundInfo");
    }

    /// <summary>
    /// Opens the long-drive board for the current hole, not the monthly board. The zero-based hole
    /// index is passed unchanged.
    /// </summary>
    public void OnClickDracon(){
        LeaderBoardDN.IsMonthly = false;
        LeaderBoardDN.IsNearpin = false;
        LeaderBoardDN.Hole = hole;
        Shutter.GoNextScene ("LeaderBoardDN");
    }

    /// <summary>
    /// Same as OnClickDracon, but with IsNearpin set to true.
    /// </summary>
    public void OnClickNearpin(){
        LeaderBoardDN.IsMonthly = false;
        LeaderBoardDN.IsNearpin = true;
        LeaderBoardDN.Hole = hole;
        Shutter.GoNextScene ("LeaderBoardDN");
    }

    /// <summary>
    /// In simulation the server sync is skipped and the score card opens at once. Otherwise it
    /// opens after ServerSync.
    /// </summary>
    public void OnClickScoreCard(){
        flipScript.IsButton = true;
        if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
            GoScoreCard();
        }else{
            Popup.StartIndicator();
            RoundData.ServerSync(this, GoScoreCard);
        }
    }

    /// <summary>
    /// Records the current scene so ScoreCard can return, and forces landscape before the switch.
    /// It uses ChangeScene rather than GoNextScene.
    /// </summary>
    private void GoScoreCard(){
        ScoreCard.PrevScene = Application.loadedLevelName;
        Screen.orientation = ScreenOrientation.Landscape;
        Shutter.ChangeScene("ScoreCard");
    }
}
