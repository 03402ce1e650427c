/*
 * Holds the member's profile as static state shared across scenes. The member ID and open member
 * ID are read from PlayerPrefs when the class is first used, defaulting to "0". Their setters
 * write PlayerPrefs and save before updating the cached field. Every other value lives only in
 * memory. Two private helpers write a member ID to a text file under the persistent data path and
 * return the first failure as a negative error code.
 */
using UnityEngine;
using System;
using System.Security;
using System.Text;
using System.IO;

/// <summary>
/// オーナーデータファイルクラス.
/// </summary>
public static class OwnerData
{
	/// <summary>
	/// 会員登録種別（ビット: 2 = 有料会員）.
	/// </summary>
	public enum REGIST_TYPE
	{
		/// <summary>
		/// Plain values 0 to 2 rather than bit flags. RegistType itself is stored as an int, and
		/// NonBillingFlg compares it with 3, which has no name here.
		/// </summary>
		NONE = 0,
		RESERVATION = 1,
		LITE = 2,
	}

	/// <summary>
	/// 会員ID.
	/// </summary>
	private static string memberID = PlayerPrefs.GetString( "memberID", "0" );

	/// <summary>
	/// オープン会員ID.
	/// </summary>
	private static string openMemberID = PlayerPrefs.GetString( "openMemberID", "0" );


	/// <summary>
	/// 引き継ぎ用ID.
	/// </summary>
	private static string succeedID = string.Empty;

	/// <summary>
	/// 会員の名前.
	/// </summary>
	private static string name = string.Empty;

	/// <summary>
	/// 会員の略称.
	/// </summary>
	private static string nickName = string.Empty;

	/// <summary>
	/// 会員の種別.
	/// </summary>
	private static int registType = 0;

	/// <summary>
	/// 開始日.
	/// </summary>
	private static string registStartDate = string.Empty;

	/// <summary>
	/// 終了日.
	/// </summary>
	private static string registEndDate = string.Empty;

	/// <summary>
	/// 購入可能フラグ.
	/// </summary>
	private static bool nonBillingFlg = true;

	// 開発者フラグ.
	private static bool developer = false;

	/// <summary>
	/// 招待者数.
	/// </summary>
	private static int inviteCount = 0;

	/// <summary>
	/// 他グループ会員のパット数を入力するかどうか.
	/// </summary>
	private static bool inputOtherPuttFlg = true;

	/// <summary>
	/// シミュレーションを自動で入力するかどうか.
	/// </summary>
	private static bool simulationAutoInputFlg = false;

	/// <summary>
	/// 会員IDを取得、設定します.
	/// </summary>
	/// <value>会員ID</value>
	public static string MemberID
	{
		get{ return memberID; }
		
		set{
			// Saves to PlayerPrefs before updating the field, so the value loaded at the next
			// launch matches what the getter returns now.
			PlayerPrefs.SetString( "memberID", value );
			PlayerPrefs.Save();
			memberID	= value;
		}
	}
	
	/// <summary>
	/// 会員IDをセットします.
	/// </summary>
	/// <returns>エラーコード</returns>
	/// <param name="value">会員ID</param>
	public static int SetMemberID( string value )
	{
		// Does the same work as the MemberID setter and always returns 0. It also stores that 0
		// under FileIDErrorCode; since PlayerPrefs.Save runs before SetInt, that int is written
		// with the next save.
		int resultCode = 0;
		PlayerPrefs.SetString( "memberID", value );
		PlayerPrefs.Save();
		memberID = value;
		
		PlayerPrefs.SetInt( "FileIDErrorCode", resultCode );
		return resultCode;
	}

