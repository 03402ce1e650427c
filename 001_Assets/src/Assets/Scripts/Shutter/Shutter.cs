/*
 * Scene changes with a two-panel shutter, coordinated through the static ShutterPattern.Pattern: 0
 * is idle, 1 is opening and 2 is closing. GoNextScene loads the next scene at once with pattern 1
 * and the panels closed. Start in that scene picks up the pattern, then Update slides the panels
 * apart and hides the canvas. BackPrevScene instead sets pattern 2, and Update slides the panels
 * together before loading the stored scene. Panel positions are kept in statics, so they carry
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ShutterPattern
{
	/// <summary>
	/// Every scene's Shutter shares this value, and while it is nonzero GoNextScene and
	/// BackPrevScene do nothing.
	/// </summary>
	private static int m_pattern = 0;
	public static int Pattern{
		get{ return m_pattern;}
		set{ m_pattern = value;}
	}
}

public class Shutter : MonoBehaviour {
	private const float SHUTTER_SPEED = 50f;	//シャッターの動くスピード

	/// <summary>
	/// 上側画像の位置
	/// </summary>
	private static float m_topPosition;
	/// <summary>
	/// 下側画像の位置
	/// </summary>
	private static float m_bottomPosition;

	/// <summary>
	/// This is the scene BackPrevScene stores, loaded when the closing animation ends; Start clears
	/// it in each new scene.
	/// </summary>
	private static string m_strPrevScene = string.Empty;

	/// <summary>
	/// 表示中かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is view; otherwise, <c>false</c>.</value>
	public static bool IsView { get { return GameObject.Find("Shutter").GetComponent<Canvas>().enabled; } }

	// Use this for initialization
	void Start () {
		m_strPrevScene = string.Empty;



		//Close・・・0 Idol
		//Open・・・1 シャッターを開く
		//Back・・・2シャッターを閉じた後に次のシーンに遷移（閉じるアニメーション）
		switch (ShutterPattern.Pattern)
		{
			case 0:		//Close・・・Idol
				GameObject.Find("Shutter").GetComponent<Canvas>().enabled = false;
				break;
			case 1:		//Open・・・シャッターを開く
				GameObject.Find("Shutter").GetComponent<Canvas>().enabled = true;
				// 284 and -284 are the closed positions and 852 and -852 the open ones; Update
				// moves the panels between these pairs.
				GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 284f);
				GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -284f);
				break;
			case 2:		//Back・・・シャッターを閉じた後に次のシーンに遷移（閉じるアニメーション）
				GameObject.Find("Shutter").GetComponent<Canvas>().enabled = true;
				GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 852f);
				GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -852f);
				break;
		}

		// Update works on these copies and writes them back every frame, so the positions set
		// above are its starting point.
		m_topPosition = GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition.y;
		m_bottomPosition = GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		if (GameObject.Find("Shutter").GetComponent<Canvas>().enabled)
		{
			switch (ShutterPattern.Pattern)
			{
				case 0:		//Close・・・Idol
					break;
				case 1:		//Open・・・シャッターを開く
					// From 284 the top panel passes 852 after 12 frames (284 + 12 × 50 = 884) and
					// is clamped to 852, while the bottom panel mirrors it. The bottom check sets
					// b_open last, which gives the same result because both panels move in step.
					bool b_open = false;
					m_topPosition += SHUTTER_SPEED;
					if (m_topPosition > 852f)
					{
						m_topPosition = 852f;
						b_open = true;
					}else{
						b_open = false;
					}

					m_bottomPosition -= SHUTTER_SPEED;
					if (m_bottomPosition < -852f)
					{
						m_bottomPosition = -852f;
						b_open = true;
					}else{
						b_open = false;
					}

					if (b_open)
					{
						//シャッターを開く動作が終了した場合
						ShutterPattern.Pattern = 0;
						// Pattern 0 with the canvas hidden is the idle state, which lets
						// GoNextScene and BackPrevScene run again.
						GameObject.Find("Shutter").GetComponent<Canvas>().enabled = false;
					}
					break;
				case 2:		//Back・・・シャッターを閉じた後に次のシーンに遷移（閉じるアニメーション）
					bool b_back = false;
					// Closing takes the same 12 frames in reverse, from 852 down to the clamp at
					// 284, and then loads m_strPrevScene.
					m_topPosition -= SHUTTER_SPEED;
					if (m_topPosition < 284f)
					{
						m_topPosition = 284f;
						b_back = true;
					}else{
						b_back = false;
					}
					
					m_bottomPosition += SHUTTER_SPEED;
					if (m_bottomPosition > -284f)
					{
						m_bottomPosition = -284f;
						b_back = true;
					}else{
						b_back = false;
					}
					
					if (b_back)
					{
						//シャッターを閉じる動作が終了した場合
						ShutterPattern.Pattern = 0;
						Application.LoadLevel(m_strPrevScene);
					}
					break;
			}
			GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, m_topPosition);
			GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, m_bottomPosition);
		}
	}

	/// <summary>
	/// 次のシーンに遷移する
	/// </summary>
	/// <param name="nextScene">Next scene.</param>
	public static void GoNextScene(string nextScene)
	{
		//遷移動作中じゃなかったら
		if (ShutterPattern.Pattern == 0)
		{
			//キーボードが表示されていたら消す
			TouchScreenKeyboard eb = new TouchScreenKeyboard("",TouchScreenKeyboardType.Default,false,false,false,false,"");
			eb.active = false;
			
			// The panels are placed closed and the scene loads at once; the opening is played by
			// Start and Update in the loaded scene.
			ShutterPattern.Pattern = 1;
			
			//topImgの画像を表示座標に持って行く
			GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 284f);
			//bottomImgの画像を表示座標に持って行く
			GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -284f);
			
			Application.LoadLevel(nextScene);
		}
	}
	
	/// <summary>
	/// ひとつ前のシーンに戻る
	/// </summary>
	/// <param name="prevScene">Previous scene.</param>
	public static void BackPrevScene(string prevScene)
	{
		//遷移動作中じゃなかったら
		if (ShutterPattern.Pattern == 0)
		{
			//キーボードが表示されていたら消す
			TouchScreenKeyboard eb = new TouchScreenKeyboard("",TouchScreenKeyboardType.Default,false,false,false,false,"");
			eb.active = false;
			
			ShutterPattern.Pattern = 2;
			// The statics are set here directly because no Start runs before this closing
			// animation in the current scene.
			m_topPosition = 852f;
			m_bottomPosition = -852f;
			
			//topImgの画像を表示座標に持って行く
			GameObject.Find("ShutterTopImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 852f);
			//bottomImgの画像を表示座標に持って行く
			GameObject.Find("ShutterBottomImage").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -852f);
			
			GameObject.Find("Shutter").GetComponent<Canvas>().enabled = true;
			
			m_strPrevScene = prevScene;
		}
	}
	
	/// <summary>
	/// シーンにダイレクトに遷移する
	/// </summary>
	/// <param name="scene">Scene.</param>
	public static void ChangeScene(string scene)
	{
		// Pattern is reset first, so this skips the idle check and changes scene even during a
		// transition.
		ShutterPattern.Pattern = 0;
		
		//キーボードが表示されていたら消す
		TouchScreenKeyboard eb = new TouchScreenKeyboard("",TouchScreenKeyboardType.Default,false,false,false,false,"");
		eb.active = false;
		
		GameObject.Find("Shutter").GetComponent<Canvas>().enabled = false;
		Application.LoadLevel(scene);
	}
}
