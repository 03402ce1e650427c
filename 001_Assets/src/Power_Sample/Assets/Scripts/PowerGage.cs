/*
 * Runs a per-hole touch power gauge during simulation rounds and scores holes once they are
 * cleared. Update shows the gauge when the hole's display flag is set. OnClickButton starts sub
 * mode 1, where FixedUpdate bounces power between 0 and 1. A touch in the lower-right corner
 * switches to mode 4, where the velocity from SetShotSpeed moves the player's world position
 * toward the target for 180 fixed steps; mode 5 then waits 60 steps and closes the gauge.
 * CheckSimulationClear marks a hole cleared within 30 yards of the green, and Update then shows
 * the score board.
 */
using UnityEngine;
using UnityEngine.UI;   //uGUI使う

public class PowerGage : MonoBehaviour
{
    //処理モード
    const int SW_OFF = 0;  //停止中
    const int SW_ON = 1;  //表示中
    /// <summary>
    /// Reference resolution for touch mapping: Update scales the mouse position so the screen
    /// height becomes 1136, with a 640-wide area centred horizontally.
    /// </summary>
    const int DEFAULT_SCREEN_X = 640;
    const int DEFAULT_SCREEN_Y = 1136;

    public Sprite[] BUTTON_SPRITE;      //shotボタン画像

    private GameObject  m_gageCanvas;
    private GameObject  m_buttonCanvas;
    private Transform   m_powerYtransform;  //PowerGageバー
    private Transform   m_ArrowTtransform;  //Impact目標位置矢印
    private Transform   m_ArrowBtransform;  //Impact位置矢印
    private GameObject  m_holeClearWindow;
    private GameObject  m_holeClearArrow;
    private Text        m_holeClearText;

    public static bool s_touchPlayMode = false;
    private  float      m_power = 0f;
    private  float      m_speed = 0.01f;
    /// <summary>
    /// Copied from m_power on every oscillation step and read by SetShotSpeed as the shot strength;
    /// the -0.25 set in Start maps to an empty gauge bar.
    /// </summary>
    private  float      m_maxPower;
    private  float      m_adjust = 0f;
    private  float      m_targetPower = 0f;

    private double  StartPosX;       //Shot開始位置(World座標系)
    private double  StartPosY;
    private double  TargetPosX;      //Shot目標位置（World座標系）
    private double  TargetPosY;
    private double  ShotSpeedX;      //Shot移動速度(World座標系)
    private double  ShotSpeedY;
    /// <summary>
    /// Divisor in SetShotSpeed: the shot covers power / TaegetRate of the start-to-target distance.
    /// </summary>
    private double  TaegetRate;       //Shot目標位置の補正値

    private int     m_holeNum = 0;          //計測中のPin番号
    /// <summary>
    /// Written by CheckSimulationScore and read by CheckSimulationClear and the clear board, so
    /// they are only valid right after that call.
    /// </summary>
    private static int s_addShot = 0;       //理論ストローク数
    private static int s_putt = 0;          //理論パット数
    private Image   m_shotButtonImage;
    /// <summary>
    /// Counts fixed steps left: 180 steps of movement in mode 4, then 60 steps of waiting in mode
    /// 5.
    /// </summary>
    private int     m_moveTimer = 0;
    public  static bool MoveFlag = false;   //TRUE=MyViewMoveが停止する
    /// <summary>
    /// Incremented on each FixedUpdate; drives the shot button blink.
    /// </summary>
    private int     m_blinkTimer = 0;

    /// <summary>
    /// Indexed by hole number, so holes must be 0 to 17; true means the gauge should be shown for
    /// that hole.
    /// </summary>
    private static bool [] s_dispFlagTbl = new bool[18];

    private static bool s_simulationClearDispFlag = false;      //シミュレーションクリア表示フラグ
    private static bool[] s_simulationClearFlag = new bool[18];       //シミュレーションクリアフラグ
    private static bool[] s_simulationClearCloseFlag = new bool[18];  //シミュレーションクリアウィンドウ終了フラグ
    /// <summary>
    /// Gauge step: 0 idle, 1 oscillating, 4 moving, 5 waiting before closing; any other value falls
    /// to default in FixedUpdate and does nothing.
    /// </summary>
    private static int s_subMode = 0;

