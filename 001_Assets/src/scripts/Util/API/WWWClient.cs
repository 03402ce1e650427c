using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

// API通信クライアント
// AddData はフォーム、SetJsonData は JSON 本文、どちらも無ければ GET で送る
public class WWWClient
{
	private MonoBehaviour m_monoBehaviour;
	private string m_url;
	private WWWForm m_form = null;
	private string m_json = null;

	// タイムアウト（秒）
	public int Timeout = 10;

	public System.Action OnMaintenance;
	public System.Action OnNetworkDisable;
	public System.Action OnTimeout;
	public System.Action<WWW> OnDone;
	public System.Action<WWW> OnFail;

	public WWWClient( MonoBehaviour monoBehaviour, string url )
	{
		m_monoBehaviour = monoBehaviour;
		m_url = url;
	}

	// フォームのパラメータ追加
	public void AddData( string key, string value )
	{
		if( m_form == null )
		{
			m_form = new WWWForm();
		}
		m_form.AddField( key, value );
	}

	// JSON本文の指定
	public void SetJsonData( IDictionary data )
	{
		m_json = Json.Serialize( data );
	}

	// 通信開始
	public void Request()
	{
		m_monoBehaviour.StartCoroutine( RequestCoroutine() );
	}

	private IEnumerator RequestCoroutine()
	{
		// メンテナンス中
		if( Util.IsMaintenance() )
		{
			if( OnMaintenance != null ) OnMaintenance();
			yield break;
		}

		// 通信できない
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			if( OnNetworkDisable != null ) OnNetworkDisable();
			yield break;
		}

		WWW www;
		if( m_json != null )
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add( "Content-Type", "application/json; charset=UTF-8" );
			www = new WWW( m_url, Encoding.UTF8.GetBytes( m_json ), headers );
		}
		else if( m_form != null )
		{
			www = new WWW( m_url, m_form );
		}
		else
		{
			www = new WWW( m_url );
		}

		float limit = Time.realtimeSinceStartup + Timeout;
		while( !www.isDone && Time.realtimeSinceStartup < limit )
		{
			yield return null;
		}

		if( !www.isDone )
		{
			// タイムアウト
			www.Dispose();
			if( OnTimeout != null ) OnTimeout();
		}
		else if( !string.IsNullOrEmpty( www.error ) && !www.responseHeaders.ContainsKey( "STATUS" ) )
		{
			// サーバーに届かない
			if( OnNetworkDisable != null ) OnNetworkDisable();
		}
		else if( !string.IsNullOrEmpty( www.error ) )
		{
			if( OnFail != null ) OnFail( www );
		}
		else
		{
			if( OnDone != null ) OnDone( www );
		}
	}
}
