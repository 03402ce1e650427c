using UnityEngine;

/// <summary>
/// クラブデータ（22本：ウッド0-5、ユーティリティ6-10、アイアン11-17、ウェッジ18-21）
/// 飛距離はヤード。端末には PlayerPrefs "clubDist"+クラブ名 / "clubSelect"+クラブ名 / "clubNaviSelect" で保存する。
/// 旧データは "clubDist"+番号 だけ（選択フラグなし）。
/// </summary>
public static class ClubData
{
	private const int CLUB_COUNT = 22;

	// 表示名（[0]の"1W"は保存キー"clubDist1W"にもなる）
	private static readonly string[] s_clubName = {
		"1W", "3W", "4W", "5W", "7W", "9W",
		"2U", "3U", "4U", "5U", "6U",
		"3I", "4I", "5I", "6I", "7I", "8I", "9I",
		"PW", "AW", "SW", "LW"
	};
	// インストール時の飛距離(yds)
	private static readonly int[] DEFAULT_DIST = {
		230, 210, 200, 195, 180, 170,
		200, 190, 180, 170, 160,
		180, 170, 160, 150, 140, 130, 120,
		110, 95, 80, 60
	};
	// インストール時のバッグ（13本）
	private static readonly bool[] DEFAULT_SELECT = {
		true, true, false, true, false, false,
		false, false, true, true, false,
		false, false, true, true, true, true, true,
		true, true, true, false
	};
	// ロフト角（固定）
	private static readonly int[] s_clubDataRoft = {
		10, 15, 17, 18, 21, 24,
		17, 19, 22, 25, 28,
		21, 24, 27, 30, 34, 38, 42,
		46, 52, 56, 60
	};

	private static int[] s_clubDataDist = (int[])DEFAULT_DIST.Clone();
	private static bool[] s_clubSelectFlag = (bool[])DEFAULT_SELECT.Clone();
	private static bool s_nabiClubSelectFlg = false;

	public static string[] ClubName
	{
		get{ return s_clubName; }
	}
	public static int[] ClubDataDist
	{
		get{ return s_clubDataDist; }
	}
	public static bool[] ClubSelectFlag
	{
		get{ return s_clubSelectFlag; }
	}
	public static int[] ClubDataRoft
	{
		get{ return s_clubDataRoft; }
	}
	// ナビのクラブ自動選択（サーバーの club_auto_select_class "01"）
	public static bool NabiClubSelectFlg
	{
		get{ return s_nabiClubSelectFlg; }
		set{ s_nabiClubSelectFlg = value; }
	}

	/// <summary>
	/// 端末からクラブデータを読み込む（キーが無ければ今の値のまま）
	/// </summary>
	public static void LoadClubData()
	{
		for( int i = 0; i < CLUB_COUNT; i++ )
		{
			string key = "clubDist" + s_clubName[i];
			string oldKey = "clubDist" + i.ToString();
			if( PlayerPrefs.HasKey( key ) )
			{
				s_clubDataDist[i] = PlayerPrefs.GetInt( key, s_clubDataDist[i] );
			}
			else if( PlayerPrefs.HasKey( oldKey ) )
			{
				s_clubDataDist[i] = PlayerPrefs.GetInt( oldKey, s_clubDataDist[i] );
			}
			if( PlayerPrefs.HasKey( "clubSelect" + s_clubName[i] ) )
			{
				s_clubSelectFlag[i] = PlayerPrefs.GetInt( "clubSelect" + s_clubName[i], 0 ) == 1;
			}
		}
		if( PlayerPrefs.HasKey( "clubNaviSelect" ) )
		{
			s_nabiClubSelectFlg = PlayerPrefs.GetInt( "clubNaviSelect", 0 ) == 1;
		}
	}