    public static bool TouchPlayMode {
        get { return s_touchPlayMode; }
        set { s_touchPlayMode = value; }
    }
    public static int SubMode {
        get { return s_subMode; }
        set { s_subMode = value; }
    }
    public static bool[] DispFlagTbl {
        get { return s_dispFlagTbl; }
        set { s_dispFlagTbl = value; }
    }
    public static bool SimulationClearDispFlag
    {
        get { return s_simulationClearDispFlag; }
        set { s_simulationClearDispFlag = value; }
    }

    // Use this for initialization
    void Start () {
        //Componentの取得
        m_gageCanvas    = GameObject.Find ("PowerGage_Canvas");
        m_buttonCanvas  = GameObject.Find("Button_Canvas");
        m_powerYtransform       = GameObject.Find ("PowerGageY_Image").transform;
        m_ArrowTtransform       = GameObject.Find ("ArrowT_Image").transform;
        m_ArrowBtransform       = GameObject.Find ("ArrowB_Image").transform;
        m_holeClearWindow       = GameObject.Find("HoleClear_Canvas");
        m_holeClearArrow        = GameObject.Find("HoleClear_Arrow");
        m_holeClearText         = GameObject.Find ("HoleClear_Text").transform.GetComponent<Text> ();
        m_shotButtonImage       = GameObject.Find ("Shot_Button").transform.GetComponent<Image> ();
         //変数Reset
        s_touchPlayMode = false;
        // Statics are reset here as well, so a new scene starts with touch mode off even if the
        // previous scene left it on.
        s_subMode = SW_OFF;
        m_speed = 0.02f;
        m_power = 0.0f;
        m_maxPower = -0.25f;
        m_adjust = 0.0f;

        //Shot開始位置(World座標系)
        StartPosX = -1.0;
        StartPosY = -1.0;
        //Shot目標位置（World座標系）
        TargetPosX = -1.0;
        TargetPosY = -1.0;
        //Shot移動速度(World座標系)
        ShotSpeedX = -1.0;
        ShotSpeedY = -1.0;
        TaegetRate = 1.0;

        m_holeNum = RoundScore.Hole;
        m_moveTimer = 0;
        MoveFlag = false;
        m_blinkTimer = 0;
        s_addShot = 0;
        s_putt = 0;

        //非表示
        m_gageCanvas.GetComponent<Canvas> ().enabled = false;
        m_buttonCanvas.GetComponent<Canvas>().enabled = true;
        m_holeClearWindow.GetComponent<Canvas> ().enabled = false;
    }