	/// <summary>
	/// 会員IDをファイルへ保存
	/// </summary>
	/// <returns>エラーコード</returns>
	/// <param name="id">会員ID</param>
	private static int setFileMemberID( string id )
	{
		int errorCode = 0;
		
		// フォルダ生成
		string path = Application.persistentDataPath + "/MemberID";
		// A failure to create the folder is only logged. It then shows up as an IOException, code
		// -100, from CreateText below.
		try {
			Directory.CreateDirectory( path );
		} catch( System.SystemException e ){
			Debug.LogWarning( e.Message );
		}
		
		// txt生成
		path += "/MemberID.txt";
		
		// CreateText creates the file or overwrites an existing one, so the file holds only the
		// latest ID.
		FileInfo fileInfo = new FileInfo( path );
		StreamWriter sw = null;
		// ライターオブジェクトを作成
		try {
			// Creation failures map to codes: no write access -400, IO errors -100, security -300,
			// any other system exception -600. The specific catches must sit ahead of
			// SystemException, since a broader catch first would not compile.
			sw = fileInfo.CreateText();
		} catch( System.UnauthorizedAccessException e ){
			Debug.LogWarning( "指定したファイルには書込みできません。" + System.Environment.NewLine + e.Message );
			errorCode = -400;
		} catch( System.IO.IOException e ){
			Debug.LogWarning( "ディスクが読み取り専用です。" + System.Environment.NewLine + e.Message );
			errorCode = -100;
		} catch( System.Security.SecurityException e ){
			Debug.LogWarning( "呼び出し元に、必要なアクセス許可がありません。" + System.Environment.NewLine + e.Message );
			errorCode = -300;
		} catch( System.SystemException e ){
			Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
			errorCode = -600;
		}
		
		// ファイルに文字列を書き出す
		if( errorCode == 0 ) {
			// Each later step runs only while errorCode is still 0, so the return value is the
			// code of the first step that failed. Write errors give -200, -201, -101 or -600, and
			// flush errors give -202, -101, -500 or -600.
			try{
				sw.Write(id);
			} catch(System.ObjectDisposedException e) {
				Debug.LogWarning( "AutoFlushがtrueまたはStreamWriterバッファーがいっぱいで、現在のライターが閉じられています。" + System.Environment.NewLine + e.Message );
				errorCode = -200;
			} catch(System.NotSupportedException e) {
				Debug.LogWarning( "AutoFlushがtrueまたはStreamWriterバッファーがいっぱいで、StreamWriterがストリームの末尾にあるため、基になる固定サイズのストリームにバッファーの内容を書き込むことができません。" + System.Environment.NewLine + e.Message );
				errorCode = -201;
			} catch(System.IO.IOException e) {
				Debug.LogWarning( "I/Oエラーが発生しました。" + System.Environment.NewLine + e.Message );
				errorCode = -101;
			} catch( System.SystemException e ){
				Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
				errorCode = -600;
			}
		}
		
		// バッファをクリアする
		if( errorCode == 0 ) {
			try{
				sw.Flush();
			} catch(System.ObjectDisposedException e) {
				Debug.LogWarning( "現在のライターがクローズされています。" + System.Environment.NewLine + e.Message );
				errorCode = -202;
			} catch(System.IO.IOException e) {
				Debug.LogWarning( "I/Oエラーが発生しました。" + System.Environment.NewLine + e.Message );
				errorCode = -101;
			} catch(System.Text.EncoderFallbackException e) {
				Debug.LogWarning( "現在のエンコードは、Unicodeサロゲートペアの片方の表示をサポートしていません。" + System.Environment.NewLine + e.Message );
				errorCode = -500;
			} catch( System.SystemException e ){
				Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
				errorCode = -600;
			}
		}
		
		// ライターオブジェクトを閉じる
		if( sw != null ) {
			// The writer is closed whenever it was created, even after a write or flush failure.
			// If CreateText failed, sw stays null and there is nothing to close.
			sw.Close();
		}
		return errorCode;
	}

