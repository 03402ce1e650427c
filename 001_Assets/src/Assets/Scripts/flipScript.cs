/*
 * Slides "SlideCanvas" sideways with a touch drag or a left or right button call. Past a threshold
 * the canvas moves one page width off one side, wraps in from the other side, runs the action
 * registered for that side and settles back at zero. The state is static so that the static
 * setters and button handlers used by other scripts act on the same slide. Update sends input to
 * Flip while a touch is active and flipping is allowed, and to Move otherwise. A visible popup or
 * shutter, or an open save panel, forces the slide back to rest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// めくり処理
/// </summary>
public class flipScript : MonoBehaviour {

    /// <summary>
    /// 横幅
    /// </summary>
    const float WIDTH = 640.0f;

    /// <summary>
    /// フレーム数
    /// </summary>
    const float FLAME = 7.5f;

    /// <summary>
    /// 50ピクセル
    /// </summary>
    const float SPACE = 50.0f;

    /// <summary>
    /// 横方向位置
    /// </summary>
    static float x = 0.0f;

    /// <summary>
    /// 横方向移動速度
    /// </summary>
    static float speed = 0.0f;

    /// <summary>
    /// ゲームオブジェクト
    /// </summary>
    static GameObject slideCanvas;

    /// <summary>
    /// 左穴のシーン切り替わり時アクション
    /// </summary>
    static Action holeLeftChangeAction = null;

    /// <summary>
    /// 右穴のシーン切り替わり時アクション
    /// </summary>
    static Action holeRightChangeAction = null;

    /// <summary>
    /// 画面タッチ中フラグ
    /// </summary>
    bool isTouch = false;

    /// <summary>
    /// めくり可能フラグ
    /// </summary>
    static bool canFlipFlg = true;

    /// <summary>
    /// タッチ開始時タッチ位置
    /// </summary>
    Vector2 touchPoint = Vector2.zero;

    /// <summary>
    /// ボタン判定
    /// </summary>
    static bool isButton = false;

    /// <summary>
    /// セーブ用パネル
    /// </summary>
    public GameObject savePanel;
    /// <summary>
    /// Holds Popup.IsView from the previous frame, so the frame where a popup closes can be
    /// detected.
    /// </summary>
    bool oldPopupView;

    /// <summary>
    /// 左穴のシーン切り替わり時アクション設定
    /// </summary>
    public static Action HoleLeftChangeAction {
        // Invoked by Move when a rightward slide passes WIDTH and wraps to the left edge.
        set { holeLeftChangeAction = value; }
    }

    /// <summary>
    /// 右穴のシーン切り替わり時アクション設定
    /// </summary>
    public static Action HoleRightChangeAction {
        // Invoked by Move when a leftward slide passes -WIDTH and wraps to the right edge.
        set { holeRightChangeAction = value; }
    }

    /// <summary>
    /// めくり可能フラグ設定
    /// </summary>
    public static bool CanFlipFlg {
        // While false, Update never calls Flip, so drags are ignored, but Move still runs any
        // slide started by the buttons.
        set { canFlipFlg = value; }
    }

    /// <summary>
    /// ボタン判定設定
    /// </summary>
    public static bool IsButton {
        // While true, releasing a touch does not change the slide that a button started.
        set { isButton = value; }
    }

    /// <summary>
    /// 移動中判定
    /// </summary>
    public static bool IsMove { get { return speed != 0; } }

    /// <summary>
    /// 初期処理
    /// </summary>
    void Start() {
        // 情報初期化
        x = 0.0f;
        // Static fields outlive the scene, so every value is reset here to start at rest.
        speed = 0.0f;
        isTouch = false;
        canFlipFlg = true;
        touchPoint = Vector2.zero;
        isButton = false;

        // スライドキャンバス参照
        slideCanvas = GameObject.Find("SlideCanvas");
        // キャンバス位置初期化
        slideCanvas.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
        // Stretch anchors with zero offsets make the canvas fill its parent exactly at x = 0.
        slideCanvas.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
        slideCanvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
        slideCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, 0.0f);

        // セーブパネル設定
        savePanel = GameObject.Find("Save_Panel");
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update() {
        // A new touch is taken only at rest (speed 0), so a slide in motion cannot be grabbed.
        if (!Popup.IsView && !Shutter.IsView) {
            // 画面タッチ処理
            if (Input.GetMouseButtonDown(0) && speed == 0.0f) {
                isTouch = true;
                touchPoint = Input.mousePosition;
            }
            if (canFlipFlg && isTouch) {
                Flip();
            } else {
                Move();
            }

            // 移動
            slideCanvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0.0f);
        }

        // An ongoing slide still advances here, but the reset below returns it to zero in the same
        // frame.
        if (Popup.IsView || Shutter.IsView) {
            // ポップアップ表示中の移動処理
            if (speed != 0.0f) {
                if (canFlipFlg && isTouch) {
                    Flip();
                } else {
                    Move();
                }

                // 移動
                slideCanvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0.0f);
            }
        }

        if (Popup.IsView || Shutter.IsView) {
            // ポップアップ表示中に移動中ならリセット
            if (x != 0.0f) {
                x = 0.0f;
                speed = 0.0f;
                isTouch = false;
                slideCanvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0.0f);
            }
        }

        // ポップアップが閉じた場合にボタン判定OFF
        if(oldPopupView && !Popup.IsView) {
            // Clearing on the frame the popup closes keeps a button-started flag from blocking the
            // next drag release.
            isButton = false;
        }
        oldPopupView = Popup.IsView;

        // セーブパネルが開いた場合にスクロール処理OFF
        if(savePanel != null && savePanel.GetComponent<Animator>().GetBool("Open")) {
            // An open save panel stops dragging and sliding every frame until it closes.
            isTouch = false;
            x = 0.0f;
            speed = 0.0f;
            slideCanvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0.0f);
        }
    }

    /// <summary>
    /// めくり時処理
    /// </summary>
    void Flip() {
        // セーブパネル開いていたら処理しない
        if(savePanel != null && savePanel.GetComponent<Animator>().GetBool("Open")) {
            // The same reset as in Update, returning before the touch is read.
            isTouch = false;
            x = 0.0f;
            speed = 0.0f;
            return;
        }

        // 指の移動量で横方向移動量決定
        if (Input.GetMouseButton(0)) {
            if (Input.mousePosition.x - touchPoint.x < SPACE || Input.mousePosition.x - touchPoint.x > -SPACE) {
                // While held, the canvas follows the horizontal finger offset from the touch
                // start.
                x = Input.mousePosition.x - touchPoint.x;
            }
        }

        // タッチを終了したら移動させるのか決める
        if (Input.GetMouseButtonUp(0)) {
            // The release threshold and the slide speed are both WIDTH / FLAME, about 85.33 px.
            // Releasing 100 px right starts a rightward slide, while releasing 60 px right snaps
            // back to zero.
            if (!isButton && !Shutter.IsView) { // ボタンタッチ以外
                x = Input.mousePosition.x - touchPoint.x;
                if (x > (WIDTH / FLAME)) {
                    speed = WIDTH / FLAME;
                }
                else if (x < -(WIDTH / FLAME)) {
                    speed = -(WIDTH / FLAME);
                }
                else {
                    x = 0.0f;
                    speed = 0.0f;
                }
            }
            // The touch ends on every release, so Update hands over to Move on the next frame.
            isTouch = false;
        }
    }

    /// <summary>
    /// 左右移動時処理
    /// </summary>
    void Move() {
        // Canvasを動かす
        if (speed != 0.0f) {
            // x moves by a fixed amount each frame, not scaled by frame time.
            x += speed;
        }

        // めくり中の処理
        if (speed > 0.0f) {

            // 左穴ひっくり返す
            if (x > WIDTH) {
                // Example at speed 85.33: x climbs past 640 and wraps to -640, and the action
                // runs. Then x goes -554.7, -469.3, … to -42.7, which is inside ±85.25, so it
                // snaps to 0.
                x = -WIDTH;
                if (holeLeftChangeAction != null) {
                    holeLeftChangeAction();     // 左穴のシーン切り替わり時アクション
                }
            }

            // 戻し始めたら元に収める
            if (x > -speed * 0.999f && x < speed * 0.999f) {
                // Reaching rest also clears the button flag.
                x = 0.0f;
                speed = 0.0f;
                isButton = false;
            }
        }
        else if (speed < 0.0f) {

            // 右穴ひっくり返す
            if (x < -WIDTH) {
                // Mirrors the rightward case: passing -640 wraps to 640 and runs the right action.
                x = WIDTH;
                if (holeRightChangeAction != null) {
                    holeRightChangeAction();    // 右穴のシーン切り替わり時アクション
                }
            }

            // 元に戻す
            if (x > speed * 0.999f && x < -speed * 0.999f) {
                // Comparing within 0.999 × |speed| of zero catches the last step before x would
                // overshoot.
                x = 0.0f;
                speed = 0.0f;
                isButton = false;
            }
        }
    }

    /// <summary>
    /// 左ボタンクリック時処理
    /// </summary>
    public static void OnClickLeft() {
        if (!Popup.IsView) {
            // Only sets the speed; Move applies it from the next Update. Ignored while a popup is
            // shown.
            speed = WIDTH / FLAME;
            isButton = true;
        }
    }

    /// <summary>
    /// 右ボタンクリック時処理
    /// </summary>
    public static void OnClickRight() {
        if (!Popup.IsView) {
            // Mirrors OnClickLeft with a negative speed, so the slide goes left.
            speed = -(WIDTH / FLAME);
            isButton = true;
        }
    }
}
