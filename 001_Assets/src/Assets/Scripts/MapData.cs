using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// ゴルフ場のマップデータ（getGolfDataの coordinate_no / location / location_detail / file / advice）
///
/// テーブルはホール単位で cn = (course_id - 1) * 9 + (hole_no - 1)。
/// 座標は平面直角座標（coordinate_no の系、メートル、x = 東、y = 北）。
/// 画像は 512x1024 ピクセル（左上原点、y は下向き）。
///
/// サーバーが返す形（数値は数値でも文字列でもよい）:
///   "coordinate_no": 9                                    平面直角座標系の番号 1～19
///   "location": [ { "course_id": 1, "hole_no": 1,         hole_no はコース内の 1～9
///                   "a": A, "b": B, "c": C, "d": D, "e": E, "f": F } ]
///                 ピクセル→ワールド: x = A*px + C*py + E,  y = B*px + D*py + F
///   "location_detail": [ { "course_id": 1, "hole_no": 1,
///                          "kind": "tee" | "green" | "green_front" | "hazard",
///                          "x": 東(m), "y": 北(m) } ]
///                 同じホール・同じ kind の点は出てきた順に 0,1,2... 番。
///                 tee は奥から手前の順（最初に表示するのは真ん中の tee）、最大10。
///                 green / green_front は最大2（2つ目があれば 2グリーン）、green_front[i] は green[i] の手前。
///                 hazard は最大30。
///   "file": [ { "course_id": 1, "hole_no": 1, "file": "ファイル名" } ]
///                 img/golf/{golf_course_id}/{file} にある画像（全バイトを 147 で XOR した PNG/JPEG）
///   "advice": [ { "course_id": 1, "hole_no": 1, "text": "攻略アドバイス" } ]
/// </summary>
public static class MapData
{
	private const int COURSE_MAX = 20;                  // ゴルフ場内のコース数上限
	private const int HOLE_TABLE_SIZE = COURSE_MAX * 9;
	private const int TEE_MAX = 10;
	private const int GREEN_MAX = 2;
	private const int HAZARD_MAX = 30;                  // MapDisp.HAZARD_COUNT_MAX

	private static int s_worldNumber;
	private static int s_linksID;
	private static bool s_mapDataEnable;
	private static bool s_mapFileOnServer;
	private static int s_maxMapFileNumber;

	private static double[,] s_mapDataTable;
	private static int[] s_teeNumTable;
	private static double[,,] s_teeDataTable;
	private static bool[] s_doubleGreen;
	private static int[] s_greenNumTable;
	private static int[] s_greenFrontNumTable;
	private static double[,,] s_greenDataTable;
	private static double[,,] s_greenFrontDataTable;
	private static int[] s_hazardNumTable;
	private static double[,,] s_hazardDataTable;
	private static string[] s_fileNameTable;
	private static bool[] s_dispAdviceFlag;
	private static string[] s_adviceText;

	static MapData()
	{
		dataReset();
	}

	public static int WorldNumber { get{ return s_worldNumber; } }
	public static int LinksID { get{ return s_linksID; } }
	public static bool MapDataEnable { get{ return s_mapDataEnable; } }
	public static bool MapFileOnServer
	{
		get{ return s_mapFileOnServer; }
		set{ s_mapFileOnServer = value; }
	}
	public static int MaxMapFileNumber { get{ return s_maxMapFileNumber; } }
	public static double[,] MapDataTable { get{ return s_mapDataTable; } }
	public static int[] TeeNumTable { get{ return s_teeNumTable; } }
	public static double[,,] TeeDataTable { get{ return s_teeDataTable; } }
	public static bool[] DoubleGreen { get{ return s_doubleGreen; } }
	public static double[,,] GreenDataTable { get{ return s_greenDataTable; } }
	public static double[,,] GreenFrontDataTable { get{ return s_greenFrontDataTable; } }
	public static int[] HazardNumTable { get{ return s_hazardNumTable; } }
	public static double[,,] HazardDataTable { get{ return s_hazardDataTable; } }
	public static string[] FileNameTable { get{ return s_fileNameTable; } }
	public static bool[] DispAdviceFlag { get{ return s_dispAdviceFlag; } }
	public static string[] AdviceText { get{ return s_adviceText; } }

	/// <summary>
	/// 全テーブルを空で確保し直す
	/// </summary>
	public static void dataReset()
	{
		s_worldNumber = 0;
		s_linksID = 0;
		s_mapDataEnable = false;
		s_maxMapFileNumber = 0;
		s_mapDataTable = new double[HOLE_TABLE_SIZE, 6];
		s_teeNumTable = new int[HOLE_TABLE_SIZE];
		s_teeDataTable = new double[HOLE_TABLE_SIZE, TEE_MAX, 2];
		s_doubleGreen = new bool[HOLE_TABLE_SIZE];
		s_greenNumTable = new int[HOLE_TABLE_SIZE];
		s_greenFrontNumTable = new int[HOLE_TABLE_SIZE];
		s_greenDataTable = new double[HOLE_TABLE_SIZE, GREEN_MAX, 2];
		s_greenFrontDataTable = new double[HOLE_TABLE_SIZE, GREEN_MAX, 2];
		s_hazardNumTable = new int[HOLE_TABLE_SIZE];
		s_hazardDataTable = new double[HOLE_TABLE_SIZE, HAZARD_MAX, 2];
		s_fileNameTable = new string[HOLE_TABLE_SIZE];
		s_dispAdviceFlag = new bool[HOLE_TABLE_SIZE];
		s_adviceText = new string[HOLE_TABLE_SIZE];
		for( int i = 0; i < HOLE_TABLE_SIZE; i++ )
		{
			s_fileNameTable[i] = string.Empty;
			s_adviceText[i] = string.Empty;
		}
	}