	/// <summary>
	/// 会員IDをファイルへ保存(デバッグ用)
	/// </summary>
	/// <returns>エラーコード</returns>
	/// <param name="id">会員ID</param>
	private static int setFileMemberIDDebug( string id )
	{
		// Same steps and error codes as setFileMemberID, but writes DebugMemberID.txt in the same
		// folder.
		int errorCode = 0;
		
		// フォルダ生成
		string path = Application.persistentDataPath + "/MemberID";
		try {
			Directory.CreateDirectory( path );
		} catch( System.SystemException e ){
			Debug.LogWarning( e.Message );
		}
		
		// txt生成
		path += "/DebugMemberID.txt";
		
		FileInfo fileInfo = new FileInfo( path );
		StreamWriter sw = null;
		// ライターオブジェクトを作成
		try {
			sw = fileInfo.CreateText();
		} catch( System.UnauthorizedAccessException e ){
			Debug.LogWarning( "指定したファイルには書込みできません。" + System.Environment.NewLine + e.Message );
			errorCode = -400;
		} catch( System.IO.IOException e ){
			Debug.LogWarning( "ディスクが読み取り専用です。" + System.Environment.NewLine + e.Message );
			errorCode = -100;
		} catch( System.Security.SecurityException e ){
			Debug.LogWarning( "呼び出し元に、必要なアクセス許可がありません。" + System.Environment.NewLine + e.Message );
			errorCode = -300;
		} catch( System.SystemException e ){
			Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
			errorCode = -600;
		}

		// ファイルに文字列を書き出す
		if( errorCode == 0 ) {
			try{
				sw.Write(id);
			} catch(System.ObjectDisposedException e) {
				Debug.LogWarning( "AutoFlushがtrueまたはStreamWriterバッファーがいっぱいで、現在のライターが閉じられています。" + System.Environment.NewLine + e.Message );
				errorCode = -200;
			} catch(System.NotSupportedException e) {
				Debug.LogWarning( "AutoFlushがtrueまたはStreamWriterバッファーがいっぱいで、StreamWriterがストリームの末尾にあるため、基になる固定サイズのストリームにバッファーの内容を書き込むことができません。" + System.Environment.NewLine + e.Message );
				errorCode = -201;
			} catch(System.IO.IOException e) {
				Debug.LogWarning( "I/Oエラーが発生しました。" + System.Environment.NewLine + e.Message );
				errorCode = -101;
			} catch( System.SystemException e ){
				Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
				errorCode = -600;
			}
		}
		
		// バッファをクリアする
		if( errorCode == 0 ) {
			try{
				sw.Flush();
			} catch(System.ObjectDisposedException e) {
				Debug.LogWarning( "現在のライターがクローズされています。" + System.Environment.NewLine + e.Message );
				errorCode = -202;
			} catch(System.IO.IOException e) {
				Debug.LogWarning( "I/Oエラーが発生しました。" + System.Environment.NewLine + e.Message );
				errorCode = -101;
			} catch(System.Text.EncoderFallbackException e) {
				Debug.LogWarning( "現在のエンコードは、Unicodeサロゲートペアの片方の表示をサポートしていません。" + System.Environment.NewLine + e.Message );
				errorCode = -500;
			} catch( System.SystemException e ){
				Debug.LogWarning( "その他、不明なエラーです。" + System.Environment.NewLine + e.Message );
				errorCode = -600;
			}
		}
		
		// ライターオブジェクトを閉じる
		if( sw != null ) {
			sw.Close();
		}
		return errorCode;
	}


	/// <summary>
	/// オープン会員IDを取得、設定します.
	/// </summary>
	/// <value>オープン会員ID</value>
	public static string OpenMemberID
	{
		get{ return openMemberID; }

		set{
			// Persisted the same way as MemberID, under the openMemberID key.
			PlayerPrefs.SetString( "openMemberID", value );
			PlayerPrefs.Save();
			openMemberID	= value;
		}
	}

