using UnityEngine;
using UnityEngine.Events;

public class AndroidBackButton : MonoBehaviour {

    /// <summary>
    /// Androidのbackキーが押されたときのイベント
    /// お好みに変更してください
    /// </summary>
    [SerializeField]
    public UnityEvent AndroidBackKeyEvent;

    GameObject MapDownloaderObject;

    // Use this for initialization
    void Start() {

        MapDownloaderObject = GameObject.Find("MapDownloader");
    }
    /// <summary>
    /// バックキーを押したとき
    /// </summary>
    void Update() {
        if (MapDownloaderObject == null) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (!Popup.IsView && !Shutter.IsView) {
                    this.AndroidBackKeyEvent.Invoke();
                }

            }
        } else {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (!Popup.IsView && !Shutter.IsView && !MapDownloaderObject.GetComponent<Canvas>().enabled) {
                    this.AndroidBackKeyEvent.Invoke();
                }

            }
        }
    }
}
