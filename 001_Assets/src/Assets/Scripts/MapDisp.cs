/*
 * Shows one golf hole's map image at a time and converts between GPS world coordinates, map-image
 * pixels and screen positions using six per-hole coefficients from MapData. LoadMapData is the
 * entry point for a hole: it either starts the LoadMapFile coroutine or reuses a cached texture,
 * and both paths end in SetMapData. SetMapData copies the coefficients, places the green, player
 * and hazard markers, and sets the map angle. Almost all state is static, so the static helpers
 * (zoom, pan, coordinate conversion, distances, green choice) work from other scripts once Start
 * and a first SetMapData have run. Update then moves the player position whenever a GPS fix falls
 * inside the current image.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapDisp : MonoBehaviour {

    // インコース開始ホール番号
    private static int s_inCourseNumber = 1;
    // ハザード情報表示フラグ
    private static bool s_hazardDispFlag = true;

    // timeout = 10 secs
    private const float TIME_OUT = 10.0f;

    // DEFAULT SCREEN
    private const int DEFAULT_SCREEN_X = 640;
    private const int DEFAULT_SCREEN_Y = 1136;
    // マップ情報
    private const int MAP_WIDTH = 512;      // 画像幅
    private const int MAP_HEIGHT = 1024;    // 画像高さ
    // ウィンドウ位置
    private const int WINDOW_TOP_Y = 52;
    /// <summary>
    /// At the minimum zoom the map is scaled by WINDOW_HEIGHT/MAP_HEIGHT, which is 950/1024 ≈
    /// 0.928, so the whole image height fits the window; Screen2MapY subtracts the window top (52)
    /// as a literal.
    /// </summary>
    private const int WINDOW_HEIGHT = 950;
    // マップ切替えしきい値
    private const float MAP_SELECTER_LOW = 5f;
    /// <summary>
    /// Update treats the hole slide button as settled once its anchored x is strictly within
    /// ±MAP_SELECTER_LOW, that is between -5 and 5.
    /// </summary>
    private const float MAP_SELECTER_HI = 10f;
    // 最大HAZARD数
    private const int HAZARD_COUNT_MAX = 30;

    //////////////////////////////////
    // 変数定義 //////////////////////
    //////////////////////////////////

    // Prefubの設定
    public GameObject HazardText_Prefub;
    /// <summary>
    /// The panel that is scaled for zoom and moved for panning. It is static so the static zoom and
    /// move methods can reach it, and it is only valid after Start has found it.
    /// </summary>
    private static GameObject  s_MapBase;
    private RawImage m_mapObjImage;
    private Transform m_mapSelecter;
    private GameObject m_holeNumtext;
    private GameObject m_parNumtext;
    private static GameObject s_greenImage;
    private GameObject s_myPosImage;

    /// <summary>
    /// Two-slot texture cache indexed by hole%2, so neighbouring holes use different slots and
    /// stepping one hole forward or back does not overwrite the texture just shown.
    /// </summary>
    private static Texture2D[] s_mapTexture;
    /// <summary>
    /// Tag of the image held in each slot, LinksID*100+hole. It starts at -1 so the first request
    /// for either slot always reads the file.
    /// </summary>
    private static int[] s_loadTextureID;

    // OUTコース番号
    private static int s_outCourseNumber;
    // 現在のホール番号
    private static int s_holeNumber;
    // 現在選択中のグリーン番号
    private static int s_greenNumber;
    // 現在選択中のティ番号
    private int m_teeNumber;


    // 次打の位置表示フラグ
    private static bool s_dispNextPos;

    private int m_blinkTimer;

    // APK通信モード
    private int m_networkMode;

    /// <summary>
    /// Per-hole zoom, indexed 0..17 by hole number, so each hole keeps its own view when the user
    /// switches holes.
    /// </summary>
    private static float [] s_mapZoom;
    private static float [] s_mapZoomMin;
    private static float s_mapWidth;
    private static float s_mapHeight;

    /// <summary>
    /// Per-hole pan offsets in the panel's local units, already multiplied by that hole's zoom.
    /// </summary>
    private static float[] s_mapMoveX;
    private static float[] s_mapMoveY;
    private static Vector3 s_mapMoveVector;
    private static Vector3 s_mapZoomVector;

    //マップに合わせて設定する必要のある値
    private static double s_mapDataA;
    /// <summary>
    /// Affine map from image pixels to world: worldX = A*px + C*py + E and worldY = B*px + D*py +
    /// F. World2Pix* inverts it, so A*D - B*C must not be zero.
    /// </summary>
    private static double s_mapDataB;
    private static double s_mapDataC;
    private static double s_mapDataD;
    private static double s_mapDataE;
    private static double s_mapDataF;

    // GPSで取得したデータ
    private static double s_gpsX;       //取得したGPSデータ
    private static double s_gpsY;       //取得したGPSデータ
    private static double s_myWorldX;   //ワールド座標
    private static double s_myWorldY;   //ワールド座標
    private static double s_myPosX;     //マップX座標
    private static double s_myPosY;     //マップY座標
    private static double s_nextWorldX;  //次打ワールド座標
    private static double s_nextWorldY;  //次打ワールド座標
    private static double s_nextPosX;   //次打マップX座標
    private static double s_nextPosY;   //次打マップY座標
    private static double s_greenWorldX;   //グリーンのワールド座標
    private static double s_greenWorldY;   //グリーンのワールド座標
    private static double s_greenX;     //グリーンの位置
    private static double s_greenY;     //グリーンの位置
    //自分がマップ内にいるか
    private static bool s_inCurrentMAP;
    // マップスライド中フラグ
    private bool m_mapChange;
    // マップ選択中フラグ
    private static bool s_mapSetUpFlag;
    // マップの向き
    private static float s_mapAngle;

    // 目標位置までの距離
    private double[] s_nextDistance;
    // 目標位置 平均から打つのに必要な力
    private static double[] s_nextPower;


    //////////////////////////////////
    // プロパティ ////////////////////
    //////////////////////////////////
    public static int OutCourseNumber
    {
        get{ return s_outCourseNumber;}
        set{ s_outCourseNumber = value;}
    }

    public static int InCourseNumber
    {
        get{ return s_inCourseNumber;}
        set{ s_inCourseNumber = value;}
    }

    public static int HoleNumber
    {
        get{ return s_holeNumber;}
    }

    public static int GreenNumber
    {
        get{ return s_greenNumber;}
    }

    public static bool DispNextPos
    {
        get{ return s_dispNextPos; }
        set{ s_dispNextPos = value; }
    }
    public static bool HazardDispFlag
    {
        get{ return s_hazardDispFlag; }
        set{ s_hazardDispFlag = value; }
    }
    /// <summary>
    /// Returns the array itself, so a caller writing an element changes the stored zoom for that
    /// hole.
    /// </summary>
    public static float [] MapZoom
    {
        get{ return s_mapZoom; }
    }
    public static float[] MapMoveX
    {
        get{ return s_mapMoveX; }
    }
    public static float[] MapMoveY
    {
        get{ return s_mapMoveY; }
    }
    public static double GpsX
    {
        get{ return s_gpsX; }
        set{ s_gpsX = value; }
    }
    public static double GpsY
    {
        get{ return s_gpsY; }
        set{ s_gpsY = value; }
    }
    public static double MyWorldX
    {
        get{ return s_myWorldX; }
        set{ s_myWorldX = value; }
    }
    public static double MyWorldY
    {
        get{ return s_myWorldY; }
        set{ s_myWorldY = value; }
    }
    public static double MyPosX
    {
        get{ return s_myPosX; }
        set{ s_myPosX = value; }
    }
    public static double MyPosY
    {
        get{ return s_myPosY; }
        set{ s_myPosY = value; }
    }
    public static double NextWorldX
    {
        get{ return s_nextWorldX; }
        set{ s_nextWorldX = value; }
    }
    public static double NextWorldY
    {
        get{ return s_nextWorldY; }
        set{ s_nextWorldY = value; }
    }
    public static double NextPosX
    {
        get{ return s_nextPosX; }
        set{ s_nextPosX = value; }
    }
    public static double NextPosY
    {
        get{ return s_nextPosY; }
        set{ s_nextPosY = value; }
    }
    public static double GreenWorldX
    {
        get{ return s_greenWorldX; }
        set{ s_greenWorldX = value; }
    }
    public static double GreenWorldY
    {
        get{ return s_greenWorldY; }
        set{ s_greenWorldY = value; }
    }
    public static double GreenX
    {
        get{ return s_greenX; }
        set{ s_greenX = value; }
    }
    public static double GreenY
    {
        get{ return s_greenY; }
        set{ s_greenY = value; }
    }
    public static bool InCurrentMAP
    {
        get{ return s_inCurrentMAP; }
    }
    public static bool MapSetUpFlag
    {
        get{ return s_mapSetUpFlag; }
        set{ s_mapSetUpFlag = value; }
    }
    public static float MapAngle
    {
        get {return s_mapAngle; }
    }

    public static double[] NextPower 
    {
        get {return s_nextPower; }
    }

    //////////////////////////////////
    // マップデータ読み込み //////////
    //////////////////////////////////
    public void LoadMapData(int holeNum)
    {
        s_mapSetUpFlag = false;
        // Mode 1 (file loading) and mode 2 (result being handled) mean LoadMapFile is still
        // running; modes 0 and 3 allow a new load, so a request during a load is dropped with only
        // a warning.
        if(m_networkMode < 1 || m_networkMode > 2)
        {
            RoundScore.Hole = holeNum;
            s_holeNumber = holeNum;
            // Example: hole 5 uses slot 1; if slot 1 already holds LinksID*100+5, the image is
            // reused and no file is read.
            if(s_loadTextureID[holeNum%2] != MapData.LinksID * 100+holeNum )
            {
                StartCoroutine(LoadMapFile(holeNum));
            }
            else
            {
                SetMapData(holeNum);
            }
        }
        else
        {
            Debug.LogWarning("Network Busy");
        }
    }

    private void SetMapData(int hole)
    {
        // The slot was filled either by the cache or by LoadMapFile just before this call.
        m_mapObjImage.texture = s_mapTexture[(hole%2)];

        Debug.Log("SetMapData Hole="+hole+" Out="+s_outCourseNumber+" IN="+s_inCourseNumber);

        // Example: with OutCourseNumber 2, hole 3 gives 2*9+3 = 21; with InCourseNumber 1, hole 12
        // gives 1*9+3 = 12. This is the same index GetTableHoleNum returns.
        int cn = GetCourseNumber(hole) * 9 + hole % 9;
        // Holes are 0-based internally; the label shows hole 0 as "1".
        int n = s_holeNumber + 1;

        m_holeNumtext.transform.GetComponent<Text>().text = n.ToString();
        m_parNumtext.transform.GetComponent<Text>().text = RoundData.Par[s_holeNumber].ToString();

        if(MapData.MapDataEnable == false)
        {
            Debug.Log("No MapData!");
        }
        else
        {
            s_mapDataA = MapData.MapDataTable[cn, 0];
            s_mapDataB = MapData.MapDataTable[cn, 1];
            s_mapDataC = MapData.MapDataTable[cn, 2];
            s_mapDataD = MapData.MapDataTable[cn, 3];
            s_mapDataE = MapData.MapDataTable[cn, 4];
            s_mapDataF = MapData.MapDataTable[cn, 5];

            // Starts on the middle tee by integer division, for example 5 tees gives tee 2 and 4
            // tees gives tee 2.
            m_teeNumber = MapData.TeeNumTable[cn] / 2;
            // On a single-green hole a green choice left over from a double-green hole is reset to
            // 0; otherwise that choice is kept.
            if (MapData.DoubleGreen[cn] == false)
            {
                s_greenNumber = 0;
            }
            SetGreen(hole,s_greenNumber);

            // If shots were already recorded on this hole, the player marker starts at the last
            // recorded shot (index ShotPositionMax) instead of the tee.
            if(ShotPosition.ShotPositionMax[hole] > 0)
            {
                s_myWorldX = ShotPosition.ShotPositionX[hole,ShotPosition.ShotPositionMax[hole]];
                s_myWorldY = ShotPosition.ShotPositionY[hole,ShotPosition.ShotPositionMax[hole]];

            }
            else
            {
                s_myWorldX = MapData.TeeDataTable[cn,m_teeNumber,0];
                s_myWorldY = MapData.TeeDataTable[cn,m_teeNumber,1];
            }
            s_myPosX = World2PixX(s_myWorldX, s_myWorldY);
            s_myPosY = World2PixY(s_myWorldX, s_myWorldY);

            // The angle, in degrees, of the image x axis in world coordinates, taken from A and B.
            // It is an atan2-style result: A = 0 gives 90 or 270 by the sign of B, and A < 0 adds
            // 180, so values fall between -90 and 270.
            float fA1 = (float)s_mapDataA;
            float fB1 = (float)s_mapDataB;
            if( fA1 == 0f ) 
            {
                if(fB1 > 0f) 
                {
                    s_mapAngle = 90;
                } 
                else 
                {
                    s_mapAngle = 270;
                }
            } 
            else if ( fA1 > 0 ) 
            {
                s_mapAngle = Mathf.Atan(fB1/fA1) * 180f / (float)Math.PI;
            } 
            else 
            {
                s_mapAngle = 180 + Mathf.Atan(fB1/fA1) * 180f / (float)Math.PI;
            }
            s_mapSetUpFlag = true;
            // Hazard labels are rebuilt except when viewing a past round's map history.
            if (RoundData.Status != RoundData.ROUND_STATUS.HISTORY || HistoryRound.NextScene != HistoryRound.NEXT_SCENE.MAP_HISTORY)
            {
        		SetHazardDistance();
            }
            ShotPosition.SetShotPositionDisp(s_holeNumber);
        }
    }


    //////////////////////////////////
    // コース番号取得   //////////////
    //////////////////////////////////
    public static int GetCourseNumber(int hole)
    {
        int cn;
        // Holes 0-8 come from the out course and holes 9-17 from the in course.
        if (hole < 9)
        {
            cn = s_outCourseNumber;
        }
        else
        {
            cn = s_inCourseNumber;
        }
        return cn;
    }

    //////////////////////////////////
    // コース番号取得   //////////////
    //////////////////////////////////
    public static int GetTableHoleNum(int hole)
    {
        int cn = GetCourseNumber(hole) * 9 + hole % 9;
        return cn;
    }

    //////////////////////////////////
    // 起動時の処理 //////////////////
    //////////////////////////////////
    private void Start ()
    {

        // Cleared until SetMapData finishes, so other scripts can tell the coefficients are not
        // ready yet.
        s_mapSetUpFlag = false;

        ///// UI関連の初期化
        s_MapBase = GameObject.Find("MapScroll_Panel");
        m_mapObjImage = GameObject.Find("Map_RawImage").GetComponent<RawImage>();
        m_mapObjImage.enabled = false;
        m_mapSelecter = GameObject.Find("Hole_Image").transform.FindChild("Slide_Button").transform;
        m_holeNumtext = GameObject.Find("HoleNum_Text");
        m_parNumtext = GameObject.Find("ParNum_Text");
        s_greenImage = GameObject.Find("Green_Image");
        s_myPosImage = GameObject.Find("MyPos");

        // Takes the hole from the round score, so LoadMapData below opens the hole currently being
        // played.
        s_holeNumber = RoundScore.Hole;
        // 白ティで開始
        m_teeNumber = 0;

        s_inCurrentMAP = false;
        m_mapChange = false;
        m_networkMode = 0;

        s_mapAngle = 0f;

        s_mapZoom = new float[18];
        s_mapZoomMin = new float[18];
        s_mapMoveX = new float[18];
        s_mapMoveY = new float[18];
        s_mapTexture = new Texture2D[2];
        s_loadTextureID = new int[2];
        s_mapWidth = (float)MAP_WIDTH;
        s_mapHeight = (float)MAP_HEIGHT;

        // Every hole starts at the minimum zoom (≈0.928) with no pan.
        for (int i=0;i<18;i++)
        {
            s_mapZoomMin[i] = (float)WINDOW_HEIGHT/s_mapHeight;
            s_mapZoom[i] = s_mapZoomMin[i];
            s_mapMoveX[i] = 0;
            s_mapMoveY[i] = 0;
        }
        s_mapMoveVector = new Vector3(0f,0f,0f);
        s_mapZoomVector = new Vector3(1f,1f,1f);


        for(int i=0;i<2;i++)
        {
            s_mapTexture[i] = new Texture2D(MAP_WIDTH,MAP_HEIGHT,TextureFormat.ARGB32,false);
            s_loadTextureID[i] = -1;
        }

        // This runs before s_nextDistance and s_nextPower are allocated below. If the texture is
        // not cached, SetMapData runs later, when the coroutine finishes.
        LoadMapData(s_holeNumber);

        //目標からの距離
        s_nextDistance = new double[2]; 
        s_nextPower = new double[2];
        for(int i=0;i<2;i++)
        {
            s_nextDistance[i] = -1;
            s_nextPower[i] = -1;
        }


    }

    //////////////////////////////////
    // 状態遷移判定 //////////////////
    //////////////////////////////////
    private void Update()
    {
        // LocateFlg is raised to at least 1 while GPS runs, and to 2 once a fix lands on the
        // current map. It is never lowered here.
        if (GpsControl.GpsRunning)
        {
            if(RoundData.LocateFlg < 1)
            {
                RoundData.LocateFlg = 1;
            }

            double posX = World2PixX(s_gpsX, s_gpsY);
            double posY = World2PixY(s_gpsX, s_gpsY);
            // The bounds are exclusive: a fix exactly on an image edge, or off the image, leaves
            // the last position unchanged and only clears s_inCurrentMAP.
            if (0 < posX && posX < MAP_WIDTH && 0 < posY && posY < MAP_HEIGHT)
            {
                s_myWorldX = s_gpsX;
                s_myWorldY = s_gpsY;
                s_myPosX = posX;
                s_myPosY = posY;
                s_inCurrentMAP = true;
                RoundData.LocateFlg = 2;
            }
            else
            {
                s_inCurrentMAP = false;
            }
        }
        else
        {
            s_inCurrentMAP = false;
        }

        // Releases the hole-change lock only once the slide button has returned close to its
        // centre, so HoleMapChange refuses changes while the slide is still moving.
        if(m_mapChange == true)
        {
              float offsetX = m_mapSelecter.GetComponent<RectTransform> ().anchoredPosition.x;
              if(offsetX > -MAP_SELECTER_LOW && offsetX < MAP_SELECTER_LOW)
              {
                m_mapChange = false;
              }
        }



    }
    private void OnGUI()
    {
    }

    //////////////////////////////////
    // マップズーム処理    ////////////
    //////////////////////////////////
    public static void SetMapZoom(float zoom)
    {
        // Applies the scale to the panel only; it does not update s_mapZoom, unlike ResetMapZoom
        // and SetMapZoom2.
        s_mapZoomVector.x = zoom;
        s_mapZoomVector.y = zoom;
        s_MapBase.transform.localScale = s_mapZoomVector;
    }
    public static void ResetMapZoom()
    {
        // Returns the current hole to the full-height zoom that Start computed.
        s_mapZoom[s_holeNumber] = s_mapZoomMin[s_holeNumber];
        SetMapZoom(s_mapZoom[s_holeNumber]);
    }

    //////////////////////////////////
    // マップ移動処理   //////////////
    //////////////////////////////////
    public static void ResetMapMove()
    {
        // Clears the stored pan for the current hole and moves the panel back to the origin.
        s_mapMoveX[s_holeNumber] = 0;
        s_mapMoveY[s_holeNumber] = 0;
        s_mapMoveVector.x = 0;
        s_mapMoveVector.y = 0;
        s_MapBase.transform.localPosition = s_mapMoveVector;
    }

    //////////////////////////////////
    // 現在地表示   //////////////////
    //////////////////////////////////
    public static void SetMapZoom2(float x1, float y1, float x2, float y2)
    {
        // Fits two map-pixel points in view; 240 pixels of vertical margin are always added to
        // their height span.
        float offsetX = Mathf.Abs(x1-x2);
        float offsetY = Mathf.Abs(y1-y2)+240;
        if(offsetY < 20)
        {
            offsetY = 20;
        }
        // Example: points (100,300) and (200,700) give offsetX 100 and offsetY 400+240 = 640, so
        // zoom = 950/640 ≈ 1.48. The width check passes because 100*1.48 ≈ 148 is not over 300.
        float zoom = (float)WINDOW_HEIGHT/offsetY;
        // If the scaled width would pass 300, the zoom is recomputed so the width becomes 280.
        if(offsetX*zoom > 300)
        {
            zoom = 280 / offsetX;
        }
        // Never zooms out below the full-height zoom.
        if(zoom < WINDOW_HEIGHT / s_mapHeight)
        {
            zoom = WINDOW_HEIGHT / s_mapHeight;
        }
        s_mapZoom[s_holeNumber] = zoom;

        float moveX = s_mapWidth * zoom;
        // Centres the midpoint of the two x values. In the example, 512*1.48/2 - 150*1.48 ≈ 379.9
        // - 222.6 ≈ 157.3.
        s_mapMoveX[s_holeNumber] = moveX/2 - (x1+x2)/2*zoom;
        // Pixel y grows downward. If the green lies above the player, the view scrolls so the
        // green sits 120 pixels below the top; if the green is within 120 pixels of the top, there
        // is no scroll. Otherwise the player is used as the reference point.
        if(s_greenY < s_myPosY)
        {
            if(s_greenY > 120)
            {
                s_mapMoveY[s_holeNumber] = ((float)s_greenY -120) *zoom;
            }
            else
            {
                s_mapMoveY[s_holeNumber] = 0;
            }
            
        }
        else
        {
            s_mapMoveY[s_holeNumber] = ((float)s_myPosY - 120) *zoom;
        }
        // Panning is clamped so the view never scrolls above the top of the image.
        if(s_mapMoveY[s_holeNumber] < 0)
        {
            s_mapMoveY[s_holeNumber] = 0;
        }
        s_mapZoomVector.x = zoom;
        s_mapZoomVector.y = zoom;
        s_MapBase.transform.localScale = s_mapZoomVector;
        s_MapBase.transform.localPosition = new Vector3(s_mapMoveX[s_holeNumber],s_mapMoveY[s_holeNumber],0);
    }

    //////////////////////////////////////
    // 変換処理     //////////////////////
    /// //////////////////////////////////
    public static double World2PixX(double worldX, double worldY)
    {
        // Solves the 2x2 system of the Pix2World formulas by Cramer's rule; both axes divide by
        // the determinant A*D - B*C.
        double pixX = (s_mapDataD*(worldX - s_mapDataE) - s_mapDataC*(worldY - s_mapDataF))
                     /(s_mapDataA*s_mapDataD - s_mapDataB*s_mapDataC);
        return pixX;
    }
    public static double World2PixY(double worldX, double worldY)
    {
        double pixY = (s_mapDataA*(worldY - s_mapDataF) - s_mapDataB*(worldX - s_mapDataE))
                     /(s_mapDataA*s_mapDataD - s_mapDataB*s_mapDataC);
        return pixY;
    }

    public static double Pix2WorldX(double pixX, double pixY)
    {
        // Forward affine transform; World2PixX and World2PixY undo it for the same coefficients.
        double worldX = s_mapDataA*pixX + s_mapDataC*pixY + s_mapDataE;
        return worldX;
    }
    public static double Pix2WorldY(double pixX, double pixY)
    {
        double worldY = s_mapDataB*pixX + s_mapDataD*pixY + s_mapDataF;
        return worldY;
    }
    //引数の単位:dp
    public static double Screen2WorldX(double pixX, double pixY)
    {
        // Chains the screen-to-map conversion with the pixel-to-world formula, using the current
        // hole's zoom and pan.
        double mapX = Screen2MapX(pixX,pixY);
        double mapY = Screen2MapY(pixX,pixY);
        double worldX = s_mapDataA*mapX + s_mapDataC*mapY + s_mapDataE;
        return worldX;
    }
    //引数の単位:dp
    public static double Screen2WorldY(double pixX, double pixY)
    {
        double mapX = Screen2MapX(pixX,pixY);
        double mapY = Screen2MapY(pixX,pixY);
        double worldY = s_mapDataB*mapX + s_mapDataD*mapY + s_mapDataF;
        return worldY;
    }

    //引数の単位:dp
    public static double Screen2MapX(double pixX, double pixY)
    {
        // The scaled image is centred in the 640-wide design screen, so its left edge sits at (640
        // - 512*zoom)/2. The result is divided by zoom and the pan is removed. Zoom is read by
        // s_holeNumber and pan by RoundScore.Hole; LoadMapData sets both to the same hole.
        double mapX = (pixX - (DEFAULT_SCREEN_X - MAP_WIDTH * s_mapZoom[s_holeNumber]) / 2)/s_mapZoom[s_holeNumber] - MapMoveX[RoundScore.Hole]/s_mapZoom[s_holeNumber];
        return mapX;
    }
    //引数の単位:dp
    public static double Screen2MapY(double pixX, double pixY)
    {
        // 52 is the window top offset, WINDOW_TOP_Y. The vertical pan is added back because a
        // positive move scrolls the map up.
        double mapY = (pixY - 52)/s_mapZoom[s_holeNumber] + MapMoveY[RoundScore.Hole]/s_mapZoom[s_holeNumber];
        return mapY;
    }


    //////////////////////////////////
    // グリーン決定処理 //////////////
    //////////////////////////////////
    public static void SetGreen(int hole, int green)
    {
        int cn = GetTableHoleNum(hole);
        s_greenWorldX = MapData.GreenDataTable[cn,green,0];
        s_greenWorldY = MapData.GreenDataTable[cn,green,1];
        s_greenX = World2PixX(s_greenWorldX, s_greenWorldY);
        s_greenY = World2PixY(s_greenWorldX, s_greenWorldY);
        // Pixel coordinates run from the image's top-left corner with y downward. The marker's
        // local position shifts x by half the image width and negates y.
        s_greenImage.transform.localPosition = new Vector3((float)s_greenX - (float)MAP_WIDTH/2, -(float)s_greenY, 0);
    }

    public static int SelectGreen()
    {
        int cn = GetTableHoleNum(s_holeNumber);
        if (MapData.DoubleGreen[cn] == true)
        {
            // Toggles between green 0 and 1, only on holes marked as double green; on other holes
            // the number is returned unchanged.
            s_greenNumber = (s_greenNumber + 1) % 2;
            SetGreen(s_holeNumber,s_greenNumber);
        }

        return s_greenNumber;
    }

    //////////////////////////////////
    // グリーン距離   ////////////////
    //////////////////////////////////
    public static double GetGreenDistance(double worldX, double worldY)
    {
        // Straight-line distance in world units to the currently selected green.
        double diffX = s_greenWorldX - worldX;
        double diffY = s_greenWorldY - worldY;
        double distance = Math.Sqrt(diffX*diffX+diffY*diffY);
        return distance;
    }

    //////////////////////////////////
    // グリーン直前距離 //////////////
    //////////////////////////////////
    public static double GetGreenFrontDistance(double worldX, double worldY)
    {
        int cn = GetTableHoleNum(s_holeNumber);

        // Uses the front point of the selected green, so s_greenNumber must be 0 or 1 for a hole
        // set up by SetMapData.
        double diffX = MapData.GreenFrontDataTable[cn,s_greenNumber,0] - worldX;
        double diffY = MapData.GreenFrontDataTable[cn,s_greenNumber,1] - worldY;
        double distance = Math.Sqrt(diffX*diffX+diffY*diffY);
        return distance;
    }

    //////////////////////////////////
    // 距離計算     //////////////////
    //////////////////////////////////
    public static double GetDistance(double worldX1, double worldY1, 
                                     double worldX2, double worldY2)
    {
        double diffX = worldX2 - worldX1;
        double diffY = worldY2 - worldY1;
        double distance = Math.Sqrt(diffX*diffX+diffY*diffY);
        return distance;
    }

    //////////////////////////////////
    // ティ決定処理 //////////////////
    //////////////////////////////////
    public void SelectTee()
    {
        int cn = GetTableHoleNum(s_holeNumber);

        // Each call steps back one tee and wraps from tee 0 to the last one; for example, with 3
        // tees the order from tee 1 is 0, 2, 1.
        m_teeNumber--;
        if(m_teeNumber < 0)
        {
            m_teeNumber = MapData.TeeNumTable[cn] - 1;
        }
        
        s_myWorldX = MapData.TeeDataTable[cn,m_teeNumber,0];
        s_myWorldY = MapData.TeeDataTable[cn,m_teeNumber,1];
        s_myPosX = World2PixX(s_myWorldX, s_myWorldY);
        s_myPosY = World2PixY(s_myWorldX, s_myWorldY);
        // Same pixel-to-local conversion as the green marker.
        s_myPosImage.transform.localPosition = new Vector3((float)s_myPosX - (float)MAP_WIDTH/2, -(float)s_myPosY, 0);
    }
    public double GetTeePositionX(int teeNumber)
    {
        int cn = GetTableHoleNum(s_holeNumber);

        return MapData.TeeDataTable[cn,teeNumber,0];
    }
    public double GetTeePositionY(int teeNumber)
    {
        int cn = GetTableHoleNum(s_holeNumber);

        return MapData.TeeDataTable[cn,teeNumber,1];
    }

    //////////////////////////////////
    // ハザード距離表示 //////////////
    //////////////////////////////////
    private void SetHazardDistance()
    {
        // Existing labels are removed first so the panel holds only the current hole's hazards.
        // Unity's Destroy takes effect at the end of the frame.
        Transform parent = GameObject.Find("Hazard_Panel").transform;

        // The arrays hold HAZARD_COUNT_MAX (30) entries, so a hole's HazardNumTable count must not
        // exceed 30.
        bool[] hFlag = new bool[HAZARD_COUNT_MAX];
        float[] hPosX = new float[HAZARD_COUNT_MAX];
        float[] hPosY = new float[HAZARD_COUNT_MAX];

        foreach (Transform child in parent.transform)
        {
        	Destroy(child.gameObject);
        }

        int hn = GetTableHoleNum(s_holeNumber);
        // マップ座標に変換
		for(int i=0; i<MapData.HazardNumTable[hn]; i++)
		{

			// First pass: converts every hazard of the hole to map pixels and marks all of them
			// for display.
			double worldX = MapData.HazardDataTable[hn,i,0];
			double worldY = MapData.HazardDataTable[hn,i,1];

			hPosX[i] = (float)World2PixX(worldX,worldY);
			hPosY[i] = (float)World2PixY(worldX,worldY);
			hFlag[i] = true;
		}

        //距離が近いハザードデータの除外
        for(int i=0; i<MapData.HazardNumTable[hn]-1; i++)
        {
        	// Second pass: of any two shown hazards closer than 30 pixels vertically and 60 pixels
        	// horizontally (both strict), only the one with the larger pixel y is kept. When y is
        	// equal, i is dropped. Once i is dropped, its inner loop stops.
        	if(hFlag[i] == true)
        	{
		        for(int j=i+1; j<MapData.HazardNumTable[hn]; j++)
		        {
		        	if(hFlag[j] == true)
		        	{
		        		// Example: i at (100,400) and j at (140,420) differ by 40 in x and 20 in
		        		// y, so they clash. Because 400 is not greater than 420, i is hidden and j
		        		// stays.
		        		if((hPosY[i]-hPosY[j])*(hPosY[i]-hPosY[j])  < 30*30 &&
		        			(hPosX[i]-hPosX[j])*(hPosX[i]-hPosX[j])  < 60*60 )
		        		{
		        			if(hPosY[i] > hPosY[j])
		        			{
		        				hFlag[j] = false;
		        			}
		        			else
		        			{
		        				hFlag[i] = false;
		        				break;
		        			}
		        		}
		        	}
		        }        		
        	}
        }
		// Third pass: creates a label for each hazard still flagged. The label gets the original
		// table index and world position, and is placed with the same pixel-to-local conversion as
		// the markers.
		for(int i=0; i<MapData.HazardNumTable[hn]; i++)
		{
			if(hFlag[i] == true)
			{
				double worldX = MapData.HazardDataTable[hn,i,0];
				double worldY = MapData.HazardDataTable[hn,i,1];
				GameObject hazard_text_gameObject = Instantiate(HazardText_Prefub) as GameObject;
				hazard_text_gameObject.transform.SetParent(parent,false);
				hazard_text_gameObject.GetComponent<HazardText>().SetWorldPos(i,worldX,worldY);
				hazard_text_gameObject.transform.localPosition = new Vector3(hPosX[i]-(float)MAP_WIDTH/2, -(hPosY[i]), 0);
			}
		}
    }

    private static void SetLineUP(GameObject obj, 
                                float x, float y,
                                float length,
                                float angle)
    {
        // The x scale is the inverse of the hole's zoom, so the line's thickness stays the same on
        // screen as the panel scales. A length of 200 map pixels gives a y scale of 1.
        float zoom = 1/MapZoom[RoundScore.Hole];
        obj.transform.localPosition = new Vector3(x - (float)MAP_WIDTH/2, -y, 0);
        obj.transform.eulerAngles = new Vector3(0,0,-angle);
        obj.transform.localScale = new Vector3(zoom, length/200, 1);

    }


    public static void SetLine2(GameObject obj, 
                               float fx1, float fy1,
                               float fx2, float fy2)
    {
        float x1,y1,x2,y2;
        // Orders the endpoints so (x1,y1) has the smaller pixel y. The line is then anchored at
        // the lower endpoint, (x2,y2).
        if(fy1 < fy2)
        {
            x1 = fx1;
            y1 = fy1;
            x2 = fx2;
            y2 = fy2;
        }
        else
        {
            x1 = fx2;
            y1 = fy2;
            x2 = fx1;
            y2 = fy1;
        }

        float lengthX = x2-x1;
        float lengthY = y2-y1;

        float length = Mathf.Sqrt(lengthX * lengthX + lengthY * lengthY);

        float angle;

        // A horizontal line gets 270 when x increases and 90 otherwise, which includes two
        // identical points.
        if(lengthY == 0) 
        {
            if(lengthX > 0)
            {
                angle = 270;
            }
            else
            {
                angle = 90;
            }
        } else if ( lengthY > 0 ) 
        {
            // Example: lengthX = lengthY gives atan(1) = 45°, so angle = -45, and SetLineUP
            // rotates by +45.
            angle = Mathf.Atan(lengthX/lengthY) * -180 / (float)Math.PI ;
        } 
        else 
        {
            angle = 180 + Mathf.Atan(lengthX/lengthY) * -180 / (float)Math.PI;
        }

        SetLineUP(obj,x2,y2,length,angle);

    }


    //////////////////////////////////
    // 地図画像読み込み //////////////
    //////////////////////////////////
    private IEnumerator LoadMapFile(int holeNum)
    {
        // Marks the load as in progress; LoadMapData refuses new loads until this reaches 3.
        m_networkMode = 1;
        bool isSuccess = false;
        String fileName;
        
		// File index uses the same course*9 + hole%9 rule as GetTableHoleNum.
		if(holeNum < 9)
		{
            fileName = MapData.FileNameTable[ s_outCourseNumber * 9 + holeNum ];
		}
		else
		{
            fileName = MapData.FileNameTable[ s_inCourseNumber * 9 + holeNum % 9];
		}

        androidSystemFilePath go = this.gameObject.AddComponent<androidSystemFilePath> ();
        string dataPath = go.dataPath;

        string url = "file:///"+ dataPath + fileName;
        url = "file://"+ dataPath + fileName;
        
        Debug.Log("MapFile open start : " + url);
        float requestTime = Time.time;

        using(WWW download = new WWW(url))
        {

            // Yields one frame at a time until the read completes or TIME_OUT (10 seconds) has
            // passed since the request.
            while (!download.isDone)
            {
                if(Time.time - requestTime < TIME_OUT)
                {
                    yield return null;
                }
                else
                {
                    break;
                }

            }

            // Mode 2 covers handling the result; it becomes 3 after the using block, whether or
            // not the load succeeded.
            m_networkMode = 2;

            // Each failure logs and shows the same popup. The slot tag is not updated, so the next
            // request for that hole tries the file again.
            if (!download.isDone)
            {
                Debug.LogWarning("マップ読み込み失敗:タイムアウト");
                Popup.PopupMessageBox("マップ画像読み込みに失敗しました。", null);
            }
            else if (download.error != null)
            {
                Debug.LogWarning("マップ読み込みに失敗:" + download.error);
                Popup.PopupMessageBox("マップ画像読み込みに失敗しました。", null);
            }
            else if (download.texture == null)
            {
                Debug.LogError("ファイル["+url+"]は画像ではありません");
                Popup.PopupMessageBox("マップ画像読み込みに失敗しました。", null);
            }
            else
            {
                isSuccess = true;
                // Every byte of the file is XORed with a one-byte key before the result is handed
                // to LoadImage.
                byte[] textureByte = download.bytes;
                // xorのキー
                byte seed = (byte)147;
                for(int i=0;i<textureByte.Length;i++)
                {
                    textureByte[i] = (byte)(textureByte[i] ^ seed);
                }
                s_mapTexture[(holeNum%2)].LoadImage(textureByte);
                // Records which hole now occupies the slot, so LoadMapData can reuse it.
                s_loadTextureID[(holeNum%2)] = MapData.LinksID * 100+holeNum;
            }
            download.Dispose();
        }
        m_networkMode = 3;

        // On failure the map image keeps its previous enabled state and SetMapData is not called,
        // so the markers stay on the last hole that loaded.
        if(isSuccess)
        {
            Popup.StopIndicator();
            // UIの画像
            m_mapObjImage.enabled = true;
            SetMapData(s_holeNumber);
        }
    }

    public bool HoleMapChange(bool flg)
    {
        // Only one hole change at a time: m_mapChange stays set until Update sees the slide button
        // settle near centre. It is set even if LoadMapData then rejects the load because a file
        // is still loading.
        if(m_mapChange == false)
        {
            if(flg)
            {
                int n = s_holeNumber + 1;
                // Holes wrap around, 17 to 0 going forward and 0 to 17 going back.
                if(n>=18)
                {
                    n = 0;
                }
                m_mapChange = true;
                LoadMapData(n);
            }
            else
            {
                int n = s_holeNumber - 1;
                if(n < 0)
                {
                    n = 17;
                }
                m_mapChange = true;
                LoadMapData(n);
            }
            return true;
        }
        else
        {
            return false;
        }

    }

}
