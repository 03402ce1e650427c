/*
 * Restores a monthly Google Play purchase for a user flagged as non-billing. Start sets up the
 * GoogleIAB plugin, and billingSupportEvent queries the inventory. GetReceipt then stores the
 * receipt, marks the user paid locally and posts the receipt to the server. ReceiptSuccess copies
 * the server's membership data into OwnerData and raises OnRestoreEvent. When billing is
 * unsupported or no receipt exists, an empty StoreReceipt is saved to PlayerPrefs instead. Apart
 * from Start and the callbacks passed to API.AndroidPurchaseJson, nothing in this class calls
 * these methods.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
public class ReceiptRestore : MonoBehaviour {

	// ライセンスキー
	private const string androidMonthlyProductID = "com.dorbetor.golfgear.monthly02";

	private const string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";


	// イベント通知
	[SerializeField]
	public UnityEvent  OnRestoreEvent = null;
	
	void Start(){



		// The restore runs only for users currently flagged as non-billing, so paid users never
		// set up the plugin here.
		if (OwnerData.NonBillingFlg) {
			//レシートを復元してみる
			
			//レシートを取得する前に、課金設定完了してるか確認する
			GameObject.Find ("IAB").SendMessage ("GetReceiptScript");
						
			//レシートを取得してみる
			GoogleIAB.init( androidPublicKey );
			GoogleIAB.enableLogging( true );
			GoogleIAB.setAutoVerifySignatures( true );

		}
	}


	//billingSupportイベント
	void billingSupportEvent(){
		
		//購入可能なアイテムを取得
		string[] temp = {MemberEntry.androidMonthlyProductID};
		GoogleIAB.queryInventory(temp);

		
	}

	//billingNotSupportイベント
	void billingNotSupportEvent(){
		
		Debug.Log("購入が許可されていない");	
		
		//レシートに空白を設定しておく
		PlayerPrefs.SetString("StoreReceipt",string.Empty);
		PlayerPrefs.Save();


	}


	private void NoReceipt(){

			Debug.Log("リストアレシートなし");

			//レシートに空白を設定しておく
			PlayerPrefs.SetString("StoreReceipt",string.Empty);
			PlayerPrefs.Save();
	}
	
	private void GetReceipt(string purchaseData){
		Debug.Log("リストアレシートあり");
		
			// purchaseData must be the purchase text and its signature joined by '|'. Without a
			// '|', datas[1] throws IndexOutOfRangeException before anything is saved.
			string[] datas = purchaseData.Split("|".ToCharArray());
			string purchase = datas[0];
			string sig = datas[1];
			
			
			//レシートを保存しとく
			PlayerPrefs.SetString("StoreReceipt",purchaseData);
			PlayerPrefs.Save();
			
			//purchaseをBase64エンコードする
			byte[] byteConvertData = UTF8Encoding.UTF8.GetBytes(purchase);
			// Only the purchase part is Base64-encoded; the signature is sent exactly as received.
			string purchaseData64 = System.Convert.ToBase64String( byteConvertData );
			
			//●サーバーに送る
		
			//regist_typeを支払い済みに見立てて、他処理を実行しておく
			int temp=2;
			// Marks the user paid before the server answers, using type 2, a start of now and an
			// end one calendar month later. AddMonths clamps to the month's last day, so a start
			// on day 31 ends on day 30 or earlier in a shorter month.
			Util.SetNowPaidStatus(temp,DateTime.Now.ToString(),DateTime.Now.AddMonths(1).ToString());
			
			//送る
			 Hashtable sendData = new Hashtable ();
			 sendData.Add("mem_no",OwnerData.MemberID);
			 sendData.Add("device_id",Util.GetDeviceID());
			 sendData.Add("product_code","monthly");
			 sendData.Add("purchaseData",purchaseData64);
			 sendData.Add("signature",sig);	
			 API.AndroidPurchaseJson(this,sendData,Maintenance,NetworkDisable,Timeout,ReceiptSuccess,Fail);
		
	}
	
	//検証成功時
	private void ReceiptSuccess(WWW www){
		
		//いいレシートかどうか、サーバーがエラーを返さないかどうか判定


		Dictionary<string, object> dict = Json.Deserialize (www.text) as Dictionary<string, object>;
		if (dict == null) {
			Debug.LogError("Receiptでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		// A null value makes ToString throw NullReferenceException, which is caught so the key is
		// logged as null.
		foreach (string key in dict.Keys) {
			try{
				Debug.Log("[Receipt] "+ key + " -> " + dict[key].ToString ());
			}catch(System.NullReferenceException){
				Debug.Log("[Receipt] "+ key + " -> null" );
			}
		}
		
		if (!dict.ContainsKey ("result")) {
			Debug.LogError("Receiptでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}


		int result = -1;
		if (!int.TryParse (dict ["result"].ToString (), out result)) {
			Debug.LogError("Receiptでresultの変換に失敗したよ！["+dict["result"]+"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。",null);
			return;
		}
		
		
		// A negative result is a server error. Both non-negative branches below do identical work,
		// so 0, 1 and 2 all end the same way.
		if(result < 0){

			Popup.PopupMessageBox("システムエラーです。",null);
			return;
			
		}else if(1 < result){

			//net未加入
			Dictionary<string,object> mem_data = dict["mem_data"] as Dictionary<string,object>;

			//まず、会員登録種別を見る。
			OwnerData.RegistType = int.Parse(mem_data["regist_type"].ToString());
			if(OwnerData.RegistType < 0 || 3 < OwnerData.RegistType){
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}

			//BETTER GOLF BASIC会員種別
			int temp=0; 

			//&演算するとビットのエスパー的なものか
			temp = (OwnerData.RegistType & 2);
			// Bit 2 of regist_type marks a paying member: 2 or 3 give NonBillingFlg false, while 0
			// or 1 give true.
			if(temp == 0){
				//非課金ユーザー
				OwnerData.NonBillingFlg = true;
			}else{
				OwnerData.NonBillingFlg = false;
			}

			//期間情報を保持しておく
			OwnerData.RegistStartDate = mem_data["regist_start_date"].ToString();
			OwnerData.RegistEndDate = mem_data["regist_end_date"].ToString();

		}else{

			//net契約済
			
			//非課金ユーザー→課金ユーザー
			Dictionary<string,object> mem_data = dict["mem_data"] as Dictionary<string,object>;
			
			//まず、会員登録種別を見る。
			OwnerData.RegistType = int.Parse(mem_data["regist_type"].ToString());
			if(OwnerData.RegistType < 0 || 3 < OwnerData.RegistType){
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}
			
			//BETTER GOLF BASIC会員種別
			int temp=0;
			
			//&演算するとビットのエスパー的なものか
			temp = (OwnerData.RegistType & 2);
			if(temp == 0){
				//非課金ユーザー
				OwnerData.NonBillingFlg = true;
			}else{
				OwnerData.NonBillingFlg = false;
			}
			
			//期間情報を保持しておく
			OwnerData.RegistStartDate = mem_data["regist_start_date"].ToString();
			OwnerData.RegistEndDate = mem_data["regist_end_date"].ToString();
			
		}

		OnRestoreEvent.Invoke();


	}

	
	/// <summary>
	/// Maintenance, NetworkDisable, Timeout and Fail are empty. On these outcomes no popup appears,
	/// OnRestoreEvent is not raised, and the paid status set in GetReceipt stays in place.
	/// </summary>
	private void Maintenance(){
		
	}
	
	private void NetworkDisable(){
		
	}
	
	private void Timeout(){
		
	}
	
	private void Fail(WWW www) {
		
	}
}
