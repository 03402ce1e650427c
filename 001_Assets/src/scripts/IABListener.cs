using UnityEngine;
using System.Collections;

// "IAB" オブジェクトの課金イベント受け取り
// GetSplash / GetNameEntry / GetReceiptScript で登録した画面に、GoogleIAB のイベントを SendMessage で渡す
public class IABListener : MonoBehaviour {

	private GameObject m_target = null;

	void OnEnable(){
		GoogleIAB.billingSupportedEvent += BillingSupported;
		GoogleIAB.billingNotSupportedEvent += BillingNotSupported;
		GoogleIAB.queryInventorySucceededEvent += QueryInventorySucceeded;
		GoogleIAB.queryInventoryFailedEvent += QueryInventoryFailed;
	}

	void OnDisable(){
		GoogleIAB.billingSupportedEvent -= BillingSupported;
		GoogleIAB.billingNotSupportedEvent -= BillingNotSupported;
		GoogleIAB.queryInventorySucceededEvent -= QueryInventorySucceeded;
		GoogleIAB.queryInventoryFailedEvent -= QueryInventoryFailed;
	}

	void GetSplash(){
		m_target = ((Splash)FindObjectOfType(typeof(Splash))).gameObject;
	}

	void GetNameEntry(){
		m_target = ((NameEntry)FindObjectOfType(typeof(NameEntry))).gameObject;
	}

	void GetReceiptScript(){
		m_target = ((ReceiptRestore)FindObjectOfType(typeof(ReceiptRestore))).gameObject;
	}

	private void BillingSupported(){
		if( m_target != null ) m_target.SendMessage("billingSupportEvent");
	}

	private void BillingNotSupported(string error){
		if( m_target != null ) m_target.SendMessage("billingNotSupportEvent");
	}

	// 購入済みのものがあればレシート（"json|署名"）を渡す
	private void QueryInventorySucceeded(string[] purchases){
		if( m_target == null ) return;
		if( purchases.Length > 0 ){
			m_target.SendMessage("GetReceipt", purchases[0]);
		}else{
			m_target.SendMessage("NoReceipt");
		}
	}

	private void QueryInventoryFailed(string error){
		if( m_target != null ) m_target.SendMessage("RestoreFail");
	}
}
