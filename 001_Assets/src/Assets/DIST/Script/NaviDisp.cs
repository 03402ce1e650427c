/*
 * Draws the navigation overlay for the current golf hole and handles touches on it. The overlay
 * shows the player marker, a movable target ("next") marker, lines to the green, yard labels, and
 * the recommended club and power for each distance. Start looks up every UI object by name and
 * calls SetHoleData. Each Update then resyncs when RoundScore.Hole changes, starts or stops GPS,
 * recomputes distances, moves the overlay in map pixel space, and turns mouse or touch input into
 * marker drags, target placement or hole swipes. Most shared state is static: map and marker
 * positions in MapDisp, per-hole records in RoundData and ShotPosition, and play flags in
 * PowerGage. Shot-position buttons change ShotPosition and then call SetShotPosButton to redraw
 * their labels. Deletions wait for a confirmation popup, with the shot number kept in
 * m_deleteShotNum until the callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NaviDisp : MonoBehaviour
{
    private const int SW_OFF = 0;
    private const int SW_ON = 1;
    /// <summary>
    /// Reference layout size; Update rescales the real mouse position into this 640x1136 space
    /// before any hit test.
    /// </summary>
    private const int DEFAULT_SCREEN_X = 640;
    private const int DEFAULT_SCREEN_Y = 1136;
    /// <summary>
    /// Size of the map in map pixels; overlay x positions subtract MAP_WIDTH / 2 (256) so map x 256
    /// lands at local x 0.
    /// </summary>
    private const int MAP_WIDTH = 512;
    private const int MAP_HEIGHT = 1024;
    /// <summary>
    /// CheckArea uses this as the half-width of a square, not a circle: a touch counts only if it
    /// is within 44 map pixels on both axes at once.
    /// </summary>
    private const int CHECK_SIZE = 44;           //マーカークリックの感知範囲（半径）

    /// <summary>
    /// Holds the sprite arrays for the player marker, zoom, green, bunker and tee buttons; found by
    /// name in Start.
    /// </summary>
    private SpriteData m_spriteData;

    //画像オブジェクト
    private GameObject m_myPosImage;            //自分位置
    private GameObject m_nextPosImage;          //ショット位置
    private GameObject m_lineToGreen;           //ショット位置からグリーンへの距離
    private GameObject m_lineToNext;            //自分位置からショット位置への距離
    private GameObject m_lineToMyPos;           //任意地点位置から自分位置への距離
    private GameObject m_lineToGreenCenter;     //ショット位置からグリーンへの距離二行目
    private GameObject m_lineToNextCenter;      //自分位置からショット位置への距離の中心
    private GameObject m_greenDistanceImage;    //ショット位置からグリーンへの距離文
    private GameObject m_nextDistanceImage;     //自分位置からショット位置への距離文
    private GameObject m_toMyDistanceImage;     //任意地点位置から自分位置への距離文
    private GameObject m_lineToClearButton;     //ショット位置からクリアボタン設置位置への距離
    private GameObject m_centerDistance;        //フラグ距離画像
    private GameObject m_frontDistance;         //手前距離画像
    private GameObject m_frontClub;             //手前距離のクラブ選択値
    private GameObject m_frontPower;            //手前距離のパワー値
    private GameObject m_nextClub1;             //ショット位置からフラグ距離のクラブ選択値
    private GameObject m_nextPower1;            //ショット位置からフラグ距離のパワー値
    private GameObject m_nextClub2;             //自分位置からショット位置距離のクラブ選択値
    private GameObject m_nextPower2;            //自分位置からショット位置のパワー値
    private GameObject m_fitButton;             //ズーム切り替えボタン
    private GameObject m_greenSelectButton;     //グリーン複数選択ボタン
    private GameObject m_nextClearButton;
    private GameObject m_teeSelectButton;       //Teeショットクラブ選択ボタン
    private GameObject m_guideButton;           //傾斜ガイド切り替えボタン
    private GameObject m_memoButton;            //メモボタン
    private GameObject m_bunkerButton;          //ガードバンカー切り替えボタン
    private GameObject m_naviButton;            //ナビ開始メッセージボタン
    private Text m_shot2_Text;
    private Text m_penaButtonText, m_obButtonText;
    /// <summary>
    /// Six shot buttons where index i is shot i + 1. Index 1 is the fairway-center button for shot
    /// 2, which SetShotPosButton handles on a separate path.
    /// </summary>
    private GameObject[] m_objShotButtonTable;
    private GameObject m_teeShotClubImage;
    private GameObject m_fwKeepPanel;
    private GameObject m_compassObj;                         //自分位置方向の矢印
    private float m_compassAngle;                               //コンパスの角度
    /// <summary>
    /// Counted up in FixedUpdate and read modulo 25 in Update to blink the player marker.
    /// </summary>
    private int m_blinkTimer;

    private MapDisp m_map;
    private GpsControl m_gps;
    private PowerGage m_powerGage;
    /// <summary>
    /// Static, so the zoom choice outlives any one instance of this component. While true, Update
    /// refits the map between green and player on every frame.
    /// </summary>
    private static bool s_mapZoomMode = true;

    /// <summary>
    /// Hole whose widgets were last set up; Update compares it with RoundScore.Hole to notice a
    /// hole change.
    /// </summary>
    private static int s_holeNum;
    /// <summary>
    /// Read by OnSelectDeleteShotPositionAndClose and OnSelectDeleteShotPosition once the user
    /// confirms the popup.
    /// </summary>
    private int m_deleteShotNum;            //どっちを削除しようとしているかをOKまで保存

    private double m_MyPosX;                          //自分位置ｘ（pix)
    private double m_MyPosY;                          //自分位置ｙ（pix)

    private bool m_touchMyPos;                        //自分位置タッチ中
    private bool m_touchNextPos;                      //ショット位置タッチ中
    private bool m_touchHoleSelect;
    /// <summary>
    /// Touch x where a hole-swipe press began, measured in reference-screen units; Start sets it to
    /// -1.
    /// </summary>
    private double m_MouseDownPointX;
    private static bool s_touchEnable=true;                     //GPS入力エリアが見えてる時とか、ひとりプレイのときとか
    /// <summary>
    /// Set by OnClickClearButton. Update then calls SetNextDisp(false), which hides the target
    /// overlay and resets this flag through SetNextActive.
    /// </summary>
    private static bool s_dispNextClearFlag;                    //クリアボタンがタッチされた！
    private double m_holeCenterDistance;        //グリーン中心までの距離
    private double m_holeFrontDistance;         //グリーン手前までの距離

    /// <summary>
    /// Static wrapper, so other components can raise or read the clear request without a reference
    /// to this instance.
    /// </summary>
    public static bool DispNextClearFlag
    {
        get
        {
            return s_dispNextClearFlag;
        }

        set
        {
            s_dispNextClearFlag = value;
        }
    }

    /// <summary>
    /// Static switch for all map touch handling; OnClickGpsEntryButton turns it off and
    /// GpsEntryClose turns it back on.
    /// </summary>
    public static bool TouchEnable
    {
        get
        {
            return s_touchEnable;
        }

        set
        {
            s_touchEnable = value;
        }
    }

    //非表示状態を見やすくするため
    private Color m_colorW = new Color32(255, 255, 255, 255);    //白
    /// <summary>
    /// These colors go onto button text and images: black for a zero count, red for a nonzero
    /// count, yellow for a registered shot, white for an unregistered one, and gray for a locked
    /// paid slot.
    /// </summary>
    private Color m_colorR = new Color32(255, 0, 0, 255);        //赤
    private Color m_colorY = new Color32(255, 192, 0, 255);      //黄色
    private Color m_colorK = new Color32(0, 0, 0, 255);          //黒
    private Color m_colorGr = new Color32(127, 127, 127, 255);    //グレー


    //ヤードへ変換
    public static double ToYard(double meter)
    {
        // Meters to yards, since a yard is 0.9144 m; for example 137.16 m gives 150 yd.
        return meter / 0.9144;
    }


    //真ん中の位置を計算する
    private float GetCenter(float n1, float n2)
    {
        float c;

        // Both branches reduce to (n1 + n2) / 2. For example, n1 = 100 and n2 = 300 take the else
        // branch, giving (200 / 2) + 100 = 200.
        if (n1 > n2)
        {
            c = ((n1 - n2) / 2) + n2;
        }
        else
        {
            c = ((n2 - n1) / 2) + n1;
        }

        return c;
    }


    //初期化
    void Start()
    {
        // The lookups must finish before SetNextActive and SetHoleData run below, since both touch
        // these objects. GameObject.Find returns only active objects, so each named object must be
        // active in the scene when Start runs.
        m_map = GetComponent<MapDisp>();
        m_gps = GetComponent<GpsControl>();
        m_powerGage = GetComponent<PowerGage>();

        m_spriteData = GameObject.Find("SpriteData").GetComponent<SpriteData>();
        m_myPosImage = GameObject.Find("MyPos");
        m_nextPosImage = GameObject.Find("NextPos");
        m_lineToGreen = GameObject.Find("LineToGreen");
        m_lineToNext = GameObject.Find("LineToNext");
        m_lineToMyPos = GameObject.Find("LineToMyPos");
        m_lineToGreenCenter = GameObject.Find("LineToGreenCenter");
        m_lineToNextCenter = GameObject.Find("LineToNextCenter");
        m_greenDistanceImage = GameObject.Find("GreenDistance_Image");
        m_nextDistanceImage = GameObject.Find("NextDistance_Image");
        // Each label's font is replaced with the one FontChecker.ReturnMatchFont picks for that
        // Text.
        var t_GreenDataText = m_nextDistanceImage.transform.FindChild("Text").GetComponent<Text>();
        t_GreenDataText.font = FontChecker.ReturnMatchFont(t_GreenDataText);
        m_toMyDistanceImage = GameObject.Find("ToMyDistance_Image");
        var t_MyDataText = m_toMyDistanceImage.transform.FindChild("Text").GetComponent<Text>();
        t_MyDataText.font = FontChecker.ReturnMatchFont(t_MyDataText);
        m_lineToClearButton = GameObject.Find("LineToClearButton");
        m_compassObj = GameObject.Find("Compass_Arrow");

        m_centerDistance = GameObject.Find("CenterDistance");
        m_frontDistance = GameObject.Find("FrontDistance");
        m_frontClub = GameObject.Find("FrontClub");
        m_frontPower = GameObject.Find("FrontPower");
        m_nextClub1 = GameObject.Find("NextClub1");
        m_nextPower1 = GameObject.Find("NextPower1");
        m_nextClub2 = GameObject.Find("NextClub2");
        var t_NextClubText = m_nextClub2.transform.GetComponent<Text>();
        t_NextClubText.font = FontChecker.ReturnMatchFont(t_NextClubText);
        m_nextPower2 = GameObject.Find("NextPower2");
        var t_NextPowerText = m_nextPower2.transform.GetComponent<Text>();
        t_NextPowerText.font = FontChecker.ReturnMatchFont(t_NextPowerText);

        m_fitButton = GameObject.Find("Fit_Button");
        m_greenSelectButton = GameObject.Find("Green_Button");
        var  t_GreenDataTextL = m_greenSelectButton.transform.FindChild("Text_L").GetComponent<Text>();
        t_GreenDataTextL.font = FontChecker.ReturnMatchFont(t_GreenDataTextL);
        var t_GreenDataTextR = m_greenSelectButton.transform.FindChild("Text_R").GetComponent<Text>();
        t_GreenDataTextR.font = FontChecker.ReturnMatchFont(t_GreenDataTextR);
        
        m_nextClearButton = GameObject.Find("NextShot2_Image");
        var t_NextClearButtonText = m_nextClearButton.transform.FindChild("Clear_Button").FindChild("Text").GetComponent<Text>();
        t_NextClearButtonText.font = FontChecker.ReturnMatchFont(t_NextClearButtonText);

        m_teeSelectButton = GameObject.Find("Tee_Button");
        var teeSelectButtonText = m_teeSelectButton.transform.FindChild("Text").GetComponent<Text>();
        teeSelectButtonText.font = FontChecker.ReturnMatchFont(teeSelectButtonText);

        m_guideButton = GameObject.Find("Guide_Button");

        m_memoButton = GameObject.Find("Memo_Button");

        m_bunkerButton = GameObject.Find("Bunker_Button");

        m_naviButton = GameObject.Find("Navi_Button");

        m_fwKeepPanel = GameObject.Find("FW_Keep_Panel");
        var  t_FwKeepPanelTextL = m_fwKeepPanel.transform.FindChild("Text_L").GetComponent<Text>();
        t_FwKeepPanelTextL.font = FontChecker.ReturnMatchFont(t_FwKeepPanelTextL);
        var t_FwKeepPanelTextF = m_fwKeepPanel.transform.FindChild("Text_F").GetComponent<Text>();
        t_FwKeepPanelTextF.font = FontChecker.ReturnMatchFont(t_FwKeepPanelTextF);
        var t_FwKeepPanelTextR = m_fwKeepPanel.transform.FindChild("Text_R").GetComponent<Text>();
        t_FwKeepPanelTextR.font = FontChecker.ReturnMatchFont(t_FwKeepPanelTextR);

        m_shot2_Text = GameObject.Find("Shot2_Text").GetComponent<Text>();
        m_penaButtonText = GameObject.Find("PenaButton_Text").GetComponent<Text>();
        m_obButtonText = GameObject.Find("ObButton_Text").GetComponent<Text>();

        m_teeShotClubImage = GameObject.Find("TeeShotClub_Image");

        // The order of this table sets which shot number each button registers: entry i stands for
        // shot i + 1.
        m_objShotButtonTable = new GameObject[6];
        m_objShotButtonTable[0] = GameObject.Find("Shot1_Button");
        m_objShotButtonTable[1] = GameObject.Find("FW_Center_Button");
        m_objShotButtonTable[2] = GameObject.Find("Shot3_Button");
        m_objShotButtonTable[3] = GameObject.Find("Shot4_Button");
        m_objShotButtonTable[4] = GameObject.Find("Shot5_Button");
        m_objShotButtonTable[5] = GameObject.Find("Shot6_Button");

        // Start begins with no drag active and with touch enabled again, whatever value the static
        // flag held before.
        s_holeNum = RoundScore.Hole;
        m_touchMyPos = false;
        m_touchNextPos = false;
        m_touchHoleSelect = false;
        s_touchEnable = true;
        // -1 marks that no hole-swipe press has started yet.
        m_MouseDownPointX = -1;

        //シミュレーションとラウンドの切り替え
        if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            // The tee club button appears only in simulation and the memo button only in a real
            // round.
            m_teeSelectButton.SetActive(false);
        }
        else
        {
            m_memoButton.SetActive(false);
        }

        // The navi button stays visible only in a non-simulation status with NonBillingFlg true.
        // In that case OnClickNaviButton offers the membership popup.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            m_naviButton.SetActive(false);
        }
        else
        {
            if (!OwnerData.NonBillingFlg)
            {
                m_naviButton.SetActive(false);
            }
        }

        m_compassAngle = 0;
        m_blinkTimer = 0;
        // The target overlay's visibility is matched to MapDisp.DispNextPos, which is static and
        // can still be true from earlier.
        SetNextActive(MapDisp.DispNextPos);

        // Fills in the per-hole buttons for the hole current at startup.
        SetHoleData();
        
    }

    //ホールデータをセット
    private void SetHoleData()
    {
        // Refreshes every per-hole widget. Start calls it, and so does Update whenever the hole
        // changes. Setting s_holeNum here stops Update from calling it again on the next frame.
        int t_hole = RoundScore.Hole;
        s_holeNum = t_hole;
        //グリーン切り替えボタンの表示 Green 0: 単数 1:表 2:裏
        if (MapData.DoubleGreen[MapDisp.GetTableHoleNum(t_hole)])
        {
            // MapData arrays are indexed through MapDisp.GetTableHoleNum, while RoundData arrays
            // are indexed by the hole number directly.
            m_greenSelectButton.SetActive(true);
        }
        else
        {
            m_greenSelectButton.SetActive(false);
        }

        // MapDisp.GreenNumber picks the sprite, so the button shows the green already selected.
        m_greenSelectButton.GetComponent<Image>().sprite = m_spriteData.GREEN_SELECT_SPRITE[MapDisp.GreenNumber];

        // Sprite 1 means the map is fitted between green and player; sprite 0 means the plain
        // overview.
        if (s_mapZoomMode)
        {
            m_fitButton.GetComponent<Image>().sprite = m_spriteData.FIT_BUTTON_SPRITE[1];
        }
        else
        {
            m_fitButton.GetComponent<Image>().sprite = m_spriteData.FIT_BUTTON_SPRITE[0];
        }

        //ショット位置登録ボタン（ガラスのゲージとTeeボタン）
        SetShotPosButton();

        if (MapData.DispAdviceFlag[MapDisp.GetTableHoleNum(t_hole)])
        {
            m_guideButton.SetActive(true);
        }
        else
        {
            m_guideButton.SetActive(false);
        }

        //バンカーボタン切り替え
        if (RoundData.GuardBunkerFlg[t_hole])
        {
            // Sprite 1 shows a recorded guard bunker for this hole and sprite 0 shows none;
            // OnClickBunkerButton toggles the same pair.
            m_bunkerButton.GetComponent<Image>().sprite = m_spriteData.BUNKER_BUTTON_SPRITE[1];
        }
        else
        {
            m_bunkerButton.GetComponent<Image>().sprite = m_spriteData.BUNKER_BUTTON_SPRITE[0];
        }

        //ペナルティ回数表示
        m_penaButtonText.text = RoundData.PenaltyCount[t_hole].ToString();
        // A count of zero shows in black and any other count in red; the penalty and OB buttons
        // use the same colors.
        if (RoundData.PenaltyCount[t_hole] == 0)
        {
            m_penaButtonText.color = m_colorK;
        }
        else
        {
            m_penaButtonText.color = m_colorR;
        }

        //OB回数表示
        m_obButtonText.text = RoundData.OBCount[t_hole].ToString();
        if (RoundData.OBCount[t_hole] == 0)
        {
            m_obButtonText.color = m_colorK;
        }
        else
        {
            m_obButtonText.color = m_colorR;
        }
    }

    //フレーム更新前データつくり
    void FixedUpdate()
    {
        // Counted at the physics step rather than per frame, so the blink rate does not depend on
        // frame rate. With Unity's default 0.02 s step, one 25-tick cycle is 0.5 s.
        m_blinkTimer++;
    }

    //フレーム更新ごと（１フレームごとに１回。７０フレームのときは１秒に７０回。）
    void Update()
    {
        // The steps run in a fixed order each frame: hole change, button states, GPS, clear
        // request, target defaults, overlay layout, zoom, then input.
        int t_hole = RoundScore.Hole;
        // After a hole change, the target marker is cleared before the widgets reload, so a target
        // from the previous hole is not carried over.
        if (s_holeNum != RoundScore.Hole)
        {
            SetNextDisp(false);
            SetHoleData();
        }

        // While the simulation clear display is up, the zoom, green and guide buttons are
        // disabled; otherwise they are enabled again on every frame.
        if (PowerGage.SimulationClearDispFlag && RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            m_fitButton.GetComponent<Button>().interactable = false;
            m_greenSelectButton.GetComponent<Button>().interactable = false;
            m_guideButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            m_fitButton.GetComponent<Button>().interactable = true;
            m_greenSelectButton.GetComponent<Button>().interactable = true;
            m_guideButton.GetComponent<Button>().interactable = true;
        }

        //有料会員登録している時はGPSを使用する
        if (!OwnerData.NonBillingFlg)
        {
            // In a real round a stopped or failed location service is restarted, and this check
            // repeats every frame until GPS is running.
            if (RoundData.Status == RoundData.ROUND_STATUS.ROUND)
            {
                if ((GpsControl.Status == LocationServiceStatus.Stopped) || (GpsControl.Status == LocationServiceStatus.Failed))
                {
                    Input.compass.enabled = true;
                    m_gps.StartGps(MapData.WorldNumber, 1f, 1f);
                }
            }

            // The latest GPS reading is copied into MapDisp, which the map side reads.
            if (GpsControl.GpsRunning)
            {
                MapDisp.GpsX = GpsControl.GpsX;
                MapDisp.GpsY = GpsControl.GpsY;
            }
        }
        else
        {
            // With NonBillingFlg set, any running GPS is stopped.
            if(GpsControl.Status == LocationServiceStatus.Running)
            {
                GpsControl.StopGps();
            }
        }

        // A clear request from OnClickClearButton or a touch on the player marker takes effect
        // here, one frame after it was made.
        if (s_dispNextClearFlag)
        {
            SetNextDisp(false);
        }

        //currentMapの時は、次までの距離とかをソフト上で決定する。
        if (!MapDisp.DispNextPos)
        {
            // Without a visible target, the target collapses onto the player. The player-to-target
            // distance then comes out as 0, and the target-to-green figures equal the
            // player-to-green ones.
            MapDisp.NextWorldX = MapDisp.MyWorldX;
            MapDisp.NextWorldY = MapDisp.MyWorldY;
            MapDisp.NextPosX = MapDisp.MyPosX;
            MapDisp.NextPosY = MapDisp.MyPosY;
        }


        // The overlay is laid out only after MapDisp reports the map as set up.
        if (MapDisp.MapSetUpFlag)
        {
            // Markers are scaled by the inverse of the hole's map zoom so they keep their
            // on-screen size; a zoom of 2 gives a scale of 0.5.
            float zoom = 1 / (MapDisp.MapZoom[t_hole]);
            Vector3 scale = new Vector3(zoom, zoom, 1);   //サイズ調整

            float centerX, centerY, screenX, screenY;

            //自分位置とグリーンの距離
            double t_distance = ToYard(MapDisp.GetGreenDistance(MapDisp.MyWorldX, MapDisp.MyWorldY));
            // MapDisp returns meters; both green distances are converted to yards before display
            // and club lookup.
            double t_distanceFront = ToYard(MapDisp.GetGreenFrontDistance(MapDisp.MyWorldX, MapDisp.MyWorldY));
            // The center and front distances are kept in fields, and the club and power for the
            // front distance come from these values.
            m_holeCenterDistance = t_distance;
            m_holeFrontDistance = t_distanceFront;

            // NonBillingFlg outside simulation shows placeholders instead of numbers. The same
            // test guards every distance, club and power label below.
            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_centerDistance.GetComponent<Text>().text = "---";
                m_frontDistance.GetComponent<Text>().text = "---";
            }
            else
            {
                m_centerDistance.GetComponent<Text>().text = m_holeCenterDistance.ToString("##0");
                m_frontDistance.GetComponent<Text>().text = m_holeFrontDistance.ToString("##0");
            }

            // Power is the front distance as a percentage of the recommended club's distance. For
            // example, 150 yd with a 160 yd club gives 93.75, shown as "94%".
            int t_recommend = ClubData.RecommendClubNum((int)m_holeFrontDistance);
            double t_power = (m_holeFrontDistance / ClubData.ClubDataDist[t_recommend]) * 100;

            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_frontClub.GetComponent<Text>().text = "--";
                m_frontPower.GetComponent<Text>().text = "--%";
            }
            else
            {
                m_frontClub.GetComponent<Text>().text = ClubData.ClubName[t_recommend];
                m_frontPower.GetComponent<Text>().text = t_power.ToString("##0") + "%";
            }

            // The player marker blinks only while MapDisp.InCurrentMAP is true; otherwise it stays
            // on sprite 0.
            if (MapDisp.InCurrentMAP)
            {
                // Ticks 0–11 of each 25-tick cycle show sprite 0 and ticks 12–24 show sprite 1.
                if (m_blinkTimer % 25 < 12)
                {
                    m_myPosImage.GetComponent<Image>().sprite = m_spriteData.MY_POS_SPRITE[0];
                }
                else
                {
                    m_myPosImage.GetComponent<Image>().sprite = m_spriteData.MY_POS_SPRITE[1];
                }
            }
            else
            {
                m_myPosImage.GetComponent<Image>().sprite = m_spriteData.MY_POS_SPRITE[0];
            }

            // Map pixels become local overlay coordinates by shifting x left by 256 and negating
            // y; map (256, 500) becomes (0, -500).
            m_myPosImage.transform.localPosition = new Vector3((float)MapDisp.MyPosX - (MAP_WIDTH / 2), -(float)MapDisp.MyPosY, 0);
            m_myPosImage.transform.localScale = scale;

            //最後の矢印（コンパスにする時は↓のスクリプトはなくす）
            m_nextPosImage.transform.localPosition = new Vector3((float)MapDisp.NextPosX - (MAP_WIDTH / 2), -(float)MapDisp.NextPosY, 0);
            // The player and target markers share one scale, so both keep the same on-screen size
            // as zoom changes.
            m_nextPosImage.transform.localScale = scale;

            //自分位置から任意地点位置、任意地点位置からグリーンの線
            MapDisp.SetLine2(m_lineToGreen, (float)MapDisp.NextPosX, (float)MapDisp.NextPosY, (float)MapDisp.GreenX, (float)MapDisp.GreenY);
            // The lines are drawn in map pixel coordinates: target to green, then player to
            // target.
            MapDisp.SetLine2(m_lineToNext, (float)MapDisp.MyPosX, (float)MapDisp.MyPosY, (float)MapDisp.NextPosX, (float)MapDisp.NextPosY);

            //任意地点位置からグリーンまでのの距離表示
            t_distance = ToYard(MapDisp.GetGreenDistance(MapDisp.NextWorldX, MapDisp.NextWorldY));

            // NextPower[0] stores the target-to-green distance as a fraction of the recommended
            // club's distance. The set-point methods give it to PowerGage when no target is shown.
            t_recommend = ClubData.RecommendClubNum((int)t_distance);
            MapDisp.NextPower[0] = t_distance / ClubData.ClubDataDist[t_recommend];
            t_power = (t_distance / ClubData.ClubDataDist[t_recommend]) * 100;

            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_nextClub1.GetComponent<Text>().text = "--";
                m_nextPower1.GetComponent<Text>().text = "--%";
            }
            else
            {
                m_nextClub1.GetComponent<Text>().text = ClubData.ClubName[t_recommend];
                m_nextPower1.GetComponent<Text>().text = t_power.ToString("##0") + "%";
            }

            //任意地点からグリーン間の距離が何ｍかの表示
            screenX = (float)MapDisp.Screen2MapX(137, 360);
            // A fixed screen point is turned into map pixels so the leader line to the distance
            // label follows pans and zooms.
            screenY = (float)MapDisp.Screen2MapY(137, 360);

            // The target-to-green label sits at the midpoint between green and target, with a line
            // drawn to it from the fixed screen point above.
            centerX = GetCenter((float)MapDisp.GreenX, (float)MapDisp.NextPosX);
            centerY = GetCenter((float)MapDisp.GreenY, (float)MapDisp.NextPosY);

            MapDisp.SetLine2(m_lineToGreenCenter, screenX, screenY, centerX, centerY);

            m_greenDistanceImage.transform.localPosition = new Vector2(centerX - (MAP_WIDTH / 2), -(centerY));
            m_greenDistanceImage.transform.localScale = scale;

            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_greenDistanceImage.transform.GetChild(0).GetComponent<Text>().text = "---";
            }
            else
            {
                m_greenDistanceImage.transform.GetChild(0).GetComponent<Text>().text = t_distance.ToString("##0");
            }

            //自分位置から任意地点位置までの距離表示
            t_distance = ToYard(MapDisp.GetDistance(MapDisp.NextWorldX, MapDisp.NextWorldY, MapDisp.MyWorldX, MapDisp.MyWorldY));

            // NextPower[1] holds the player-to-target fraction, which is used when a target is
            // shown.
            t_recommend = ClubData.RecommendClubNum((int)t_distance);
            MapDisp.NextPower[1] = t_distance / ClubData.ClubDataDist[t_recommend];
            t_power = (t_distance / ClubData.ClubDataDist[t_recommend]) * 100;

            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_nextClub2.GetComponent<Text>().text = "--";
                m_nextPower2.GetComponent<Text>().text = "--%";
            }
            else
            {
                m_nextClub2.GetComponent<Text>().text = ClubData.ClubName[t_recommend];
                m_nextPower2.GetComponent<Text>().text = t_power.ToString("##0") + "%";
            }

            //クリアボタン位置の取得
            screenX = (float)MapDisp.Screen2MapX(137, 570);
            // Anchor of the leader line from a second fixed screen point to the midpoint between
            // player and target.
            screenY = (float)MapDisp.Screen2MapY(137, 570);

            centerX = GetCenter((float)MapDisp.MyPosX, (float)MapDisp.NextPosX);
            centerY = GetCenter((float)MapDisp.MyPosY, (float)MapDisp.NextPosY);

            MapDisp.SetLine2(m_lineToNextCenter, screenX, screenY, centerX, centerY);

            m_nextDistanceImage.transform.localPosition = new Vector2(centerX - (MAP_WIDTH / 2), -(centerY));
            m_nextDistanceImage.transform.localScale = scale;

            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
            {
                m_nextDistanceImage.transform.GetChild(0).GetComponent<Text>().text = "---";
            }
            else
            {
                m_nextDistanceImage.transform.GetChild(0).GetComponent<Text>().text = t_distance.ToString("##0");
            }

            //クリアボタンの位置
            centerX = (float)MapDisp.Screen2MapX(137, 465);
            // The line to the clear button runs from a third fixed screen point to the target
            // marker.
            centerY = (float)MapDisp.Screen2MapY(137, 465);

            // The clear button and its line are shown or hidden together with the rest of the
            // target overlay in SetNextActive.
            MapDisp.SetLine2(m_lineToClearButton, centerX, centerY, (float)MapDisp.NextPosX, (float)MapDisp.NextPosY);


            //任意ポイントの登録状態（削除状態）と位置をチェックして、距離を表示する
            int t_pointMax = ShotPosition.ShotPositionMax[t_hole];
            // The slot number stored in ShotPositionMax for this hole is used as an index. A line
            // to that stored point is drawn only when that slot is flagged as registered.
            if (t_pointMax > 0)
            {
                if (ShotPosition.ShotPositionFlag[t_hole, t_pointMax])
                {
                    double t_vx = ShotPosition.ShotPositionX[t_hole, t_pointMax];
                    double t_vy = ShotPosition.ShotPositionY[t_hole, t_pointMax];
                    float t_px = (float)MapDisp.World2PixX(t_vx, t_vy);
                    float t_py = (float)MapDisp.World2PixY(t_vx, t_vy);

                    MapDisp.SetLine2(m_lineToMyPos, (float)MapDisp.MyPosX, (float)MapDisp.MyPosY, t_px, t_py);
                    m_lineToMyPos.SetActive(true);

                    //自分位置から任意地点位置までの距離表示
                    int t_myDistance = (int)ToYard(MapDisp.GetDistance(MapDisp.MyWorldX, MapDisp.MyWorldY, t_vx, t_vy));
                    // The label is hidden first and shown again below only when it is far enough
                    // from the player marker.
                    m_toMyDistanceImage.SetActive(false);
                    // The distance was cast to int, so anything under 1 yd counts as zero and
                    // shows no label.
                    if (t_myDistance > 0)
                    {
                        // The label appears only when the stored point lies outside a box of ±140
                        // by ±100 pixels scaled by zoom around the player. At zoom 0.5 that box is
                        // ±70 by ±50.
                        if ((t_px - (float)MapDisp.MyPosX > 140 * zoom) || ((float)MapDisp.MyPosX - t_px > 140 * zoom) || (t_py - (float)MapDisp.MyPosY > 100 * zoom) || ((float)MapDisp.MyPosY - t_py > 100 * zoom))
                        {
                            centerX = GetCenter((float)MapDisp.MyPosX, t_px);
                            centerY = GetCenter((float)MapDisp.MyPosY, t_py);

                            m_toMyDistanceImage.transform.localPosition = new Vector2(centerX - (MAP_WIDTH / 2), -(centerY));
                            m_toMyDistanceImage.transform.localScale = scale;

                            if ((OwnerData.NonBillingFlg) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
                            {
                                m_toMyDistanceImage.transform.GetChild(0).GetComponent<Text>().text = "---";
                            }
                            else
                            {
                                m_toMyDistanceImage.transform.GetChild(0).GetComponent<Text>().text = t_myDistance.ToString("##0");
                            }

                            m_toMyDistanceImage.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                // The line and label are hidden here only when ShotPositionMax is zero or less.
                m_lineToMyPos.SetActive(false);
                m_toMyDistanceImage.SetActive(false);
            }

            //GPSをして、動いてたら方角表示する
            if (GpsControl.GpsRunning)
            {
                // The compass arrow appears only while GPS is running, and it sits on the player
                // marker.
                m_compassObj.SetActive(true);
                m_compassAngle = Input.compass.magneticHeading;

                // Map rotation is added to the magnetic heading and the sum is negated for the z
                // rotation. A heading of 30 with MapAngle 10 gives z = -40.
                float t_rot = m_compassAngle + MapDisp.MapAngle;
                m_compassObj.transform.localPosition = new Vector3((float)MapDisp.MyPosX - (MAP_WIDTH / 2), -(float)MapDisp.MyPosY, 0);
                m_compassObj.transform.eulerAngles = new Vector3(0, 0, -t_rot);
                m_compassObj.transform.localScale = scale;
            }
            else
            {
                m_compassObj.SetActive(false);
            }
        }

        if (s_mapZoomMode)
        {
            // In zoom mode the fit between green and player is applied again each frame, so the
            // view follows the player.
            MapDisp.SetMapZoom2((float)MapDisp.GreenX, (float)MapDisp.GreenY, (float)MapDisp.MyPosX, (float)MapDisp.MyPosY);
        }
        

        //マウスでのマーカー設定テスト（ドラッグ&ドロップ）

        float t_screenExchange = (float)DEFAULT_SCREEN_Y / Screen.height;          //実際のスクリーンのピクセルサイズはデフォルトサイズの何倍か
        // t_screenExchange is 1136 / Screen.height. For a 1440x2272 screen it is 0.5, so the
        // 640-wide layout covers 1280 pixels with an 80-pixel margin each side. Mouse x 720 then
        // maps to (720 - 80) * 0.5 = 320, the center.
        double touchPosX = (Input.mousePosition.x - ((Screen.width - (DEFAULT_SCREEN_X / t_screenExchange)) / 2)) * t_screenExchange;
        // Unity measures mouse y from the bottom; subtracting from 1136 makes y grow downward as
        // in the layout.
        double touchPosY = DEFAULT_SCREEN_Y - (Input.mousePosition.y * t_screenExchange);

        // The touch in reference coordinates is converted to map pixels, the same space as the
        // marker positions.
        double mouseMapX = MapDisp.Screen2MapX(touchPosX, touchPosY);
        double mouseMapY = MapDisp.Screen2MapY(touchPosX, touchPosY);

        // The hit test and the green-box test below both check against the player position.
        double checkPosX = MapDisp.MyPosX;
        double checkPosY = MapDisp.MyPosY;

        // Marker touches count only when touch is enabled, no popup is open, the simulation clear
        // display is down, and the touch lies between y 64 and 980.
        if ((s_touchEnable) && (!Popup.IsView) && (!PowerGage.SimulationClearDispFlag) && (touchPosY > (64)) && (touchPosY < (980)))
        {
            //マウスのクリックをタッチしたぞ判定に
            if (Input.GetMouseButtonDown(0))
            {
                // Marker presses are taken only between x 150 and 490 on the reference layout.
                if ((touchPosX > 150) && (touchPosX < 490))
                {
                    // The player marker is tested before the target, so where they overlap the
                    // player marker wins. It can be dragged only when MapDisp.InCurrentMAP is
                    // false and touch play mode is off, and grabbing it also requests a target
                    // clear.
                    if ((!MapDisp.InCurrentMAP) && (CheckArea(mouseMapX, mouseMapY, checkPosX, checkPosY, CHECK_SIZE)))
                    {
                        //playmodeのときは移動しない
                        if (!PowerGage.TouchPlayMode)
                        {
                            m_touchMyPos = true;
                            OnClickClearButton();
                        }
                    }
                    else if (CheckArea(mouseMapX, mouseMapY, MapDisp.NextPosX, MapDisp.NextPosY, CHECK_SIZE))
                    {
                        // Grabbing the target snaps it to the finger at once and updates its world
                        // position.
                        m_touchNextPos = true;
                        MapDisp.NextPosX = mouseMapX;
                        MapDisp.NextPosY = mouseMapY;

                        MapDisp.NextWorldX = MapDisp.Pix2WorldX(mouseMapX, mouseMapY);
                        MapDisp.NextWorldY = MapDisp.Pix2WorldY(mouseMapX, mouseMapY);
                    }
                }
            }

            // While the button is held, an active drag moves its marker. A press that grabbed
            // neither marker may create a target instead.
            if (Input.GetMouseButton(0))
            {
                // Drags are clamped to 12..500 on x and 12..1012 on y, keeping markers 12 pixels
                // inside the 512x1024 map.
                if (m_touchMyPos)
                {
                    if ((touchPosX > 150) && (touchPosX < 490))
                    {
                        if (mouseMapX < 12)
                        {
                            mouseMapX = 12;
                        }
                        if (mouseMapX > 500)
                        {
                            mouseMapX = 500;
                        }
                        if (mouseMapY < 12)
                        {
                            mouseMapY = 12;
                        }
                        if (mouseMapY > 1012)
                        {
                            mouseMapY = 1012;
                        }

                        MapDisp.MyPosX = mouseMapX;
                        MapDisp.MyPosY = mouseMapY;

                        MapDisp.MyWorldX = MapDisp.Pix2WorldX(mouseMapX, mouseMapY);
                        MapDisp.MyWorldY = MapDisp.Pix2WorldY(mouseMapX, mouseMapY);
                    }
                }
                else if (m_touchNextPos)
                {
                    if ((touchPosX >= 150) && (touchPosX <= 490))
                    {
                        if (mouseMapX < 12)
                        {
                            mouseMapX = 12;
                        }
                        if (mouseMapX > 500)
                        {
                            mouseMapX = 500;
                        }
                        if (mouseMapY < 12)
                        {
                            mouseMapY = 12;
                        }
                        if (mouseMapY > 1012)
                        {
                            mouseMapY = 1012;
                        }

                        MapDisp.NextPosX = mouseMapX;
                        MapDisp.NextPosY = mouseMapY;
                        MapDisp.NextWorldX = MapDisp.Pix2WorldX(mouseMapX, mouseMapY);
                        MapDisp.NextWorldY = MapDisp.Pix2WorldY(mouseMapX, mouseMapY);
                    }
                }
                else
                {
                    // A press elsewhere creates a target only when it lies within the box spanned
                    // by green and player, widened by 20 pixels. With green at y 100 and player at
                    // y 800, y must be within 80..820.
                    bool checkFlag = true;

                    if (MapDisp.GreenY < checkPosY)
                    {
                        if ((mouseMapY < (MapDisp.GreenY - 20)) || (mouseMapY > (MapDisp.MyPosY + 20)))
                        {
                            checkFlag = false;
                        }
                    }
                    else
                    {
                        if ((mouseMapY > (MapDisp.GreenY + 20)) || (mouseMapY < (MapDisp.MyPosY - 20)))
                        {
                            checkFlag = false;
                        }
                    }

                    if (MapDisp.GreenX < checkPosX)
                    {
                        if ((mouseMapX < (MapDisp.GreenX - 20)) || (mouseMapX > (MapDisp.MyPosX + 20)))
                        {
                            checkFlag = false;
                        }
                    }
                    else
                    {
                        if ((mouseMapX > (MapDisp.GreenX + 20)) || (mouseMapX < (MapDisp.MyPosX - 20)))
                        {
                            checkFlag = false;
                        }
                    }

                    // SetNextDisp(true) places the target on the player. Because m_touchNextPos is
                    // now set, later frames with the button held drag it to the finger.
                    if (checkFlag)
                    {
                        m_touchNextPos = true;
                        SetNextDisp(true);
                    }
                }
            }

            // Releasing the button ends any marker drag.
            if (Input.GetMouseButtonUp(0))
            {
                m_touchMyPos = false;
                m_touchNextPos = false;
            }
        }

        // Hole swipes are gated separately: they ignore the y band and the simulation clear
        // display, but still need touch enabled and no popup.
        if ((s_touchEnable) && (!Popup.IsView))
        {
            //ホール切り替えマウスでッの切り替えテスト
            if (Input.GetMouseButtonDown(0))
            {
                // A swipe must start in the top-right area, with x above 460 and y below 230 in
                // reference units.
                if ((touchPosX > 460 && touchPosY < 230))
                {
                    m_touchHoleSelect = true;
                    m_MouseDownPointX = touchPosX;
                }
            }

            if (Input.GetMouseButton(0) && m_touchHoleSelect)
            {
                // Moving more than 20 units right changes the hole one way and more than 20 left
                // the other. Clearing the flag allows only one change per press.
                if ((touchPosX - m_MouseDownPointX) > 20)
                {
                    m_map.HoleMapChange(true);
                    m_touchHoleSelect = false;
                }
                else if ((touchPosX - m_MouseDownPointX) < -20)
                {
                    m_map.HoleMapChange(false);
                    m_touchHoleSelect = false;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                m_touchHoleSelect = false;
            }
        }
    }


    /// <summary>
    /// Returns true when (x1, y1) falls strictly inside a square of half-width size around (x2,
    /// y2). With size 44 around (100, 100), the point (143, 143) hits and (144, 100) misses.
    /// </summary>
    private bool CheckArea(double x1, double y1, double x2, double y2, double size)
    {
        if((x1 > (x2 - size)) && (x1 < (x2 + size)) && (y1 > (y2 - size)) && (y1 < (y2 + size)))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Before leaving for the score scene, the simulation clear display is dropped, the target is
    /// cleared and an analytics event is logged. In a real round the compass and GPS are stopped
    /// first.
    /// </summary>
    public void OnClickScore()
    {
        PowerGage.SimulationClearDispFlag = false;
        if (RoundData.Status == RoundData.ROUND_STATUS.ROUND)
        {
            Input.compass.enabled = false;
            GpsControl.StopGps();
        }
        SetNextDisp(false);
        GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "スコア");
        Shutter.GoNextScene("RoundScore");
    }

    public void OnClickMyPos()
    {
    }

    public void SelectGreen()
    {
        // MapDisp.SelectGreen switches the green and returns the index whose sprite the button
        // then shows.
        int t_check = MapDisp.SelectGreen();

        m_greenSelectButton.GetComponent<Image>().sprite = m_spriteData.GREEN_SELECT_SPRITE[t_check];
    }

    public void OnClickFitButton()
    {
        // Zooming out resets both zoom and pan. Zooming in fits green and player at once, and
        // Update keeps refitting while s_mapZoomMode stays true.
        Debug.Log("ズーム選択");
        if (s_mapZoomMode)
        {
            //縮小
            s_mapZoomMode = false;
            MapDisp.ResetMapZoom();
            MapDisp.ResetMapMove();
            m_fitButton.GetComponent<Image>().sprite = m_spriteData.FIT_BUTTON_SPRITE[0];
        }
        else
        {
            //拡大
            s_mapZoomMode = true;
            MapDisp.SetMapZoom2((float)MapDisp.GreenX, (float)MapDisp.GreenY, (float)MapDisp.MyPosX, (float)MapDisp.MyPosY);
            m_fitButton.GetComponent<Image>().sprite = m_spriteData.FIT_BUTTON_SPRITE[1];
        }
    }

    public void OnClickClearButton()
    {
        // Only raises the request; Update clears the target on its next run. Ignored while the
        // simulation clear display is up.
        if (!PowerGage.SimulationClearDispFlag)
        {
            s_dispNextClearFlag = true;
        }
    }


    public void SetNextDisp(bool flag)
    {
        // Both true and false move the target onto the player. True shows the target overlay
        // there, ready to drag, and false hides it.
        MapDisp.DispNextPos = flag;

        MapDisp.NextPosX = MapDisp.MyPosX;
        MapDisp.NextPosY = MapDisp.MyPosY;
        MapDisp.NextWorldX = MapDisp.MyWorldX;
        MapDisp.NextWorldY = MapDisp.MyWorldY;

        SetNextActive(flag);
    }

    private void SetNextActive(bool flag)
    {
        // Target marker, both target lines, the distance label, the clear button and its line are
        // shown or hidden together.
        m_nextPosImage.SetActive(flag);
        m_lineToNext.SetActive(flag);
        m_lineToNextCenter.SetActive(flag);
        m_nextDistanceImage.SetActive(flag);

        m_nextClearButton.SetActive(flag);
        m_lineToClearButton.SetActive(flag);

        // Hiding the overlay also resets the clear request, so one request clears the target once.
        if (!flag)
        {
            s_dispNextClearFlag = false;
        }
    }

    public void OnClickBunkerButton()
    {
        // Toggles the guard-bunker record for this hole and swaps the button sprite to match.
        // UpdateFlg marks the hole as changed.
        if (!PowerGage.SimulationClearDispFlag)
        {
            int t_hole = RoundScore.Hole;
            if (RoundData.GuardBunkerFlg[t_hole])
            {
                RoundData.GuardBunkerFlg[t_hole] = false;
                m_bunkerButton.GetComponent<Image>().sprite = m_spriteData.BUNKER_BUTTON_SPRITE[0];
            }
            else
            {
                RoundData.GuardBunkerFlg[t_hole] = true;
                m_bunkerButton.GetComponent<Image>().sprite = m_spriteData.BUNKER_BUTTON_SPRITE[1];
            }
            // Every edit to a hole's record sets UpdateFlg for that hole.
            RoundData.UpdateFlg[t_hole] = true;
        }
    }

    public void OnClickPenaButton()
    {
        if (!PowerGage.SimulationClearDispFlag)
        {
            int t_hole = RoundScore.Hole;
            // The count cycles 0–5: pressing at 5 makes it 6, which wraps back to 0 and turns the
            // text black.
            RoundData.PenaltyCount[t_hole]++;
            if (RoundData.PenaltyCount[t_hole] > 5)
            {
                RoundData.PenaltyCount[t_hole] = 0;
                m_penaButtonText.text = RoundData.PenaltyCount[t_hole].ToString();
                m_penaButtonText.color = m_colorK;
            }
            else
            {
                m_penaButtonText.text = RoundData.PenaltyCount[t_hole].ToString();
                m_penaButtonText.color = m_colorR;
            }
            RoundData.UpdateFlg[t_hole] = true;
        }
    }

    public void OnClickObButton()
    {
        if (!PowerGage.SimulationClearDispFlag)
        {
            int t_hole = RoundScore.Hole;
            // Cycles 0–5 with the same wrap and colors as the penalty button.
            RoundData.OBCount[t_hole]++;
            if (RoundData.OBCount[t_hole] > 5)
            {
                RoundData.OBCount[t_hole] = 0;
                m_obButtonText.text = RoundData.OBCount[t_hole].ToString();
                m_obButtonText.color = m_colorK;
            }
            else
            {
                m_obButtonText.text = RoundData.OBCount[t_hole].ToString();
                m_obButtonText.color = m_colorR;
            }
            RoundData.UpdateFlg[t_hole] = true;
        }
    }

    public void OnClickNaviButton()
    {
        // Only users with NonBillingFlg set get the popup. Confirming it opens the membership
        // scene through GoToMemberEntory.
        if ((!PowerGage.SimulationClearDispFlag) && (OwnerData.NonBillingFlg))
        {
            Popup.PopupYesCancelBox("有料会員登録をするとGPSによる現在地表示や距離の測定などの機能が使えます。" + Environment.NewLine + Environment.NewLine + "有料会員登録についての説明を見ますか？", GoToMemberEntory);
        }
    }

    private void GoToMemberEntory()
    {
        // Callback for the membership popup in OnClickNaviButton.
        Shutter.GoNextScene("MemberEntryiPhone");

    }

    public void OnClickGpsEntryButton()
    {
        // Opening the GPS panel turns off all map touch handling until GpsEntryClose turns it back
        // on.
        if (!PowerGage.SimulationClearDispFlag)
        {
            //GPSパネルの開閉
            s_touchEnable = false;

            // If the hole changed since the buttons were last drawn, the shot buttons are redrawn
            // before the panel opens.
            int t_hole = RoundScore.Hole;
            if (t_hole != s_holeNum)
            {
                SetShotPosButton();
                s_holeNum = RoundScore.Hole;
            }

            // The panel's Animator "Open" bool is flipped, so the same button both opens and
            // closes it.
            Animator t_animator = GameObject.Find("GPS_Panel").transform.GetComponent<Animator>();
            t_animator.SetBool("Open", !t_animator.GetBool("Open"));
        }
    }

    public void GpsEntryClose()
    {
        // Flips "Open" rather than forcing it false, so a call while the panel is closed would
        // open it. It always turns touch back on.
        Animator t_animator = GameObject.Find("GPS_Panel").transform.GetComponent<Animator>();
        t_animator.SetBool("Open", !t_animator.GetBool("Open"));
        s_touchEnable = true;
    }

    /// <summary>
    /// Registers shot num for this hole if it is free, or asks to delete it if it is taken. In
    /// simulation, registering switches PowerGage into touch play mode aimed at the target with
    /// NextPower[1] when one is shown, or at the green with NextPower[0].
    /// </summary>
    public void OnClickSetPointButton(int num)
    {
        int t_hole = RoundScore.Hole;
        if (!ShotPosition.ShotPositionFlag[t_hole, num])
        {
            Debug.Log("地点登録　: hole" + t_hole + " shot" + num);

            ShotPosition.SetShotPosition(t_hole, num);

            // Shot 1 goes on to the tee club selection scene instead of redrawing the buttons and
            // closing the panel.
            if(num == 1)
            {
                if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
                {
                    PowerGage.TouchPlayMode = true;
                    PowerGage.DispFlagTbl[t_hole] = true;
                    if (MapDisp.DispNextPos)
                    {
                        m_powerGage.SetTouchGameMode(
                            MapDisp.MyWorldX,
                            MapDisp.MyWorldY,
                            MapDisp.NextWorldX,
                            MapDisp.NextWorldY,
                            MapDisp.NextPower[1]
                            );
                    }
                    else
                    {
                        m_powerGage.SetTouchGameMode(
                            MapDisp.MyWorldX,
                            MapDisp.MyWorldY,
                            MapDisp.GreenWorldX,
                            MapDisp.GreenWorldY,
                            MapDisp.NextPower[0]
                            );
                    }
                }

                Shutter.GoNextScene("TeeShotSelect");
            }
            else
            {

                SetShotPosButton();

                if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
                {
                    PowerGage.TouchPlayMode = true;
                    PowerGage.DispFlagTbl[t_hole] = true;
                    if (MapDisp.DispNextPos)
                    {
                        m_powerGage.SetTouchGameMode(
                            MapDisp.MyWorldX,
                            MapDisp.MyWorldY,
                            MapDisp.NextWorldX,
                            MapDisp.NextWorldY,
                            MapDisp.NextPower[1]
                            );
                    }
                    else
                    {
                        m_powerGage.SetTouchGameMode(
                            MapDisp.MyWorldX,
                            MapDisp.MyWorldY,
                            MapDisp.GreenWorldX,
                            MapDisp.GreenWorldY,
                            MapDisp.NextPower[0]
                            );
                    }

                }

                GpsEntryClose();
            }
        }
        else
        {
            // The shot number is kept for the popup callback, which deletes it and closes the
            // panel.
            m_deleteShotNum = num;
            Debug.Log("地点削除　: hole" + t_hole + " shot" + num);
            Popup.PopupYesCancelBox(num + "打目の地点登録を削除しますか？", OnSelectDeleteShotPositionAndClose);
        }
        // UpdateFlg is set on both paths, including before the user has answered the delete popup.
        RoundData.UpdateFlg[t_hole] = true;
    }

    private void OnSelectDeleteShotPositionAndClose()
    {
        int t_hole = RoundScore.Hole;

        // After deletion, the stored tee club for shot 1 or the fairway class for shot 2 is
        // emptied so it can be chosen again. The buttons are then redrawn and the panel closes.
        ShotPosition.DeleteShotPosition(t_hole, m_deleteShotNum);

        //TeeOffのクラブ情報を再記憶させる
        if (m_deleteShotNum == 1)
        {
            RoundData.TeeOffClubClass[t_hole] = string.Empty;
        }
        else if (m_deleteShotNum == 2)
        {
            RoundData.FairClass[t_hole] = string.Empty;
        }
        //そして削除の表示をさせる
        SetShotPosButton();
        RoundData.UpdateFlg[t_hole] = true;
        GpsEntryClose();
    }

    /// <summary>
    /// Registers shot 2 from the fairway-keep panel with a fairway code, or asks to delete it if
    /// already registered.
    /// </summary>
    public void OnClickSetPointButton2(string code)
    {
        int t_hole = RoundScore.Hole;
        if (!ShotPosition.ShotPositionFlag[t_hole, 2])
        {
            ShotPosition.SetShotPosition(t_hole, 2);
            // Par 3 holes always store "40", whatever code was passed; for longer holes the
            // button's own code is stored.
            if (RoundData.Par[t_hole] > 3)
            {
                RoundData.FairClass[t_hole] = code;
            }
            else
            {
                RoundData.FairClass[t_hole] = "40";
            }

            // Same simulation hand-off to PowerGage as in OnClickSetPointButton.
            if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
            {
                PowerGage.TouchPlayMode = true;
                PowerGage.DispFlagTbl[t_hole] = true;
                if (MapDisp.DispNextPos)
                {
                    m_powerGage.SetTouchGameMode(
                        MapDisp.MyWorldX,
                        MapDisp.MyWorldY,
                        MapDisp.NextWorldX,
                        MapDisp.NextWorldY,
                        MapDisp.NextPower[1]
                        );
                }
                else
                {
                    m_powerGage.SetTouchGameMode(
                        MapDisp.MyWorldX,
                        MapDisp.MyWorldY,
                        MapDisp.GreenWorldX,
                        MapDisp.GreenWorldY,
                        MapDisp.NextPower[0]
                        );
                }

            }

            SetShotPosButton();
            GpsEntryClose();
        }
        else
        {
            // Uses the same confirm-and-close callback as OnClickSetPointButton, with the shot
            // fixed at 2.
            m_deleteShotNum = 2;
            Popup.PopupYesCancelBox("2打目の地点登録を削除しますか？", OnSelectDeleteShotPositionAndClose);
        }
        RoundData.UpdateFlg[t_hole] = true;
    }

    public void OnClickDeletePointButton(int num)
    {
        // Refused while the simulation clear display is up or touch play mode is on.
        if ((!PowerGage.SimulationClearDispFlag) && (!PowerGage.TouchPlayMode))
        {
            int t_hole = RoundScore.Hole;
            // A popup appears only for a shot that is registered; an empty slot just sets
            // UpdateFlg.
            if (ShotPosition.ShotPositionFlag[t_hole, num])
            {
                m_deleteShotNum = num;

                Popup.PopupYesCancelBox(num + "打目の地点登録を削除しますか？", OnSelectDeleteShotPosition);
            }
            RoundData.UpdateFlg[t_hole] = true;
        }
    }

    private void OnSelectDeleteShotPosition()
    {
        int t_hole = RoundScore.Hole;

        // Does the same as OnSelectDeleteShotPositionAndClose except that it leaves the GPS panel
        // as it is.
        ShotPosition.DeleteShotPosition(t_hole, m_deleteShotNum);
        //TeeOffのクラブ情報を再記憶させる
        if (m_deleteShotNum == 1)
        {
            RoundData.TeeOffClubClass[t_hole] = string.Empty;
        }
        else if (m_deleteShotNum == 2)
        {
            RoundData.FairClass[t_hole] = string.Empty;
        }

        RoundData.UpdateFlg[t_hole] = true;
        SetShotPosButton();
    }


	private void SetShotPosButton()
	{
		// Redraws the tee club label, all six shot buttons and the fairway-keep panel from the
		// current hole's ShotPosition and RoundData records. Every register and delete path calls
		// it.
		int t_hole = RoundScore.Hole;
		Debug.Log ("ボタンの設定を変えるよ hole = " + t_hole);
		// The tee club label shows the club name for the stored tee-off class, or "--" when none
		// is stored.
		if (!string.IsNullOrEmpty (RoundData.TeeOffClubClass [t_hole])) {
			m_teeShotClubImage.transform.FindChild("Text").GetComponent<Text>().text = ClubData.GetClubName(RoundData.TeeOffClubClass [t_hole]);
		} else {
			m_teeShotClubImage.transform.FindChild("Text").GetComponent<Text>().text = "--";
		}
        for (int i = 0; i < 6; i++)
        {
            int t_num = i + 1;

            // Slot 2 is drawn on a separate path, through m_shot2_Text and the fairway-keep panel.
            if (t_num != 2)
            {
                // With NonBillingFlg set outside simulation, shots 3–6 are grayed, labeled as paid
                // and made non-interactable; shot 1 stays usable.
                if ((OwnerData.NonBillingFlg) && (t_num != 1) && (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION))
                {
                    m_objShotButtonTable[i].transform.FindChild("Text").GetComponent<Text>().text = t_num + "打目地点登録(有料)";
                    m_objShotButtonTable[i].transform.FindChild("Text").GetComponent<Text>().color = m_colorGr;
                    m_objShotButtonTable[i].GetComponent<Button>().interactable = false;

                }
                else
                {
                    m_objShotButtonTable[i].GetComponent<Button>().interactable = true;
                    m_objShotButtonTable[i].transform.FindChild("Text").GetComponent<Text>().color = m_colorK;

                    // Registered shots turn yellow with a delete label. Shot 1 also colors the tee
                    // club image.
                    if (ShotPosition.ShotPositionFlag[t_hole, t_num])
                    {
                        Debug.Log("削除　: hole" + t_hole);
                        m_objShotButtonTable[i].transform.FindChild("Text").GetComponent<Text>().text = t_num + "打目登録削除";
                        m_objShotButtonTable[i].GetComponent<Image>().color = m_colorY;
                        if (t_num == 1)
                        {
                            m_teeShotClubImage.GetComponent<Image>().color = m_colorY;
                        }
                    }
                    else
                    {
                        Debug.Log("登録　: hole" + t_hole);
                        m_objShotButtonTable[i].transform.FindChild("Text").GetComponent<Text>().text = t_num + "打目地点登録";
                        m_objShotButtonTable[i].GetComponent<Image>().color = m_colorW;
                        if (t_num == 1)
                        {
                            m_teeShotClubImage.GetComponent<Image>().color = m_colorW;
                        }
                    }

                }
            }
            else
            {
                if (ShotPosition.ShotPositionFlag[t_hole, t_num])
                {
                    m_shot2_Text.text = "2打目登録削除";
                    // Fairway class "10" highlights the left button and "30" the right; any other
                    // stored class highlights the center button.
                    if (RoundData.FairClass[t_hole] == "10")
                    {
                        m_objShotButtonTable[i].GetComponent<Image>().color = m_colorW;
                        m_fwKeepPanel.transform.FindChild("FW_Left_Button").GetComponent<Image>().color = m_colorY;
                        m_fwKeepPanel.transform.FindChild("FW_Right_Button").GetComponent<Image>().color = m_colorW;
                    }
                    else if (RoundData.FairClass[t_hole] == "30")
                    {
                        m_objShotButtonTable[i].GetComponent<Image>().color = m_colorW;
                        m_fwKeepPanel.transform.FindChild("FW_Left_Button").GetComponent<Image>().color = m_colorW;
                        m_fwKeepPanel.transform.FindChild("FW_Right_Button").GetComponent<Image>().color = m_colorY;
                    }
                    else
                    {
                        m_objShotButtonTable[i].GetComponent<Image>().color = m_colorY;
                        m_fwKeepPanel.transform.FindChild("FW_Left_Button").GetComponent<Image>().color = m_colorW;
                        m_fwKeepPanel.transform.FindChild("FW_Right_Button").GetComponent<Image>().color = m_colorW;
                    }
                }
                else
                {
                    m_shot2_Text.text = "2打目地点登録";
                    m_objShotButtonTable[i].GetComponent<Image>().color = m_colorW;
                    m_fwKeepPanel.transform.FindChild("FW_Left_Button").GetComponent<Image>().color = m_colorW;
                    m_fwKeepPanel.transform.FindChild("FW_Right_Button").GetComponent<Image>().color = m_colorW;
                }

                // The fairway-keep panel shows only on holes with par above 3.
                if (RoundData.Par[t_hole] > 3)
                {
                    m_fwKeepPanel.SetActive(true);
                }
                else
                {
                    m_fwKeepPanel.SetActive(false);
                }
            }
        }
        // In simulation the tee club button disappears once ShotPositionMax for the hole is above
        // zero.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            if (ShotPosition.ShotPositionMax[t_hole] > 0)
            {
                m_teeSelectButton.SetActive(false);
            }
            else
            {
                m_teeSelectButton.SetActive(true);
            }
        }
    }
}
