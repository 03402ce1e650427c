using System;
using System.IO;
using UnityEngine;

/// <summary>
/// ショット地点（ホール × 打数）。位置はワールド座標（m）、打数は 1～6 を使う。
/// 端末の shotPos.txt に保存する（1行目は大会seq、以降 "ホール,打数,x,y"）。
/// </summary>
public static class ShotPosition
{
	public const int HOLE_TABLE_SIZE = 18;
	public const int SHOT_COUNT_TABLE_SIZE = 8;     // [0]と[7]は使わない

	private const string FILE_NAME = "shotPos.txt";

	private static double[,] s_shotPositionX = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
	private static double[,] s_shotPositionY = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
	private static bool[,] s_shotPositionFlag = new bool[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
	private static int[] s_shotPositionMax = new int[HOLE_TABLE_SIZE];
	private static double[,] s_shotDistance = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];

	private static GameObject s_markPrefab;
	private static GameObject s_linePrefab;

	public static double[,] ShotPositionX { get{ return s_shotPositionX; } }
	public static double[,] ShotPositionY { get{ return s_shotPositionY; } }
	public static bool[,] ShotPositionFlag { get{ return s_shotPositionFlag; } }
	// 登録済みの一番大きい打数（0 = 登録なし）
	public static int[] ShotPositionMax { get{ return s_shotPositionMax; } }
	// その打数の地点から次に登録した地点までの距離（yds、次が無ければ0）
	public static double[,] ShotDistance { get{ return s_shotDistance; } }

	/// <summary>
	/// 今の自分位置を hole の shot 打目の地点として登録する
	/// </summary>
	public static void SetShotPosition( int hole, int shot )
	{
		s_shotPositionX[hole, shot] = MapDisp.MyWorldX;
		s_shotPositionY[hole, shot] = MapDisp.MyWorldY;
		s_shotPositionFlag[hole, shot] = true;
		UpdateHole( hole );

		// シミュレーションはグリーンに近づいたらクリア
		if( RoundData.Status == RoundData.ROUND_STATUS.SIMULATION )
		{
			PowerGage.CheckSimulationClear( hole );
		}
	}

	/// <summary>
	/// hole の shot 打目の地点を削除する
	/// </summary>
	public static void DeleteShotPosition( int hole, int shot )
	{
		s_shotPositionX[hole, shot] = 0;
		s_shotPositionY[hole, shot] = 0;
		s_shotPositionFlag[hole, shot] = false;
		UpdateHole( hole );
	}

	/// <summary>
	/// 全地点を消す（ラウンド開始時）
	/// </summary>
	public static void DataReset()
	{
		s_shotPositionX = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
		s_shotPositionY = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
		s_shotPositionFlag = new bool[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
		s_shotPositionMax = new int[HOLE_TABLE_SIZE];
		s_shotDistance = new double[HOLE_TABLE_SIZE, SHOT_COUNT_TABLE_SIZE];
		try
		{
			File.Delete( Application.persistentDataPath + "/" + FILE_NAME );
		}
		catch( Exception e )
		{
			Debug.LogWarning( "Delete ShotPos error:" + e );
		}
	}

	/// <summary>
	/// マップ上に地点マーク（ShotPosMark）と地点間の線（ShotPosLine）を置く
	/// 親は ShotPos_Panel（MapDisp の HazardText と同じくマップ左上原点・中央寄せの座標）
	/// </summary>
	public static void SetShotPositionDisp( int hole )
	{
		GameObject panel = GameObject.Find( "ShotPos_Panel" );
		if( panel == null )
		{
			return;
		}
		foreach( Transform child in panel.transform )
		{
			UnityEngine.Object.Destroy( child.gameObject );
		}
		if( s_markPrefab == null )
		{
			s_markPrefab = Resources.Load<GameObject>( "ShotPosMark" );
		}
		if( s_linePrefab == null )
		{
			s_linePrefab = Resources.Load<GameObject>( "ShotPosLine" );
		}
		if( s_markPrefab == null || s_linePrefab == null )
		{
			return;
		}

		float prevX = 0f, prevY = 0f;
		bool prevFlag = false;
		for( int s = 1; s < SHOT_COUNT_TABLE_SIZE - 1; s++ )
		{
			if( !s_shotPositionFlag[hole, s] )
			{
				continue;
			}
			float px = (float)MapDisp.World2PixX( s_shotPositionX[hole, s], s_shotPositionY[hole, s] );
			float py = (float)MapDisp.World2PixY( s_shotPositionX[hole, s], s_shotPositionY[hole, s] );
			if( prevFlag )
			{
				GameObject line = UnityEngine.Object.Instantiate( s_linePrefab ) as GameObject;
				line.transform.SetParent( panel.transform, false );
				if( line.GetComponent<ShotPosLine>() == null )
				{
					line.AddComponent<ShotPosLine>();
				}
				MapDisp.SetLine2( line, prevX, prevY, px, py );
			}
			GameObject mark = UnityEngine.Object.Instantiate( s_markPrefab ) as GameObject;
			mark.transform.SetParent( panel.transform, false );
			if( mark.GetComponent<ShotPosMark>() == null )
			{
				mark.AddComponent<ShotPosMark>();
			}
			mark.transform.localPosition = new Vector3( px - 512 / 2, -py, 0 );
			prevX = px;
			prevY = py;
			prevFlag = true;
		}
	}

	// 最大打数・距離を計算し直し、表示・保存する
	private static void UpdateHole( int hole )
	{
		s_shotPositionMax[hole] = 0;
		int next = -1;
		for( int s = SHOT_COUNT_TABLE_SIZE - 1; s > 0; s-- )
		{
			s_shotDistance[hole, s] = 0;
			if( !s_shotPositionFlag[hole, s] )
			{
				continue;
			}
			if( s_shotPositionMax[hole] == 0 )
			{
				s_shotPositionMax[hole] = s;
			}
			if( next > 0 )
			{
				s_shotDistance[hole, s] = NaviDisp.ToYard( MapDisp.GetDistance(
					s_shotPositionX[hole, s], s_shotPositionY[hole, s],
					s_shotPositionX[hole, next], s_shotPositionY[hole, next] ) );
			}
			next = s;
		}

		if( MapDisp.MapSetUpFlag && MapDisp.HoleNumber == hole )
		{
			SetShotPositionDisp( hole );
		}
		SaveShotPosition();
	}

	// shotPos.txt に書き出す（FirstScene.getCompeSeqInShotPos が1行目を読む）
	private static void SaveShotPosition()
	{
		try
		{
			using( StreamWriter sw = new StreamWriter( Application.persistentDataPath + "/" + FILE_NAME, false ) )
			{
				sw.WriteLine( RoundData.CompeSeq );
				for( int h = 0; h < HOLE_TABLE_SIZE; h++ )
				{
					for( int s = 1; s < SHOT_COUNT_TABLE_SIZE - 1; s++ )
					{
						if( s_shotPositionFlag[h, s] )
						{
							sw.WriteLine( h + "," + s + "," + s_shotPositionX[h, s] + "," + s_shotPositionY[h, s] );
						}
					}
				}
			}
		}
		catch( Exception e )
		{
			Debug.LogWarning( "Write ShotPos error:" + e );
		}
	}
}