	/// <summary>
	/// クラブデータを端末に保存する
	/// </summary>
	public static void SaveClubData()
	{
		for( int i = 0; i < CLUB_COUNT; i++ )
		{
			PlayerPrefs.SetInt( "clubDist" + s_clubName[i], s_clubDataDist[i] );
			PlayerPrefs.SetInt( "clubSelect" + s_clubName[i], s_clubSelectFlag[i] ? 1 : 0 );
		}
		PlayerPrefs.SetInt( "clubNaviSelect", s_nabiClubSelectFlg ? 1 : 0 );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// アプリインストール時の設定に戻す（保存はしない）
	/// </summary>
	public static void ResetClubData()
	{
		for( int i = 0; i < CLUB_COUNT; i++ )
		{
			s_clubDataDist[i] = DEFAULT_DIST[i];
			s_clubSelectFlag[i] = DEFAULT_SELECT[i];
		}
		s_nabiClubSelectFlg = false;
	}

	/// <summary>
	/// 端末のクラブデータキーを全て消す（新旧キー）
	/// </summary>
	public static void DeleteClubData()
	{
		for( int i = 0; i < CLUB_COUNT; i++ )
		{
			Util.DeletePlayerPrefsKey( "clubDist" + s_clubName[i] );
			Util.DeletePlayerPrefsKey( "clubSelect" + s_clubName[i] );
			Util.DeletePlayerPrefsKey( "clubDist" + i.ToString() );
		}
		Util.DeletePlayerPrefsKey( "clubNaviSelect" );
	}

	/// <summary>
	/// 配列番号→サーバーのクラブID（5,7,14は使わない。Top.GetClubSetSuccessの逆）
	/// </summary>
	public static string GetClubCode( int num )
	{
		int code;
		if( num < 4 )
		{
			code = num + 1;         // 1W～5W : 1～4
		}
		else if( num == 4 )
		{
			code = 6;               // 7W : 6
		}
		else if( num < 11 )
		{
			code = num + 3;         // 9W～6U : 8～13
		}
		else
		{
			code = num + 4;         // 3I～LW : 15～25
		}
		return code.ToString();
	}

	/// <summary>
	/// サーバーのクラブID（tee_off_club_class）→クラブ名。不明なら空文字
	/// </summary>
	public static string GetClubName( string code )
	{
		int id;
		if( string.IsNullOrEmpty( code ) || !int.TryParse( code, out id ) )
		{
			return string.Empty;
		}
		int num = -1;
		if( 1 <= id && id <= 4 )
		{
			num = id - 1;
		}
		else if( id == 6 )
		{
			num = 4;
		}
		else if( 8 <= id && id <= 13 )
		{
			num = id - 3;
		}
		else if( 15 <= id && id <= 25 )
		{
			num = id - 4;
		}
		if( num < 0 )
		{
			return string.Empty;
		}
		return s_clubName[num];
	}

	/// <summary>
	/// 距離(yds)に対するおすすめクラブの番号
	/// バッグのクラブ（飛距離0は除く）で、届く中で一番短いクラブ。届かなければ一番飛ぶクラブ
	/// </summary>
	public static int RecommendClubNum( int yds )
	{
		int reach = -1;
		int longest = -1;
		for( int pass = 0; pass < 2 && longest < 0; pass++ )
		{
			// バッグが空なら全クラブから選ぶ
			for( int i = 0; i < CLUB_COUNT; i++ )
			{
				if( ( pass == 0 && !s_clubSelectFlag[i] ) || s_clubDataDist[i] <= 0 )
				{
					continue;
				}
				if( longest < 0 || s_clubDataDist[i] > s_clubDataDist[longest] )
				{
					longest = i;
				}
				if( s_clubDataDist[i] >= yds && ( reach < 0 || s_clubDataDist[i] < s_clubDataDist[reach] ) )
				{
					reach = i;
				}
			}
		}
		if( reach >= 0 )
		{
			return reach;
		}
		return longest >= 0 ? longest : 0;
	}
}
