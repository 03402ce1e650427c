/*
 * Drives one shared modal layer built from named canvases: a Popup root that holds either a
 * spinning Indicator or a MessageBox with an OK row or a Yes/Cancel row. Static methods open these
 * states from anywhere by enabling canvases found by name, and they store the button callbacks in
 * static fields. The instance button handlers close the layer and run the stored callback. Update
 * keeps the layer consistent each frame, spinning the indicator and closing any half-open state.
 * Parts are shown and hidden through Canvas.enabled rather than by deactivating objects, so
 * GameObject.Find, which returns only active objects, keeps finding them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour {

	/// <summary>
	/// These callbacks are static, so every Popup instance and every caller share them. Opening a
	/// new box replaces any pending callback of the same kind.
	/// </summary>
	private static System.Action	m_okAction;
	private static System.Action	m_yesAction;
	private static System.Action	m_cancelAction;

	public static bool IsView{
		get{
			return GameObject.Find ("Popup").GetComponent<Canvas> ().enabled;
		}
	}
	/// <summary>
	/// Hides every part and clears all callbacks, so the layer starts closed when this component
	/// starts.
	/// </summary>
	void Start(){
		GameObject.Find ("Popup").GetComponent<Canvas> ().enabled = false;
		GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		GameObject.Find ("MessageBox").GetComponent<Canvas> ().enabled = false;
		GameObject.Find ("OKCanvas").GetComponent<Canvas> ().enabled = false;
		GameObject.Find ("YesCancelCanvas").GetComponent<Canvas> ().enabled = false;

		m_okAction = null;
		m_yesAction = null;
		m_cancelAction = null;
	}

	void Update(){
		if (GameObject.Find ("Popup").GetComponent<Canvas> ().enabled) {
			//処理待ち中
			if (GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled) {
				//通信中
				GameObject.Find("IndicatorImage").GetComponent<RectTransform>().Rotate(0.0f,0.0f,-15);
			}else if(GameObject.Find("MessageBox").GetComponent<Canvas>().enabled){
				//エラー表示
				if(!GameObject.Find("OKCanvas").GetComponent<Canvas>().enabled && !GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled){
					GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = false;
					GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
					Debug.LogWarning("メッセージボックスのボタン表示されてないけどどうなってんの？");
					m_okAction = null;
					m_yesAction = null;
					m_cancelAction = null;
				}
			}else{
				// A root shown with neither an indicator nor a message box is an empty overlay, so
				// it is closed the same way.
				GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
				Debug.LogWarning("Popupで両方表示されてないけどどうなってんの？");
				m_okAction = null;
				m_yesAction = null;
				m_cancelAction = null;
			}
		}
	}

	public static void StartIndicator(){
		Debug.Log ("インジケータスタート");
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = true;
	}

	public static void StopIndicator(){
		Debug.Log ("インジケータストップ");
		// If an indicator stops while a message box is showing, the root must stay visible so the
		// message is not hidden along with it.
		if (GameObject.Find("MessageBox").GetComponent<Canvas>().enabled) {
			//インジケータだけ非表示にする
			GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		} else {
			GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
			GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		}
	}

	/// <summary>
	/// Switches to the OK layout and hides any running indicator. m_yesAction and m_cancelAction
	/// keep whatever they held before.
	/// </summary>
	public static void PopupMessageBox(string message,System.Action okAction = null){
		SetPosition ();
		Debug.Log ("メッセージボックスを表示(OK)");
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = true;
		GameObject.Find("OKCanvas").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("MessageText").GetComponent<Text> ().text = message;
		GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled = false;

		m_okAction = okAction;
		
	}

	/// <summary>
	/// Uses the same layout as PopupMessageBox but clears the OK callback, so pressing OK only
	/// closes the box and logs a warning.
	/// </summary>
	private void PopupMessageBox2(string message){
		SetPosition ();
		Debug.Log ("メッセージボックスを表示(OK)");
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = true;
		GameObject.Find("OKCanvas").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("MessageText").GetComponent<Text> ().text = message;
		GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled = false;

		m_okAction = null;
		
	}

	public static void PopupYesCancelBox(string message,System.Action yesAction,System.Action cancelAction = null){
		SetPosition ();
		Debug.Log ("メッセージボックスを表示(はい、キャンセル)");
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("Indicator").GetComponent<Canvas> ().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = true;
		GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled = true;
		GameObject.Find ("MessageText").GetComponent<Text> ().text = message;
		GameObject.Find("OKCanvas").GetComponent<Canvas>().enabled = false;
		
		m_yesAction = yesAction;
		m_cancelAction = cancelAction;
		
		
	}

	/// <summary>
	/// Before each display, stretches MessageBox, OKCanvas and YesCancelCanvas to fill their
	/// parents (anchors 0 to 1, zero offset, zero size delta), then sets flipScript.IsButton.
	/// </summary>
	private static void SetPosition(){

		GameObject.Find ("MessageBox").GetComponent<RectTransform> ().anchorMax = new Vector2 (1f, 1f);
		GameObject.Find ("MessageBox").GetComponent<RectTransform> ().anchorMin = new Vector2 (0f, 0f);
		GameObject.Find ("MessageBox").GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 0.5f);
		GameObject.Find ("MessageBox").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		GameObject.Find ("MessageBox").GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, 0f);

		GameObject.Find ("OKCanvas").GetComponent<RectTransform> ().anchorMax = new Vector2 (1f, 1f);
		GameObject.Find ("OKCanvas").GetComponent<RectTransform> ().anchorMin = new Vector2 (0f, 0f);
		GameObject.Find ("OKCanvas").GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 0.5f);
		GameObject.Find ("OKCanvas").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		GameObject.Find ("OKCanvas").GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, 0f);

		GameObject.Find ("YesCancelCanvas").GetComponent<RectTransform> ().anchorMax = new Vector2 (1f, 1f);
		GameObject.Find ("YesCancelCanvas").GetComponent<RectTransform> ().anchorMin = new Vector2 (0f, 0f);
		GameObject.Find ("YesCancelCanvas").GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 0.5f);
		GameObject.Find ("YesCancelCanvas").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		GameObject.Find ("YesCancelCanvas").GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, 0f);

		flipScript.IsButton = true;

	}

	public void ClickOKButton(){
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = false;
		GameObject.Find("OKCanvas").GetComponent<Canvas>().enabled = false;

		// The field is copied and cleared before the call, so the callback can open another box
		// and set a new m_okAction without having it wiped afterwards.
		System.Action	work = m_okAction;
		m_okAction = null;
		if (work != null) {
			work ();
		}else{
			Debug.LogWarning("m_okActionが設定されていない");
		}

	}

	public void ClickYesButton(){

		// Dropping the other button's callback keeps a later cancel from firing for a box already
		// answered with Yes; ClickCancelButton does the same for Yes.
		m_cancelAction = null;
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = false;
		GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled = false;

		System.Action	work = m_yesAction;
		m_yesAction = null;
		if (work != null) {
			work ();
		}else{
			Debug.LogWarning("m_yesActionが設定されていない");
		}

	}
	public void ClickCancelButton(){

		m_yesAction = null;
		GameObject.Find("Popup").GetComponent<Canvas>().enabled = false;
		GameObject.Find("MessageBox").GetComponent<Canvas>().enabled = false;
		GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled = false;

		System.Action	work = m_cancelAction;
		m_cancelAction = null;
		if (work != null) {
			work ();
		}else{
			Debug.LogWarning("m_cancelActionが設定されていない");
		}

	}

	/// <summary>
	/// Relabels the Yes and Cancel buttons. The new labels carry over to every later box until this
	/// is called again with the other value.
	/// </summary>
	public static void CancelChange(bool change){

		if (change) {
			GameObject.Find ("YesText").GetComponent<Text> ().text = "設定する";
			GameObject.Find ("CancelText").GetComponent<Text> ().text = "後で";
		} else {
			GameObject.Find("YesText").GetComponent<Text>().text = "はい";
			GameObject.Find("CancelText").GetComponent<Text>().text = "キャンセル";
		}
	}



}
