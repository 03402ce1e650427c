/*
 * Button handlers that pass a per-button scene name to Shutter navigation.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultButton : MonoBehaviour {

	//戻る
	public void OnClickReturn(string sceneName) {
		Shutter.BackPrevScene(sceneName);
	}

	//次へ
	public void OnClickNext(string sceneName) {
		Shutter.GoNextScene(sceneName);
	}
}