    // Update is called once per frame
    void Update () {
        // Re-read every frame so a hole change is picked up; it indexes the 18-entry flag arrays.
        m_holeNum = RoundScore.Hole;

        // Nothing in Update runs outside simulation status, though FixedUpdate keeps stepping the
        // gauge.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
            //シミュレーションクリア判定
            if (s_simulationClearFlag[m_holeNum])
            {
                // Rebuilt every frame while the hole stays cleared, until OnClickCloseButton
                // clears the flag.
                SetSimulationClearBoard(m_holeNum);
                s_simulationClearDispFlag = true;
                m_holeClearWindow.GetComponent<Canvas>().enabled = true;
            }
            else
            {
                s_simulationClearDispFlag = false;
                m_holeClearWindow.GetComponent<Canvas>().enabled = false;
            }

            //モード切替
            if (s_dispFlagTbl [RoundScore.Hole]) {
                // Entered once per activation, because SetTouchGameMode turns touch mode on; for
                // an already cleared hole it only swaps canvases, so it repeats each frame.
                if (s_touchPlayMode == false) {
                    SetTouchGameMode(MapDisp.MyWorldX,MapDisp.MyWorldY,MapDisp.GreenWorldX,MapDisp.GreenWorldY,MapDisp.NextPower[0]);
                }
            } else {
                if (s_touchPlayMode == true) {
                    s_touchPlayMode = false;
                    m_gageCanvas.GetComponent<Canvas> ().enabled = false;
                    m_buttonCanvas.GetComponent<Canvas>().enabled = true;
                    s_subMode = SW_OFF;
                }
            }

            if (s_touchPlayMode == true) {
                //タッチ判定：OnClickButtonで出来ないのでここで実施
                bool touchFlag = false;
                if (Input.GetMouseButtonDown (0)) {
                    // Example: on a 1280×2272 screen i is 0.5, so a click at (1100, 100) maps to x
                    // 550 and y 1086, which lands in the shot region.
                    float i = ((float)DEFAULT_SCREEN_Y / (float)Screen.height);
                    double x = ((Input.mousePosition.x - (Screen.width - (float)DEFAULT_SCREEN_X / i) / 2) * i);
                    double y = ((float)DEFAULT_SCREEN_Y - Input.mousePosition.y * i);

                    // Lower-right corner of the 640×1136 reference layout, with y measured from
                    // the top.
                    if (x > 510 && y > 1010) {
                        touchFlag = true;
                    }
                }

                //パワーゲージ停止後のタッチ
                if (s_subMode == 1 && touchFlag == true) {
                    // A touch only counts in sub mode 1; it freezes the gauge, since FixedUpdate
                    // stops changing power in mode 4.
                    s_subMode = 4;
                    SetShotSpeed ();
                }

                //矢印ポインタの位置修正
                if (s_subMode < 4) {
                    // The target arrow follows the same target that SetShotSpeed will use, capped
                    // at a full gauge.
                    if (MapDisp.DispNextPos == true) {
                        m_targetPower = (float)MapDisp.NextPower [1]; 
                    } else {
                        m_targetPower = (float)MapDisp.NextPower [0]; 
                    }
                    if (m_targetPower > 1.0f) {
                        m_targetPower = 1.0f;
                    }

                    //点滅
                    if ((m_blinkTimer % 25) < 12) {
                        // Sprite 0 shows for 12 of every 25 fixed steps, and sprite 1 for the
                        // other 13.
                        m_shotButtonImage.sprite = BUTTON_SPRITE [0];
                    } else {
                        m_shotButtonImage.sprite = BUTTON_SPRITE [1];
                    }

                } else {
                    m_shotButtonImage.sprite = BUTTON_SPRITE [0];
                }

                //画面描画
                m_ArrowTtransform.localPosition = new Vector2 (-(113 + (m_targetPower + 0.25f) * 320 / 1.25f), m_ArrowTtransform.localPosition.y);
                // Power -0.25 maps to x -113 and power 1 to x -433, and the bar scale runs from 0
                // to 1 over the same range; e.g. power 0 gives -177 and a scale of 0.2.
                m_ArrowBtransform.localPosition = new Vector2 (-(113 + (m_power + 0.25f) * 320 / 1.25f), m_ArrowBtransform.localPosition.y);
                m_powerYtransform.localScale = new Vector3 ((m_power + 0.25f) / 1.25f, 1, 1);
            }
        }
    }

    /// <summary>
    /// Runs the gauge state machine at a fixed rate, so oscillation speed and movement time are
    /// counted in fixed steps, not frames.
    /// </summary>
    void FixedUpdate() {
        m_blinkTimer++;

        if (TouchPlayMode) {    //タッチパワー計算中
            switch (s_subMode) {
            case SW_OFF: //停止中
                break;
            case SW_ON:  //加算中
                if (m_speed > 0) {
                    m_power = m_power + m_speed;
                    // Reflects overshoot: 0.99 + 0.02 = 1.01 becomes 0.99, and the step turns
                    // negative.
                    if (m_power >= 1.0f) {
                        m_power = 2.0f - m_power;
                        m_speed = -m_speed;
                    }
                } else {
                        //減算中
                    m_power = m_power + m_speed;
                    // Clamps at 0 and turns upward again, so power stays within 0..1.
                    if (m_power < 0) {
                        m_power = 0f;
                        m_speed = -m_speed;
                    }
                }
                m_maxPower = m_power;
                break;
            case 4:
                if (m_moveTimer > 0) {
                    MapDisp.MyWorldX = MapDisp.MyWorldX + ShotSpeedX;
                    MapDisp.MyWorldY = MapDisp.MyWorldY + ShotSpeedY;

                    // Position is clamped to pixel bounds 32..480 by 32..992; hitting any edge
                    // zeros both speeds, so the ball stays put for the remaining steps.
                    MapDisp.MyPosX = MapDisp.World2PixX(MapDisp.MyWorldX,MapDisp.MyWorldY);
                    MapDisp.MyPosY = MapDisp.World2PixY(MapDisp.MyWorldX,MapDisp.MyWorldY);
                    if (MapDisp.MyPosX < 32) {
                        MapDisp.MyPosX = 32;
                        MapDisp.MyWorldX = MapDisp.Pix2WorldX(MapDisp.MyPosX,MapDisp.MyPosY);
                        ShotSpeedX = 0.0;
                        ShotSpeedY = 0.0;
                    }
                    if (MapDisp.MyPosX > 480) {
                        MapDisp.MyPosX = 480;
                        MapDisp.MyWorldX = MapDisp.Pix2WorldX(MapDisp.MyPosX, MapDisp.MyPosY);
                        ShotSpeedX = 0.0;
                        ShotSpeedY = 0.0;
                    }
                    if (MapDisp.MyPosY < 32) {
                        MapDisp.MyPosY = 32;
                        MapDisp.MyWorldY = MapDisp.Pix2WorldY(MapDisp.MyPosX, MapDisp.MyPosY);
                        ShotSpeedX = 0.0;
                        ShotSpeedY = 0.0;
                    }
                    if (MapDisp.MyPosY > 992) {
                        MapDisp.MyPosY = 992;
                        MapDisp.MyWorldY = MapDisp.Pix2WorldY(MapDisp.MyPosX, MapDisp.MyPosY);
                        ShotSpeedX = 0.0;
                        ShotSpeedY = 0.0;
                    }

                    m_moveTimer--;
                } else {
                    // Moves to mode 5 with a 60-step pause.
                    ++s_subMode;
                    m_moveTimer = 60;
                }
                break;
            case 5:
                if (m_moveTimer > 0) {
                    m_moveTimer--;
                } else {
                        // Clearing the hole's display flag keeps Update from reopening the gauge
                        // until the flag is set again.
                        MapDisp.NextPosX = -1.0;
                        MapDisp.NextPosY = -1.0;
                        TouchPlayMode = false;
                        s_dispFlagTbl [RoundScore.Hole] = false;
                    MoveFlag = false;
                        NaviDisp.DispNextClearFlag = true;
                    m_gageCanvas.GetComponent<Canvas> ().enabled = false;
                    m_buttonCanvas.GetComponent<Canvas>().enabled = true;
                    }
                break;
            default:
                break;
            }
        }
    }

    //クリアフラグテーブルをクリア
    //呼出し：RoundGameTopSc.cs
    public static void ClearFlagTbl() {
        // Resets all 18 entries of the three per-hole arrays.
        for (int i=0 ; i<18 ; i++) {
            s_dispFlagTbl[i] = false;
            s_simulationClearFlag[i] = false;
            s_simulationClearCloseFlag[i] = false;
        }
    }


    //モード切替（距離計測）
    public void SetTouchGameMode(double x0,double y0,double x1,double y1,double rate) {
        int holenum;
        holenum = RoundScore.Hole;

        // A cleared hole never enters touch mode; it only swaps the canvases back.
        if (s_simulationClearFlag[holenum] == false) {
            s_touchPlayMode = true;
            m_gageCanvas.GetComponent<Canvas> ().enabled = true;
            m_buttonCanvas.GetComponent<Canvas>().enabled = false;

            s_subMode = 0;
            m_speed = 0.02f;
            m_power = 0.0f;
            m_maxPower = 0.00f;

            //Shot開始位置(World座標系)
            StartPosX = x0;
            StartPosY = y0;
            //Shot目標位置（World座標系）
            TargetPosX = x1;
            TargetPosY = y1;
            //目標位置の補正値
            TaegetRate = rate;
        } else {
            m_gageCanvas.GetComponent<Canvas> ().enabled = false;
            m_buttonCanvas.GetComponent<Canvas>().enabled = true;
        }
    }

    //ポジションに従ってShot操作開始
    public void SetShotSpeed() {
        m_adjust = m_power;
        // Takes the power last reached by the oscillation.
        double power = m_maxPower;

        //目標位置補正
        if (MapDisp.DispNextPos == true) {
            // Aims at the next position when DispNextPos is set, and at the green otherwise.
            TargetPosX = MapDisp.NextWorldX;
            TargetPosY = MapDisp.NextWorldY;
        } else {
            TargetPosX = MapDisp.GreenWorldX;
            TargetPosY = MapDisp.GreenWorldY;
        }

        if (MapDisp.DispNextPos == true) {
            TaegetRate = MapDisp.NextPower[1];
        } else {
            TaegetRate = MapDisp.NextPower[0];
        }

        m_moveTimer = 180;
        // Example: power 0.5, rate 1 and dx 100 give 50 units over 180 steps, about 0.278 per
        // step.
        ShotSpeedX = (power / TaegetRate) * (TargetPosX - StartPosX) / m_moveTimer;
        ShotSpeedY = (power / TaegetRate) * (TargetPosY - StartPosY) / m_moveTimer;

        MoveFlag = true;
    }


    public void OnClickButton() {
        //処理
        Debug.Log ("SHOT!!");
        // Clicks in any other mode are ignored, so the gauge cannot restart mid-shot.
        if (s_subMode == SW_OFF) {
            s_subMode = SW_ON;

            m_speed = 0.02f;
            m_power = 0.0f;
            m_maxPower = 0.00f;
            m_adjust = 0.0f;
        }
    }

    //シミュレーションクリア判定
    //呼出し：MyViewMove.cs
    public static bool CheckSimulationClear(int holeNum)
    {
        Debug.Log("CheckSimulation ShotCount" + ShotPosition.ShotPositionMax[holeNum]);
        int shotNum;
        double distance;
        bool ret = false;

        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            //ショット最終ポジションから距離判定
            shotNum = ShotPosition.ShotPositionMax[holeNum];
            // Measures from the last recorded shot position, then divides by 0.9144 (the metres in
            // a yard) so that the 30 threshold and the board's "yds" figure are in yards.
            distance = MapDisp.GetGreenDistance(ShotPosition.ShotPositionX[holeNum, shotNum], ShotPosition.ShotPositionY[holeNum, shotNum]) / 0.9144;
            if (distance < 30)
            {
                //クリア済み
                Debug.Log("Distance" + distance.ToString());
                // The score is only written when auto input is on; otherwise the board asks for
                // manual entry.
                if (SimulationStart.AutoInputFlg == true)
                {
                    Debug.Log("Score Auto UpDate");
                    int score;
                    // Must run before s_putt is read below, because this call sets it.
                    score = CheckSimulationScore(distance, shotNum);
                    RoundData.Score[0, holeNum] = score;
                    RoundData.Putt[0, holeNum] = s_putt;
                    RoundData.ScoreInputFlg[0,holeNum] = OwnerData.MemberID;
                    // Strokes before putting (score minus putts) at least two under par set the
                    // flag; e.g. par 4 with score 4 and 2 putts gives 2, true; score 5 and 2 putts
                    // gives 1, false.
                    if (RoundData.Par[holeNum] - (score - s_putt) >= 2) {
                        RoundData.ParOnFlg [holeNum] = true;
                    } else {
                        RoundData.ParOnFlg [holeNum] = false;
                    }
                }
                // Closes touch mode and the hole's display flag, so the gauge shuts; Update then
                // shows the board from the clear flag.
                s_touchPlayMode = false;
                s_dispFlagTbl[holeNum] = false;
                s_simulationClearFlag[holeNum] = true;
                s_simulationClearDispFlag = s_simulationClearFlag[holeNum];
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Clearing the flag makes the next Update hide the board.
    /// </summary>
    public void OnClickCloseButton() {
        s_simulationClearCloseFlag[m_holeNum] = true;
        s_simulationClearFlag[m_holeNum] = false;
    }


    //シミュレーション用スコア
    //呼出しCheckSimulationClear
    private static int CheckSimulationScore (double distance ,int shotNum) {
        s_addShot = 0;
        s_putt = 0;
        int score;

        //目標からの距離で判定
        int _distanceInt = (int)(distance + 0.5);
        // Rounded yards choose the putts: 0 gives none, 1–3 one, 4–15 two; beyond that comes one
        // extra shot, plus one putt up to 20 unrounded yards, else two.
        if (_distanceInt == 0) {
            s_putt = 0;
        } else if (_distanceInt <= 3) {
            s_putt = 1;
        } else if (_distanceInt <= 15) {
            s_putt = 2;
        } else {
            // Uses the unrounded distance: 15.6 rounds to 16, falls here and gives 1 shot and 1
            // putt.
            if (distance <= 20) {
                s_addShot = 1;
                s_putt = 1;
            } else {
                s_addShot = 1;
                s_putt = 2;
            }
        }

        // Example: shotNum 3 at 12.4 yards gives 2 putts and a score of 4; at 25 yards it gives 1
        // shot plus 2 putts and a score of 5.
        score = shotNum - 1 + s_addShot + s_putt;//最終打の座標はグリーン上仮定のため、最終打-1で調整
        return score;
    }

    //スコアボードの表示
    private void SetSimulationClearBoard(int holeNum)
    {
        m_holeClearText.text = "test";
        int par;
        int shotNum;
        double distance;
        int _distanceInt;
        int score;

        //スコア判定表示
        par = RoundData.Par[holeNum];
        shotNum = ShotPosition.ShotPositionMax[holeNum];
        distance = MapDisp.GetGreenDistance(ShotPosition.ShotPositionX[holeNum, shotNum], ShotPosition.ShotPositionY[holeNum, shotNum]) / 0.9144;
        _distanceInt = (int)(distance + 0.5);
        // Recomputes the same score as CheckSimulationClear and refreshes s_addShot and s_putt for
        // the text below.
        score = CheckSimulationScore(distance, shotNum);

        string scoreHyouji = string.Empty;
        // Hole-in-one is checked first, so a score of 1 on a par 4 shows it rather than albatross;
        // par 5 with a score of 2 shows albatross.
        if (score == 1)
        {
            scoreHyouji = "ホールインワン！";
        }
        else if (score == par - 3)
        {
            scoreHyouji = "ナイスアルバトロス！";
        }
        else if (score == par - 2)
        {
            scoreHyouji = "ナイスイーグル！";
        }
        else if (score == par - 1)
        {
            scoreHyouji = "ナイスバーディー！";
        }
        else {
            scoreHyouji = "ナイスオン！";
        }
        scoreHyouji += System.Environment.NewLine + System.Environment.NewLine;
        scoreHyouji += "合計" + score.ToString() + "打" + System.Environment.NewLine;
        // Without an extra shot, only putts are listed.
        if (s_addShot < 1){
            scoreHyouji += "（残り" + _distanceInt.ToString() + "ydsは" + s_putt.ToString() + "パット相当）" + System.Environment.NewLine + System.Environment.NewLine;
        }else {
            scoreHyouji += "（残り" + _distanceInt.ToString() + "ydsは" + s_addShot.ToString() + "打" + s_putt.ToString() + "パット相当）" + System.Environment.NewLine + System.Environment.NewLine;
        }

        // A stored score above zero counts as entered, which hides the arrow pointing to score
        // input.
        if (RoundData.Score [0,holeNum] <= 0) {
            scoreHyouji += "スコア入力してください。";
            m_holeClearArrow.SetActive(true);
        } else {
            scoreHyouji += "次のホールに \n進んでください。";
            m_holeClearArrow.SetActive(false);
        }

        m_holeClearText.text = scoreHyouji;
    }

}