	/// <summary>
	/// 座標系番号とピクセル→ワールド変換係数（location）
	/// </summary>
	public static void SetMapDispData( int coordinate_no, List<object> location )
	{
		s_worldNumber = coordinate_no;
		int.TryParse( GolfCourseData.GolfCourseID, out s_linksID );
		if( location == null )
		{
			return;
		}
		foreach( object o in location )
		{
			Dictionary<string, object> item = o as Dictionary<string, object>;
			int cn = GetTableNumber( item );
			if( cn < 0 )
			{
				continue;
			}
			string[] keys = { "a", "b", "c", "d", "e", "f" };
			for( int i = 0; i < 6; i++ )
			{
				s_mapDataTable[cn, i] = ToDouble( item[ keys[i] ] );
			}
			s_mapDataEnable = true;
		}
	}

	/// <summary>
	/// ティ・グリーン・グリーン手前・ハザードの位置（location_detail）
	/// </summary>
	public static void SetMapPointData( List<object> location_detail )
	{
		if( location_detail == null )
		{
			return;
		}
		foreach( object o in location_detail )
		{
			Dictionary<string, object> item = o as Dictionary<string, object>;
			int cn = GetTableNumber( item );
			if( cn < 0 || !item.ContainsKey( "kind" ) )
			{
				continue;
			}
			double x = ToDouble( item["x"] );
			double y = ToDouble( item["y"] );
			switch( item["kind"].ToString() )
			{
			case "tee":
				if( s_teeNumTable[cn] < TEE_MAX )
				{
					SetPoint( s_teeDataTable, cn, s_teeNumTable[cn]++, x, y );
				}
				break;
			case "green":
				if( s_greenNumTable[cn] < GREEN_MAX )
				{
					SetPoint( s_greenDataTable, cn, s_greenNumTable[cn]++, x, y );
					s_doubleGreen[cn] = s_greenNumTable[cn] > 1;
				}
				break;
			case "green_front":
				if( s_greenFrontNumTable[cn] < GREEN_MAX )
				{
					SetPoint( s_greenFrontDataTable, cn, s_greenFrontNumTable[cn]++, x, y );
				}
				break;
			case "hazard":
				if( s_hazardNumTable[cn] < HAZARD_MAX )
				{
					SetPoint( s_hazardDataTable, cn, s_hazardNumTable[cn]++, x, y );
				}
				break;
			}
		}
	}

	/// <summary>
	/// ホールごとのマップ画像ファイル名（file）
	/// </summary>
	public static void SetMapFileName( List<object> file )
	{
		s_maxMapFileNumber = 0;
		if( file == null )
		{
			return;
		}
		foreach( object o in file )
		{
			Dictionary<string, object> item = o as Dictionary<string, object>;
			int cn = GetTableNumber( item );
			if( cn < 0 || item["file"] == null || item["file"].ToString() == string.Empty )
			{
				continue;
			}
			s_fileNameTable[cn] = item["file"].ToString();
			s_maxMapFileNumber++;
		}
	}

	/// <summary>
	/// ホールごとの攻略アドバイス（advice）
	/// </summary>
	public static void SetAdvice( List<object> advice )
	{
		if( advice == null )
		{
			return;
		}
		foreach( object o in advice )
		{
			Dictionary<string, object> item = o as Dictionary<string, object>;
			int cn = GetTableNumber( item );
			if( cn < 0 || item["text"] == null )
			{
				continue;
			}
			s_adviceText[cn] = item["text"].ToString();
			s_dispAdviceFlag[cn] = s_adviceText[cn] != string.Empty;
		}
	}

	// course_id, hole_no からテーブル番号。範囲外は -1
	private static int GetTableNumber( Dictionary<string, object> item )
	{
		if( item == null || !item.ContainsKey( "course_id" ) || !item.ContainsKey( "hole_no" ) )
		{
			return -1;
		}
		int course = (int)ToDouble( item["course_id"] );
		int hole = (int)ToDouble( item["hole_no"] );
		if( course < 1 || course > COURSE_MAX || hole < 1 || hole > 9 )
		{
			return -1;
		}
		return ( course - 1 ) * 9 + ( hole - 1 );
	}

	private static void SetPoint( double[,,] table, int cn, int no, double x, double y )
	{
		table[cn, no, 0] = x;
		table[cn, no, 1] = y;
	}

	private static double ToDouble( object value )
	{
		return Convert.ToDouble( value, CultureInfo.InvariantCulture );
	}
}
