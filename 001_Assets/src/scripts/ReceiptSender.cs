using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class ReceiptSender : MonoBehaviour
{

    private static ReceiptSender instance;

    void Start()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 送信が成功したら
    /// </summary>
    /// <param name="www"></param>
    void ReceiptSuccess(WWW www)
    {
        Dictionary<string, object> jsonObj = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (var key in jsonObj.Keys)
        {
            try
            {
                Debug.Log("[ReceiptSender] " + key + " -> " + jsonObj[key].ToString());
            }
            catch (NullReferenceException e) {
                Debug.Log("[ReceiptSender] " + key + " -> null");
            }
        }

        // 変数に格納
        Dictionary<string, object> retData = jsonObj["mem_data"] as Dictionary<string, object>;
        // 課金情報値を取得し、メンバー変数に格納
        OwnerData.RegistType = int.Parse(retData["regist_type"].ToString());

        if (OwnerData.RegistType < 0 || OwnerData.RegistType > 3)
        {
            Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。", null);
            return;
        }

        int retVal = 0;
        retVal = OwnerData.RegistType & 2;
        if (retVal == 0)
        {
            OwnerData.NonBillingFlg = true;
        }
        else
        {
            OwnerData.NonBillingFlg = false;
        }

        OwnerData.RegistStartDate = retData["regist_start_date"].ToString();
        OwnerData.RegistEndDate = retData["regist_end_date"].ToString();

    }

    /// <summary>
    /// 登録情報を取得するRestAPIを叩く。
    /// </summary>
    public static void GetRegistData()
    {

    }

    private static string transactionID = string.Empty;

}
