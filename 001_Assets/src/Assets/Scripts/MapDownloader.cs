using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// マップ画像のダウンロード（GameObject "MapDownloader"、ダウンロード中はその Canvas を表示する）
/// MapData.FileNameTable の中で端末（androidSystemFilePath.dataPath）に無いファイルを
/// img/golf/{ゴルフ場ID}/{ファイル} から取ってきて、そのままのバイトで保存する。
/// 保存したファイルのフルパスは PlayerPrefs "mapHistory" に改行区切りで覚えておく。
/// </summary>
public class MapDownloader : MonoBehaviour
{
	private const string MAP_HISTORY_KEY = "mapHistory";

	// ダウンロード画面表示中
	private static bool s_displayFlag = false;

	private Canvas m_canvas;
	private bool m_waiting;         // 1ファイルの通信待ち
	private string m_errorMessage;  // 失敗時のメッセージ（null = 成功）

	public static bool DisplayFlag
	{
		get{ return s_displayFlag; }
	}

	void Awake()
	{
		m_canvas = GetComponent<Canvas>();
		SetDisplay( false );
	}

	void OnDestroy()
	{
		s_displayFlag = false;
	}

	/// <summary>
	/// 足りないマップをダウンロードしてから、呼んだ画面の次へ進む
	/// （RoundInfo → RoundScore、HistoryRound → NextScene、SimulationStart → startSimulationRound）
	/// </summary>
	public static void StartMapDataCheck( string courseId )
	{
		GetInstance().StartDownload( courseId, true );
	}

	/// <summary>
	/// このゴルフ場のマップデータを持っていれば、足りないマップを先に取っておく（次へは進まない）
	/// </summary>
	public static void StartMapDataPreload( string courseId )
	{
		if( MapData.MaxMapFileNumber <= 0 || MapData.LinksID.ToString() != courseId )
		{
			return;
		}
		GetInstance().StartDownload( courseId, false );
	}

	/// <summary>
	/// ダウンロードしたマップファイルと履歴キーを消す
	/// </summary>
	public static void DeleteMapHistory()
	{
		string history = PlayerPrefs.GetString( MAP_HISTORY_KEY, string.Empty );
		foreach( string path in history.Split( '\n' ) )
		{
			if( path == string.Empty )
			{
				continue;
			}
			try
			{
				File.Delete( path );
			}
			catch( Exception e )
			{
				Debug.LogWarning( "マップ削除失敗:" + path + " " + e.Message );
			}
		}
		Util.DeletePlayerPrefsKey( MAP_HISTORY_KEY );
	}

	private static MapDownloader GetInstance()
	{
		GameObject obj = GameObject.Find( "MapDownloader" );
		MapDownloader downloader = obj.GetComponent<MapDownloader>();
		if( downloader == null )
		{
			downloader = obj.AddComponent<MapDownloader>();
		}
		return downloader;
	}

	private void StartDownload( string courseId, bool nextFlag )
	{
		// 先読み中なら止めてやり直す（取り終わったファイルはもう有る）
		StopAllCoroutines();
		StartCoroutine( Download( courseId, nextFlag ) );
	}

	private IEnumerator Download( string courseId, bool nextFlag )
	{
		string dataPath = gameObject.AddComponent<androidSystemFilePath>().dataPath;

		List<string> files = new List<string>();
		foreach( string file in MapData.FileNameTable )
		{
			if( !string.IsNullOrEmpty( file ) && !files.Contains( file ) && !File.Exists( dataPath + file ) )
			{
				files.Add( file );
			}
		}

		m_errorMessage = null;
		if( files.Count > 0 )
		{
			if( nextFlag )
			{
				Popup.StopIndicator();
			}
			SetDisplay( true );
			foreach( string file in files )
			{
				m_waiting = true;
				string path = dataPath + file;
				API.GetMapDownload( courseId, file, this, new Hashtable(),
				                   () => DownloadError( "ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。" ),
				                   () => DownloadError( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" ),
				                   () => DownloadError( "タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" ),
				                   www => DownloadSuccess( path, www ),
				                   www => DownloadError( "マップデータの取得に失敗しました。" ) );
				while( m_waiting )
				{
					yield return null;
				}
				if( m_errorMessage != null )
				{
					break;
				}
			}
			SetDisplay( false );
		}

		if( !nextFlag )
		{
			if( m_errorMessage != null )
			{
				Debug.LogWarning( "マップ先読み失敗:" + m_errorMessage );
			}
			yield break;
		}
		if( m_errorMessage != null )
		{
			// マップが無くてもラウンドは続ける
			Popup.PopupMessageBox( m_errorMessage, GoNext );
		}
		else
		{
			GoNext();
		}
	}

	private void DownloadSuccess( string path, WWW www )
	{
		try
		{
			string dir = Path.GetDirectoryName( path );
			if( !string.IsNullOrEmpty( dir ) )
			{
				Directory.CreateDirectory( dir );
			}
			File.WriteAllBytes( path, www.bytes );
			string history = PlayerPrefs.GetString( MAP_HISTORY_KEY, string.Empty );
			if( Array.IndexOf( history.Split( '\n' ), path ) < 0 )
			{
				PlayerPrefs.SetString( MAP_HISTORY_KEY, history + path + "\n" );
			}
			PlayerPrefs.Save();
		}
		catch( Exception e )
		{
			Debug.LogWarning( "マップ保存失敗:" + path + " " + e.Message );
			m_errorMessage = "マップデータの保存に失敗しました。";
		}
		m_waiting = false;
	}

	private void DownloadError( string message )
	{
		m_errorMessage = message;
		m_waiting = false;
	}

	private void SetDisplay( bool flag )
	{
		s_displayFlag = flag;
		if( m_canvas != null )
		{
			m_canvas.enabled = flag;
		}
	}

	/// <summary>
	/// 呼んだ画面の続き
	/// </summary>
	private void GoNext()
	{
		// ナビのOUT/INコース（course_id は1から、テーブルは0から）
		int courseId;
		if( int.TryParse( RoundData.OutCourseID, out courseId ) && courseId > 0 )
		{
			MapDisp.OutCourseNumber = courseId - 1;
		}
		if( int.TryParse( RoundData.InCourseID, out courseId ) && courseId > 0 )
		{
			MapDisp.InCourseNumber = courseId - 1;
		}

		string scene = Application.loadedLevelName;
		if( scene == "SimulationStart" )
		{
			SimulationStart simulation = FindObjectOfType<SimulationStart>();
			if( simulation != null )
			{
				simulation.startSimulationRound();
			}
		}
		else if( scene == "HistoryRound" )
		{
			if( HistoryRound.NextScene == HistoryRound.NEXT_SCENE.MAP_HISTORY )
			{
				Shutter.GoNextScene( "HistoryNavi" );
			}
			else
			{
				Shutter.GoNextScene( "RoundScore" );
			}
		}
		else
		{
			// RoundInfo
			Shutter.GoNextScene( "RoundScore" );
		}
	}
}
