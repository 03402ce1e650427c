using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テストスクリプト
/// </summary>
public class test:MonoBehaviour {

    /// <summary>
    /// 初期処理
    /// </summary>
    void Start() {
        // Shows the device ID from Util.GetDeviceID in KeyChainText for on-screen checking.
        GameObject.Find("KeyChainText").GetComponent<Text>().text = "KeyChain:" + Util.GetDeviceID();
    }
}