	/// <summary>
	/// オープンメンバーIDを3桁スペース区切りで取得
	/// </summary>
	/// <returns>3桁ごとにスペースで区切ったオープンメンバーID</returns>
	public static string SpaceOpenMemberID()
	{
		// Inserts a space before every third character after the first. For example, "1234567"
		// becomes "123 456 7", and an empty ID gives an empty string.
		string splitStr = string.Empty;
		for( int i=0; i<openMemberID.Length; i++ ){
			if( ( i != 0 ) && ( i%3 == 0 ) ){
				splitStr += " ";
			}
			splitStr += openMemberID[i];
		}
		return splitStr;
	}

	/// <summary>
	/// 引継ぎ用のIDを取得、設定します.
	/// </summary>
	/// <value>引継ぎ用ID</value>
	public static string SucceedID
	{
		// Unlike the two IDs above, this and the following properties are plain in-memory fields
		// that start from their initial values on each launch.
		get{ return succeedID; }
		
		set{ succeedID = value; }
	}

	/// <summary>
	/// 名前を取得、設定します
	/// </summary>
	/// <value>名前</value>
	public static string Name
	{
		get{ return name; }
		
		set{ name = value; }
	}

	/// <summary>
	/// ニックネームを取得、設定します.
	/// </summary>
	/// <value>ニックネーム</value>
	public static string NickName
	{
		get{ return nickName; }
		
		set{ nickName = value; }
	}

	/// <summary>
	/// 会員種別を取得、設定します．
	/// </summary>
	/// <value>会員種別</value>
	public static int RegistType
	{
		get{ return registType; }
		
		set{ registType = value; }
	}

	/// <summary>
	///	課金期間開始日時を取得、設定します.
	/// </summary>
	/// <value>開始日時</value>
	public static string RegistStartDate
	{
		get{ return registStartDate; }
		
		set{ registStartDate = value; }
	}

	/// <summary>
	/// 課金期間終了日時を取得、設定します.
	/// </summary>
	/// <value>終了日時</value>
	public static string RegistEndDate
	{
		get{ return registEndDate; }
		
		set{ registEndDate = value; }
	}

	/// <summary>
	/// 非課金ユーザーか取得、設定します.
	/// </summary>
	/// <value>購入可能フラグ</value>
	public static bool NonBillingFlg
	{
		get{
			// The stored flag is used only when a StoreReceipt string is saved in PlayerPrefs or
			// registType is 3. In every other case the getter returns true, whatever was last set.
			if( !string.IsNullOrEmpty( PlayerPrefs.GetString( "StoreReceipt", string.Empty ) )
			   || registType == 3 ){
				return nonBillingFlg;
			}
			return true;
		}
		
		set{
			// Only stores and logs the value, without checking the receipt or registType. A false
			// set here reads back as true unless the getter's condition holds.
			nonBillingFlg = value;
			if( nonBillingFlg ) {
				Debug.LogWarning( "NonBillingFlg = TRUE" );
			}else{
				Debug.LogWarning( "NonBillingFlg = FALSE" );
			}
		}
	}

	/// <summary>
	/// 開発者フラグ
	/// </summary>
	/// <value><c>true</c> if developer; otherwise, <c>false</c>.</value>
	public static bool Developer
	{
		get{ return developer; }
		
		set{ developer = value; }
	}


	/// <summary>
	/// 取得、設定:招待者数
	/// </summary>
	/// <value>招待者数</value>
	public static int InviteCount
	{
		get{ return inviteCount; }
		
		set{ inviteCount = value; }
	}

	/// <summary>
	/// 他グループ会員のパット数を入力するかどうか.
	/// </summary>
	/// <value><c>true</c> if input other putt flg; otherwise, <c>false</c>.</value>
	public static bool InputOtherPuttFlg
	{
		get{ return inputOtherPuttFlg; }
		
		set{ inputOtherPuttFlg = value; }
	}

	/// <summary>
	/// シミュレーションを自動で入力するかどうか.
	/// </summary>
	/// <value><c>true</c> if simulation auto input flg; otherwise, <c>false</c>.</value>
	public static bool SimulationAutoInputFlg
	{
		get{ return simulationAutoInputFlg; }
		
		set{ simulationAutoInputFlg = value; }
	}
}
