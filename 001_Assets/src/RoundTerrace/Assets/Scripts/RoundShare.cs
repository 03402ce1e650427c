/// <summary>
/// Shows a round's competition details on a share-settings screen and lets the user link the round
/// to that event, unlink it, or join an open competition. Start takes one of two paths. When
/// RoundData has no competition sequence, or its event sequence equals it, the data already placed
/// in the static responceData is laid out at once. Otherwise the round is requested through
/// API.GetRound and the reply is laid out in GetRoundSuccess. SetInfoColumn fills the fixed scene
/// texts, then stacks prefab rows for every group and member under ContentObject. The share button
/// either posts API.LinkEvent (when IsRoundSetting was set), finishing in LinkEventSuccess, or
/// copies event data into other screens' static fields and changes scene.
/// </summary>
public class RoundShare : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Button_S shows LINK when no event is linked to the round and UNLINK when one is, matching
    /// the link_mode that OnClickShare later sends (1 or 2).
    /// </summary>
    private const string LINK = "共有";
    private const string UNLINK = "共有解除";

    /// <summary>
    /// Round data read by SetInfoColumn and OnClickShare. It holds keys such as golf_course_id,
    /// event_code, event_pass, event_name, play_date, mk_mem_name, info, group_list and event_seq.
    /// Being static, it outlives this component: other code fills it through the setter before the
    /// screen starts, and GetRoundSuccess replaces it with the server reply.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, object> responceData;
    public UnityEngine.GameObject separatePanelPrefub;
    public UnityEngine.GameObject headerTextPrefub;
    public UnityEngine.GameObject contentTextPrefub;
    /// <summary>
    /// When true, the share button calls the server through LinkEvent; LinkEventSuccess and
    /// OnClickReturn reset it to false so the next visit starts in the other mode.
    /// </summary>
    private static bool isRoundSetting;
    /// <summary>
    /// Open-competition mode: Start uses a different title, font size and button label, and
    /// OnClickShare routes to CourseSetting instead of back to MemberSetting.
    /// </summary>
    private static bool openEventFlg;
    /// <summary>
    /// Set to true by OnClickShare when it requests link mode 1 and false for mode 2.
    /// </summary>
    private bool linkRelease;

    private string bufStartDate = string.Empty;
    private string bufEndDate = string.Empty;

    /// <summary>
    /// One-shot return target: OnClickReturn uses it once and clears it, so the next return falls
    /// back to the RoundData-based choice.
    /// </summary>
    private static string prevScene = string.Empty;

    /// <summary>
    /// Write-only: this class never hands the dictionary back out. On the path where Start makes no
    /// request, it must be assigned before Start runs, because SetInfoColumn indexes it directly.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, object> ResponceData
    {
        set
        {
            responceData = value;
        }
    }
    
    /// <summary>
    /// Write-only switch set by other code before this scene loads; it selects the LinkEvent path
    /// in OnClickShare.
    /// </summary>
    public static bool IsRoundSetting
    {
        set
        {
            isRoundSetting = value;
        }
    }

    /// <summary>
    /// Write-only flag read by Start for the title and button label and by OnClickShare for the
    /// next scene.
    /// </summary>
    public static bool OpenEventFlg
    {
        set
        {
            openEventFlg = value;
        }
    }

    /// <summary>
    /// Write-only; a non-empty value makes OnClickReturn go back to that scene instead of
    /// RoundSetting or RoundSeach.
    /// </summary>
    public static string PrevScene
    {
        set
        {
            prevScene = value;
        }
    }

    private void Start()
    {
        // No competition sequence, or an event sequence equal to the competition sequence, means
        // no other event is linked yet. The same test appears in OnClickShare to choose link_mode
        // 1, so the two must stay in step.
        if (string.IsNullOrEmpty(RoundData.CompeSeq)
            || RoundData.EventSeq == RoundData.CompeSeq)
        {
			//コンペ情報なしの場合
            if (openEventFlg)
            {
                // Title font is 36 in open-competition mode and 48 in both share-settings titles.
                UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().text = "オープンコンペ情報";
                UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().fontSize = 36;
                ((UnityEngine.UI.Text)UnityEngine.GameObject.Find("Button_S").transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>()).text = "参加する";
            }
            else
            {
                UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().text = "共有設定";
                UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().fontSize = 48;
                ((UnityEngine.UI.Text)UnityEngine.GameObject.Find("Button_S").transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>()).text = LINK;
            }

            // No request is made on this path: the layout comes straight from the preset
            // responceData, and SetInfoColumn's final StopIndicator runs without a matching
            // StartIndicator.
            this.SetInfoColumn();

        }
        else
        {
            //コンペ共有解除
            UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().text = "共有設定";
            UnityEngine.GameObject.Find("Title_Text").GetComponent<UnityEngine.UI.Text>().fontSize = 48;
            ((UnityEngine.UI.Text)UnityEngine.GameObject.Find("Button_S").transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>()).text = UNLINK;

            //一旦コンテンツ領域をなくして、通信情報が来たら表示する形にする
            var rect = UnityEngine.GameObject.Find("Scroll_List").GetComponent<UnityEngine.RectTransform>();
            // Only the height is zeroed and the width is kept; SetInfoColumn later sets the real
            // height from the stacked rows.
            var size = UnityEngine.GameObject.Find("Scroll_List").GetComponent<UnityEngine.RectTransform>().sizeDelta;
            rect.sizeDelta = new UnityEngine.Vector2(size.x, 0);
            
            // The indicator runs until SetInfoColumn calls StopIndicator after the reply has been
            // laid out.
            Popup.StartIndicator();
            // Request keys: member number, device id, competition and event sequences, and group
            // id from RoundData; the reply's body becomes responceData in GetRoundSuccess.
            System.Collections.IDictionary param = new System.Collections.Hashtable {
                       { "mem_no", OwnerData.MemberID }, 
                       { "device_id", Util.GetDeviceID() }, 
                       { "compe_seq", RoundData.CompeSeq }, 
                       { "event_seq", RoundData.EventSeq }, 
                       { "group_id", RoundData.GroupID }
                   };

            // Callbacks in order: maintenance, network unavailable and timeout take no argument
            // and only show a message; success goes to GetRoundSuccess, and failure goes to Fail
            // with the WWW for status inspection.
            API.GetRound(this, param, 
                new System.Action(this.Maintenance),
                new System.Action(this.NetworkDisable),
                new System.Action(this.Timeout),
                new System.Action<UnityEngine.WWW>(this.GetRoundSuccess),
                new System.Action<UnityEngine.WWW>(this.Fail));
        }
    }
    
    /// <summary>
    /// Lays out the whole screen from responceData. It fills the fixed texts and shifts them down
    /// if the course name wraps, then sizes InfoText to its content. Next it clears and rebuilds
    /// the dynamic rows under ContentObject, and last it sets the Scroll_List height. It also
    /// copies pass, name, play date and info into RoundData. A missing key in responceData throws
    /// KeyNotFoundException before the layout finishes.
    /// </summary>
    private void SetInfoColumn()
    {
        UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.UI.Text>().text = DBUtil.GetGolfCourseName(responceData["golf_course_id"].ToString());
        var sizeDelta = UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.RectTransform>().sizeDelta;

        bool changeLine = false;
        float yCorrectionValue = 0;
        // A preferred width wider than the box means the course name needs more lines. The box
        // then grows to preferredHeight and every item below moves down by yCorrectionValue.
        // Example: preferredHeight 96 gives a shift of 96 - 40 = 56.
        if (UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.UI.Text>().preferredWidth > sizeDelta.x) {
            yCorrectionValue = UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.UI.Text>().preferredHeight - 40;
            sizeDelta.y = UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.UI.Text>().preferredHeight;
            changeLine = true;

            UnityEngine.GameObject.Find("GolfCourseText").GetComponent<UnityEngine.RectTransform>().sizeDelta = sizeDelta;
        }

        string eventCode = string.Empty;
        // Inserts a space before characters 2 and 6, so "ABCDEFGHIJ" is shown as "AB CDEF GHIJ"; a
        // code of 2 characters or fewer gets no space.
        for (int i = 0; i < responceData["event_code"].ToString().Length; i++)
        {
            if (i == 2 || i == 6)
            {
                eventCode += " ";
            }
            eventCode += responceData["event_code"].ToString()[i];
        }
        UnityEngine.GameObject.Find("EventCodeText").GetComponent<UnityEngine.UI.Text>().text = eventCode;
        UnityEngine.GameObject.Find("EventPassText").GetComponent<UnityEngine.UI.Text>().text = responceData["event_pass"].ToString();
        // Pass, name, play date and info are also stored in RoundData so that later screens can
        // read them without this dictionary.
        RoundData.RoundPass = responceData["event_pass"].ToString();
        UnityEngine.GameObject.Find("EventNameText").GetComponent<UnityEngine.UI.Text>().text = Util.FitString(responceData["event_name"].ToString(), UnityEngine.GameObject.Find("EventNameText").transform);
        RoundData.RoundName = responceData["event_name"].ToString();
        
        UnityEngine.GameObject.Find("PlayDateText").GetComponent<UnityEngine.UI.Text>().text = responceData["play_date"].ToString();
        RoundData.PlayDate = responceData["play_date"].ToString();
        UnityEngine.GameObject.Find("CreateText").GetComponent<UnityEngine.UI.Text>().text = Util.FitString(responceData["mk_mem_name"].ToString(), UnityEngine.GameObject.Find("CreateText").transform);
        
        // Every fixed item that sits below the course name is moved by the same amount, so their
        // relative spacing is kept. A new fixed element added below the course name must be
        // shifted here too, or it will overlap.
        if (changeLine == true)
        {
            var tempPos1 = UnityEngine.GameObject.Find("GolfCourseSeparatePanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos1.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("GolfCourseSeparatePanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos1;
            
            var tempPos2 = UnityEngine.GameObject.Find("EventCodeText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos2.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventCodeText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos2;
            
            var tempPos3 = UnityEngine.GameObject.Find("EventCodeHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos3.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventCodeHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos3;
            
            var tempPos4 = UnityEngine.GameObject.Find("EventPassText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos4.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventPassText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos4;
            
            var tempPos5 = UnityEngine.GameObject.Find("EventPassHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos5.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventPassHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos5;
            
            var tempPos6 = UnityEngine.GameObject.Find("EventNameText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos6.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventNameText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos6;
            
            var tempPos7 = UnityEngine.GameObject.Find("EventNameHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos7.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("EventNameHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos7;
            
            var tempPos8 = UnityEngine.GameObject.Find("PlayDateText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos8.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("PlayDateText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos8;
            
            var tempPos9 = UnityEngine.GameObject.Find("PlayDateHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos9.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("PlayDateHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos9;
            
            var tempPos10 = UnityEngine.GameObject.Find("CreateText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos10.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("CreateText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos10;
            
            var tempPos11 = UnityEngine.GameObject.Find("CreateHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos11.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("CreateHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos11;
            
            var tempPos12 = UnityEngine.GameObject.Find("SeparatePanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos12.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("SeparatePanel").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos12;
            
            var tempPos13 = UnityEngine.GameObject.Find("InfoHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            tempPos13.y -= yCorrectionValue;
            UnityEngine.GameObject.Find("InfoHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition = tempPos13;
        }

        // InfoText must get its text before preferredHeight is read, because that height is
        // measured from the current text.
        UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.UI.Text>().text = responceData["info"].ToString();
        RoundData.Info = responceData["info"].ToString();
        float bufInfoPrferHeight = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.UI.Text>().preferredHeight;
        var infoTextRectTrans = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>();
        var infoTemppos = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        float posX = infoTemppos.x;
        var infoHeaderTemppos = UnityEngine.GameObject.Find("InfoHeaderText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        float posY = infoHeaderTemppos.y;
        var infoHeaderRectTrans = UnityEngine.GameObject.Find("InfoHeaderText").GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Places InfoText directly under InfoHeaderText, centre to centre. Example: header y -500
        // and height 40 with text height 120 gives -500 - 20 - 60 = -580. It uses the header's
        // already shifted position, so the wrap shift above must come first.
        infoTextRectTrans.anchoredPosition = new UnityEngine.Vector2(posX, posY - infoHeaderRectTrans.y / 2 - (bufInfoPrferHeight / 2));
        
        UnityEngine.RectTransform rectTransform = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>();
        var temp = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Height is set to the measured preferred height, so the box fits all lines and the
        // separator below can be stacked from its size.
        rectTransform.sizeDelta = new UnityEngine.Vector2(temp.x, bufInfoPrferHeight);

        var contentObject = UnityEngine.GameObject.Find("ContentObject").transform;
        
        // 以前のメンバーデータを消す
        foreach (UnityEngine.Transform n in contentObject )
        {
            // Removes rows built by a previous call, for example when a reply arrives after an
            // earlier layout. Unity's Destroy takes effect at the end of the frame, so the old
            // children are still in the hierarchy while the new ones are added.
            UnityEngine.MonoBehaviour.Destroy(n.gameObject);
        }

        // The first separator goes directly under InfoText; all dynamic rows chain downward from
        // it.
        var separatePanelObj = UnityEngine.Object.Instantiate(this.separatePanelPrefub) as UnityEngine.GameObject;
        separatePanelObj.transform.SetParent(contentObject, false);
        var pos = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        var size = UnityEngine.GameObject.Find("InfoText").GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Stacking rule used for every row: new y = previous y - previous height/2 - own height/2.
        // Example: InfoText at -580 with height 120 and a separator of height 4 gives -580 - 60 -
        // 2 = -642.
        separatePanelObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(pos.x, pos.y - size.y / 2 - separatePanelObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);

        var playdateHeaderTextObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
        playdateHeaderTextObj.transform.SetParent(contentObject, false);
        var pos2 = separatePanelObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        var size2 = separatePanelObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Each instantiated text gets its font from FontChecker.ReturnMatchFont after its text is
        // set, where text is set at all.
        playdateHeaderTextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(pos2.x, pos2.y - size2.y / 2 - playdateHeaderTextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
        playdateHeaderTextObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(playdateHeaderTextObj.GetComponent<UnityEngine.UI.Text>());

        #region コースの設定
        var groupList = responceData["group_list"] as System.Collections.Generic.List<object>;
        // With no groups the header is hidden but still used as the anchor for pos/size, so the
        // scroll height ends at its position.
        if (groupList.Count == 0)
        {
            playdateHeaderTextObj.SetActive(false);
        }

        // pos/size always track the lowest row placed so far; each group's separator is stacked
        // under them, and they are updated at the end of each group.
        pos = playdateHeaderTextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
        size = playdateHeaderTextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Stays 0 until the group loop or the empty-list case below sets it.
        float scrollHeight = 0;
        // Each group adds a separator, then play-date, OUT course, IN course and start-hole rows,
        // a round-member header, and one row per member, all stacked in that order.
        for (int i = 0; i < groupList.Count; i++)
        {
            // Each group entry must be a dictionary with play_date, out_course_id, in_course_id,
            // start_hole and member_list.
            var groupData = groupList[i] as System.Collections.Generic.Dictionary<string, object>;

            var separatePanel1Obj = UnityEngine.Object.Instantiate(this.separatePanelPrefub) as UnityEngine.GameObject;
            separatePanel1Obj.transform.SetParent(contentObject, false);
            // Only y is computed here; x is kept from the prefab's own anchored position.
            separatePanel1Obj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                separatePanel1Obj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos.y - size.y / 2 - separatePanel1Obj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);


            var playdateHeader1TextObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
            var playdateContent1TextObj = UnityEngine.Object.Instantiate(this.contentTextPrefub) as UnityEngine.GameObject;
            playdateHeader1TextObj.transform.SetParent(contentObject, false);
            playdateContent1TextObj.transform.SetParent(contentObject, false);
            var pos8 = separatePanel1Obj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            var size8 = separatePanel1Obj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
            playdateHeader1TextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                playdateHeader1TextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos8.y - size8.y / 2 - playdateHeader1TextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            // Header and content texts are given the same y, so each pair forms one row, offset
            // only by their prefab x positions.
            playdateContent1TextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                playdateContent1TextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos8.y - size8.y / 2 - playdateContent1TextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            playdateHeader1TextObj.GetComponent<UnityEngine.UI.Text>().text = "プレイ日";
            playdateContent1TextObj.GetComponent<UnityEngine.UI.Text>().text = groupData["play_date"].ToString();
            playdateHeader1TextObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(playdateHeader1TextObj.GetComponent<UnityEngine.UI.Text>());
            playdateContent1TextObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(playdateContent1TextObj.GetComponent<UnityEngine.UI.Text>());

            var outcourseHeaderObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
            var outcourseContentObj = UnityEngine.Object.Instantiate(this.contentTextPrefub) as UnityEngine.GameObject;
            outcourseHeaderObj.transform.SetParent(contentObject, false);
            outcourseContentObj.transform.SetParent(contentObject, false);
            // The next row is stacked under the previous header, not the content text, so row
            // spacing follows the header prefab's height.
            var pos9 = playdateHeader1TextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            var size9 = playdateHeader1TextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
            outcourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                outcourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos9.y - size9.y / 2 - outcourseHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            outcourseContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                outcourseContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos9.y - size9.y / 2 - outcourseContentObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            outcourseHeaderObj.GetComponent<UnityEngine.UI.Text>().text = "OUTコース";
            // Course names are looked up from the round's golf course id combined with the group's
            // OUT and IN course ids.
            outcourseContentObj.GetComponent<UnityEngine.UI.Text>().text = DBUtil.GetCourseName(responceData["golf_course_id"].ToString(), groupData["out_course_id"].ToString());
            outcourseHeaderObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(outcourseHeaderObj.GetComponent<UnityEngine.UI.Text>());
            outcourseContentObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(outcourseContentObj.GetComponent<UnityEngine.UI.Text>());

            var incourseHeaderObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
            var incourseContentObj = UnityEngine.Object.Instantiate(this.contentTextPrefub) as UnityEngine.GameObject;
            incourseHeaderObj.transform.SetParent(contentObject, false);
            incourseContentObj.transform.SetParent(contentObject, false);
            var pos10 = outcourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            var size10 = outcourseHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
            incourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                incourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos10.y - size10.y / 2 - incourseHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            incourseContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                incourseContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos10.y - size10.y / 2 - incourseContentObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            incourseHeaderObj.GetComponent<UnityEngine.UI.Text>().text = "INコース";
            incourseContentObj.GetComponent<UnityEngine.UI.Text>().text = DBUtil.GetCourseName(responceData["golf_course_id"].ToString(), groupData["in_course_id"].ToString());
            incourseHeaderObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(incourseHeaderObj.GetComponent<UnityEngine.UI.Text>());
            incourseContentObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(incourseContentObj.GetComponent<UnityEngine.UI.Text>());

            var startholeHeaderObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
            var startholeContentObj = UnityEngine.Object.Instantiate(this.contentTextPrefub) as UnityEngine.GameObject;
            startholeHeaderObj.transform.SetParent(contentObject, false);
            startholeContentObj.transform.SetParent(contentObject, false);
            var pos11 = incourseHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            var size11 = incourseHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
            startholeHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                startholeHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos11.y - size11.y / 2 - startholeHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            startholeContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(
                startholeContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x,
                pos11.y - size11.y / 2 - startholeContentObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            startholeHeaderObj.GetComponent<UnityEngine.UI.Text>().text = "スタートホール";
            // start_hole is shown with a "ホール" suffix appended to the raw value.
            startholeContentObj.GetComponent<UnityEngine.UI.Text>().text = groupData["start_hole"].ToString() + "ホール";
            startholeHeaderObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(startholeHeaderObj.GetComponent<UnityEngine.UI.Text>());
            startholeContentObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(startholeContentObj.GetComponent<UnityEngine.UI.Text>());

            //メンバーに関する表示
            var roundmemberHeaderTextObj = UnityEngine.Object.Instantiate(this.headerTextPrefub) as UnityEngine.GameObject;
            roundmemberHeaderTextObj.transform.SetParent(contentObject, false);
            var pos12 = startholeHeaderObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
            var size12 = startholeHeaderObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
            roundmemberHeaderTextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(roundmemberHeaderTextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x, pos12.y - size12.y / 2 - roundmemberHeaderTextObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
            roundmemberHeaderTextObj.GetComponent<UnityEngine.UI.Text>().text = "ラウンドメンバー";
            roundmemberHeaderTextObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(roundmemberHeaderTextObj.GetComponent<UnityEngine.UI.Text>());

                // Members chain from the start-hole row, not from the round-member header, so the
                // first member sits on the same row as that header.
                var bufPos = pos12;
                var bufSize = size12;
            // Each member entry must be a dictionary with mem_name.
            var memberList = groupData["member_list"] as System.Collections.Generic.List<object>;

            for (int j = 0; j < memberList.Count; j++)
                {
                    var memberData = memberList[j] as System.Collections.Generic.Dictionary<string, object>;
                    var roundMemberContentObj = UnityEngine.Object.Instantiate(this.contentTextPrefub) as UnityEngine.GameObject;
                    roundMemberContentObj.transform.SetParent(contentObject, false);
                    // Each member is stacked under the previous one, and bufPos/bufSize then move
                    // to the row just placed.
                    roundMemberContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(roundMemberContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x, bufPos.y - bufSize.y / 2 - roundMemberContentObj.GetComponent<UnityEngine.RectTransform>().sizeDelta.y / 2);
                    roundMemberContentObj.GetComponent<UnityEngine.UI.Text>().text = Util.FitString(memberData["mem_name"].ToString(), roundMemberContentObj.transform);
                    roundMemberContentObj.GetComponent<UnityEngine.UI.Text>().font = FontChecker.ReturnMatchFont(roundMemberContentObj.GetComponent<UnityEngine.UI.Text>());
                    bufPos = roundMemberContentObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition;
                    bufSize = roundMemberContentObj.GetComponent<UnityEngine.RectTransform>().sizeDelta;
                }

                // The group's lowest row becomes the anchor for the next group, with x from the
                // round-member header. With no members this is still the start-hole row.
                pos = new UnityEngine.Vector2(roundmemberHeaderTextObj.GetComponent<UnityEngine.RectTransform>().anchoredPosition.x, bufPos.y);
                size = bufSize;
                // Distance from the content top to the bottom edge of the lowest row. Example:
                // last member at y -900 with height 40 gives 900 + 20 = 920. Each group overwrites
                // it, so the last group's value is kept.
                scrollHeight = -pos.y + size.y / 2;
            }
        
        if (groupList.Count == 0)
        {
            // With an empty list, pos/size are still those of the hidden play-date header, so the
            // height ends at its bottom edge.
            scrollHeight = -pos.y + size.y / 2;
        }

        // The scroll area is never shorter than Text_Frame; for example, a frame of 1000 and
        // content of 920 gives 1000.
        UnityEngine.GameObject.Find("Scroll_List").GetComponent<UnityEngine.RectTransform>().sizeDelta = new UnityEngine.Vector2(UnityEngine.GameObject.Find("Scroll_List").GetComponent<UnityEngine.RectTransform>().sizeDelta.x, UnityEngine.Mathf.Max(UnityEngine.GameObject.Find("Text_Frame").GetComponent<UnityEngine.RectTransform>().sizeDelta.y, scrollHeight));
        #endregion

        // Ends the indicator started in Start on the request path.
        Popup.StopIndicator();
    }

    /// <summary>
    /// Two modes. With isRoundSetting, it posts LinkEvent to link or unlink the event and waits for
    /// LinkEventSuccess. Otherwise it only passes the event sequence on and changes scene: to
    /// CourseSetting for an open competition, or back to MemberSetting.
    /// </summary>
    public void OnClickShare()
    {
        if (isRoundSetting)
        {
            #region ラウンド設定から
            Popup.StartIndicator();

            string temp = string.Empty;
            // Falls back to RoundData.EventSeq when responceData has no event_seq or was never
            // assigned, since either case throws here.
            try
            {
                temp = responceData["event_seq"].ToString();
            }
            catch (System.Exception)
            {
                temp = RoundData.EventSeq;
            }
            // Mode 2 is sent when a different event is already linked, matching the UNLINK label
            // from Start. Mode 1 is sent when EventSeq is empty or equals CompeSeq, matching the
            // LINK label.
            int linkMode = 2;
            this.linkRelease = false;

            if (string.IsNullOrEmpty(RoundData.EventSeq) || RoundData.EventSeq == RoundData.CompeSeq)
            {
                linkMode = 1;
                this.linkRelease = true;
            }

            // Unlike GetRound, this request sends link_mode and no group id.
            System.Collections.IDictionary param = new System.Collections.Hashtable {
                       { "mem_no", OwnerData.MemberID }, 
                       { "device_id", Util.GetDeviceID() }, 
                       { "compe_seq", RoundData.CompeSeq }, 
                       { "event_seq", temp },
                       { "link_mode", linkMode }
                   };

            API.LinkEvent(this, param,
                new System.Action(this.Maintenance),
                new System.Action(this.NetworkDisable),
                new System.Action(this.Timeout),
                new System.Action<UnityEngine.WWW>(this.LinkEventSuccess),
                new System.Action<UnityEngine.WWW>(this.Fail));
            #endregion
        }
        else
        {
            #region 設定から
            // Read without a guard, so this path requires responceData to contain event_seq.
            MemberSetting.EventSeq = responceData["event_seq"].ToString();
            if (openEventFlg)
            {
                // Play date is cleared, and the open competition's start and end dates are copied
                // into both PlayDay and CourseSetting. A missing key becomes an empty string.
                CourseSetting.PlayDate = string.Empty;
                string date;
                if (responceData.ContainsKey("event_start"))
                {
                    date = responceData["event_start"].ToString();
                    PlayDay.OpenCompeStartDate = date;
                    CourseSetting.OpenCompeStartDate = date;
                }
                else
                {
                    date = string.Empty;
                    PlayDay.OpenCompeStartDate = date;
                    CourseSetting.OpenCompeStartDate = date;
                }

                if (responceData.ContainsKey("event_end"))
                {
                    date = responceData["event_end"].ToString();
                    PlayDay.OpenCompeEndDate = date;
                    CourseSetting.OpenCompeEndDate = date;
                }
                else
                {
                    date = string.Empty;

                    PlayDay.OpenCompeEndDate = date;
                    CourseSetting.OpenCompeEndDate = date;
                }
                // The current scene name is stored so that CourseSetting can return here.
                CourseSetting.PrevScene = UnityEngine.Application.loadedLevelName;
                Shutter.GoNextScene("CourseSetting");
                
            }
            else
            {
                Shutter.BackPrevScene("MemberSetting");
            }
            #endregion
        }
    }

    /// <summary>
    /// Maintenance callback from the API calls; it only shows a message, with no follow-up action.
    /// </summary>
    private void Maintenance()
    {
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }

    private void NetworkDisable()
    {
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    private void Timeout()
    {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// Turns a failed response into a message. The status text comes from the STATUS response
    /// header; if reading the headers throws, the error string of the WWW is used instead.
    /// </summary>
    private void Fail(UnityEngine.WWW www)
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
        catch (System.Exception)
        {
            responseCode = www.error;
        }

        Debug.Log("InputRoundResponseCode:" + responseCode);

        // Checks are substring matches tested in this order. For example, a status "HTTP/1.1 401
        // Unauthorized" fails the 400 test and hits the 401 branch. Anything unmatched gets the
        // generic communication-error message.
        if (responseCode.Contains("400"))
        {
            Popup.PopupMessageBox("システムエラーです。", null);
        }
        else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
        {
            // The 401 branch and the authentication-challenge error text share this message and
            // pass Util.GoFirstScene as the popup's callback.
            Popup.PopupMessageBox("データは引継がれました。", new System.Action(Util.GoFirstScene));
        }
        else if (responseCode.Contains("404"))
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
        else if (responseCode.Contains("405"))
        {
            Popup.PopupMessageBox("NGワードです。", null);
        }
        else if (responseCode.Contains("406"))
        {
            Popup.PopupMessageBox("データがありません。", null);
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// Handles the LinkEvent reply. It requires an integer result equal to 0, records the event
    /// mode and times, swaps RoundData.EventSeq between the linked event and the competition, saves
    /// the score data, and returns to RoundSetting. Any failure shows a message and stays on this
    /// screen with isRoundSetting unchanged.
    /// </summary>
    private void LinkEventSuccess(UnityEngine.WWW www)
    {
        var resultData = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;
        // Every key and value of the reply is written to the log before validation.
        foreach (string key in resultData.Keys)
        {
            Debug.Log("[InputRound] " + key + " -> " + resultData[key]);
        }

        //result
        if (!resultData.ContainsKey("result"))
        {
            Debug.LogError("InputRoundでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // A missing or non-integer result is treated as an invalid reply and stops here with a
        // message.
        int bufInt = -1;
        if (!int.TryParse(resultData["result"].ToString(), out bufInt))
        {
            Debug.LogError("InputRoundでresultの変換に失敗したよ！[" + resultData["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        //合致なし
        if (bufInt != 0)
        {
            Debug.LogError("InputRoundでresultが0じゃなかったよ！[" + resultData["result"] + "]");
            // -2 reports that the event's golf course data does not match, and -3 reports that the
            // setting to share was not found. Any other non-zero value gets the generic
            // invalid-reply message.
            switch (bufInt)
            {
                case -2:
                    Popup.PopupMessageBox("共有先のイベントとゴルフ場データが違います。" + System.Environment.NewLine + "イベントコードを確認の上もう一度検索してください。。", null);
                    break;

                case -3:
                    Popup.PopupMessageBox("共有しようとするドラコン・ニアピン設定が見つかりません。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
                    break;

                default:
                    Debug.LogError("LinkEventでresultの値がおかしい！[" + resultData["result"] + "]");
                    Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
                    break;
            }
            return;
        }

        // Reset once the server has confirmed, so a later visit to this screen starts in the
        // settings mode unless other code sets it again.
        isRoundSetting = false;

        #region イベントモードの取得
        // Missing or non-numeric fields are ignored silently. Assignments run in order, so if
        // event_mode parses but event_end is missing, EventMode and EventStartTime still change.
        try
        {
            RoundData.EventMode = int.Parse(resultData["event_mode"].ToString());
            RoundData.EventStartTime = resultData["event_start"].ToString();
            RoundData.EventEndTime = resultData["event_end"].ToString();
        }
        catch (System.Exception)
        {
        }
        #endregion

        // Flips the link state. Here no event was linked (EventSeq empty, "0" or equal to
        // CompeSeq), so EventSeq takes the shared event's sequence from responceData; otherwise
        // EventSeq is reset to CompeSeq, which unlinks it. After this, Start's test picks the
        // opposite label on the next visit.
        if (string.IsNullOrEmpty(RoundData.EventSeq) || RoundData.EventSeq == "0" || RoundData.EventSeq == RoundData.CompeSeq)
        {
            RoundData.EventSeq = responceData["event_seq"].ToString();
        }
        else
        {
            RoundData.EventSeq = RoundData.CompeSeq;
        }

        // Saves after EventSeq has been updated, so the saved data holds the new link state before
        // the scene changes.
        Util.SaveScoreData(true);
        Shutter.BackPrevScene("RoundSetting");
    }

    /// <summary>
    /// Chooses the back target. A one-shot prevScene comes first. Otherwise RoundSetting is used
    /// when an event other than the competition is linked, and RoundSeach when not.
    /// </summary>
    public void OnClickReturn()
    {
        if (!string.IsNullOrEmpty(prevScene))
        {
            // The scene name is copied and the field cleared before navigating, so the override
            // applies to one return only.
            string scene = prevScene;
            prevScene = string.Empty;
            Shutter.BackPrevScene(scene);
        }
        else if (RoundData.CompeSeq != RoundData.EventSeq)
        {
            // Cleared on both fallback routes so the next visit starts without the LinkEvent mode.
            isRoundSetting = false;
            Shutter.BackPrevScene("RoundSetting");
        }
        else
        {
            isRoundSetting = false;
            Shutter.BackPrevScene("RoundSeach");
        }
    }

    /// <summary>
    /// Success callback of GetRound: the reply replaces responceData, then the whole screen is laid
    /// out again, which also stops the indicator started in Start.
    /// </summary>
    private void GetRoundSuccess(UnityEngine.WWW www)
    {
        var resultData = MiniJSON.Json.Deserialize(www.text) as System.Collections.Generic.Dictionary<string, object>;

        // A new dictionary is built from the reply's entries, so responceData does not share the
        // deserialized dictionary object itself.
        responceData = new System.Collections.Generic.Dictionary<string, object>(resultData);
        SetInfoColumn();
    }
}
