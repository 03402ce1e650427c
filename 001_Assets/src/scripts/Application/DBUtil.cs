/*
 * Looks up golf course, course, green and tee data in a downloaded SQLite file that MergeDB places
 * in Unity's temporary cache as golfdb.db. Most lookups list that file, sort candidates by last
 * write time with FileUpdateComparer, and walk them from newest to oldest. Each runs one query per
 * file through SQLiteDatabase.ExecuteQuery and stops at the first file that yields a usable
 * result. Numeric IDs go through SqlNumber and free text through EscapeSql before being spliced
 * into SQL. OpenDatabase, the NotOpen lookups and CloseDatabase form a separate path that shares
 * one open connection, and they must be called in that order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

// DB取得クラス
public static class DBUtil
{
	//============================================
	// データベースをマージする
	//============================================
	public static void MergeDB(string dbPath)
	{
	    // The destination is fixed because every lookup searches the cache folder for exactly this
	    // file name, so the downloaded file must end up here under this name.
	    string uploadDbPath = Application.temporaryCachePath + "/golfdb.db";

	    // File.Move throws when the destination already exists, so an older copy is deleted before
	    // the move. In both branches the file at dbPath is moved and no longer exists at its old
	    // path.
	    if (!File.Exists(uploadDbPath))
	    {
	    	// 移動
	    	File.Move(dbPath, uploadDbPath);
	    }
	    else
	    {
	    	// 削除
	    	File.Delete(uploadDbPath);

	    	// 移動
	    	File.Move(dbPath, uploadDbPath);
	    }
	}

	//============================================
	// ファイル更新時刻比較
	//============================================
    private class FileUpdateComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Orders paths by last write time, oldest first. Array.Sort with this comparer therefore
        /// puts the newest file at the end, which is why the lookup loops run from the last index
        /// down.
        /// </summary>
        public int Compare(object file1, object file2)
        {
            return File.GetLastWriteTime(file1.ToString()).CompareTo(File.GetLastWriteTime(file2.ToString()));
        }
    }

	//============================================
	// SQL文字列リテラル用エスケープ
	//============================================
	private static string EscapeSql(string value)
	{
		// Doubles each single quote so the text stays inside a '...' literal; for example it's
		// becomes it''s. Null is returned as null, and concatenating null into the SQL adds
		// nothing, which leaves ''.
		return value == null ? value : value.Replace("'", "''");
	}

	//============================================
	// SQL数値用チェック
	//============================================
	private static string SqlNumber(string value)
	{
		long number;
		// Returns the text unchanged only if it parses as a 64-bit integer in invariant culture,
		// with a sign and surrounding whitespace allowed. So "42" stays "42", while "42a", "",
		// null or a value past the long range become NULL. A comparison such as golf_course_id =
		// NULL matches no row, so the lookup finds nothing.
		return long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number) ? value : "NULL";
	}

	//============================================
	// ゴルフ場名取得
	//============================================
	public static string GetGolfCourseName(string golfCourseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");

		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	// The pattern has no wildcards, so only an entry named golfdb.db can be listed. The sort
    	// still orders whatever was found from oldest to newest.
    	Array.Sort(files, fileUpdateComparer);

    	// Stays empty when there is no file or no file yields a name, and that empty string is
    	// what callers get back.
    	string result = string.Empty;

		// Walks from the newest file to the oldest so that a fresher download wins.
		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// ゴルフ場名
			string sql = "SELECT golf_course_name FROM ms_golf_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID);
			// ExecuteQuery opens and closes its own connection on every call. The result maps each
			// column name to a list of values, one per row.
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			try
			{
				// With no matching row the list is empty and ElementAt(0) throws, which the catch
				// turns into an empty string. A NULL column comes back as DBNull, which "as
				// string" turns into null, so it also counts as not found.
				result = resultDict["golf_course_name"].ElementAt(0) as string;
			}catch (Exception)
			{
				result = string.Empty;
			}

			// Only a non-empty name ends the search. Otherwise the next older file is tried, and
			// the value from the last file tried is returned.
			if (!string.IsNullOrEmpty(result))
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("ゴルフ場名:" + result);

		return result;
	}


	//============================================
	// コース名取得
	//============================================
	public static string GetCourseName(string golfCourseID, string courseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	// Same file ordering as GetGolfCourseName: the newest file ends up last and is tried
    	// first.
    	Array.Sort(files, fileUpdateComparer);

    	string result = string.Empty;

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// コース名
			string sql = "SELECT course_name FROM ms_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND course_id = " + SqlNumber(courseID);
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			try
			{
				// Same handling as the golf course name: no row, or a value that is not a string,
				// leaves an empty result.
				result = resultDict["course_name"].ElementAt(0) as string;
			}catch (Exception)
			{
				result = string.Empty;
			}

			if (!string.IsNullOrEmpty(result))
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("コース名:" + result);

		return result;
	}


	//============================================
	// コースID取得
	//============================================
	public static int GetCourseID(string golfCourseID, string courseName)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	// -1 is the not-found value; it is kept when there is no file at all.
    	int result = -1;

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// コースID
			string sql = "SELECT course_id FROM ms_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND course_name = '" + EscapeSql(courseName) + "'";
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			try
			{
				// The value is converted through its text form, so an integer of any stored
				// numeric type parses. No row, a NULL (empty text) or a value outside Int32 range
				// throws and becomes -1.
				result = Int32.Parse(resultDict["course_id"].ElementAt(0).ToString());
			}catch (Exception)
			{
				result = -1;
			}

			// Only a positive ID stops the search, so an ID of 0 does not end the loop; the loop
			// moves on and the last value read is returned.
			if (result > 0)
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("コースID:" + result);

		return result;
	}


	//============================================
	// グリーン名取得
	//============================================
	public static string GetGreenName(string golfCourseID, string greenID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	string result = string.Empty;

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// グリーン名
			string sql = "SELECT green_name FROM ms_green_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND green_id = " + SqlNumber(greenID);
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			try
			{
				// No row, or a non-string value, gives an empty name, as in the other name
				// lookups.
				result = resultDict["green_name"].ElementAt(0) as string;
			}catch (Exception)
			{
				result = string.Empty;
			}

			if (!string.IsNullOrEmpty(result))
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("グリーン名:" + result);

		return result;
	}

	//============================================
	// グリーンID取得
	//============================================
	public static string GetGreenID(string golfCourseID, string greenName)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	string result = string.Empty;

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// グリーンID
			string sql = "SELECT green_id FROM ms_green_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND green_name = '" + EscapeSql(greenName) + "'";
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			try
			{
				// Unlike the name lookups, the ID is taken via ToString, so a numeric green_id
				// comes back as text such as "7". No row throws and gives an empty string.
				result = resultDict["green_id"].ElementAt(0).ToString();
			}catch (Exception)
			{
				result = string.Empty;
			}

			if (!string.IsNullOrEmpty(result))
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("グリーンID:" + result);

		return result;
	}

	//============================================
	// グリーンリスト取得
	//============================================
	public static Dictionary<string,string>[] GetGreenList(string golfCourseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	List<Dictionary<string,string>> results = new List<Dictionary<string, string>>();

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// グリーンリスト
			string sql = "SELECT green_name,green_id FROM ms_green_ds WHERE del_flg = 0 AND golf_course_id = " + SqlNumber(golfCourseID);
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			// ExecuteQuery creates a list for every selected column even when no row matches, so
			// these keys are present and an empty result just skips the loop below.
			System.Collections.Generic.List<object> resultGreenNameList = resultDict["green_name"];
			System.Collections.Generic.List<object> resultGreenIdList = resultDict["green_id"];

			// Both lists are filled from the same rows, so index j pairs a name with its own ID.
			// ToString turns a NULL column into empty text.
			for (int j = 0; j < resultGreenNameList.Count; j++)
			{
				Dictionary<string,string> result = new Dictionary<string,string>();
				result["green_name"] = resultGreenNameList[j].ToString();
				result["green_id"] = resultGreenIdList[j].ToString();
				results.Add(result);
			}

			// The first file that yields at least one row supplies the whole list; rows are not
			// merged across files.
			if (results.Count > 0)
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		return results.ToArray();
	}


	//============================================
	// コース名,ヤード取得
	//============================================
	public static Dictionary<string,string>[] GetGolfCourseCourseData(string golfCourseID)
	{
		// グリーンリストから一つ取り出す
		Dictionary<string,string>[] greenData = GetGreenList(golfCourseID);
		// Requires at least one green with del_flg 0 for the course; with none, greenData[0]
		// throws. Only the first green, in the order the query returned it, is used.
		string greenID = greenData[0]["green_id"].ToString();

		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db" );
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	List<Dictionary<string,string>> results = new List<Dictionary<string, string>>();

		for (int i = files.Length-1; i >= 0; i--)
		{	
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// Joins each course to its detail rows on golf course and course ID. It keeps the rows
			// for this green and for the tee whose tee_class is 1 at this golf course, the same
			// class GetTeeDefault picks. If several tees have tee_class 1, SQLite compares against
			// the subquery's first row.
			string sql = @"	SELECT course_name,yds_sum
								FROM ms_course_ds JOIN ms_course_detail_ds
								ON ms_course_ds.golf_course_id = ms_course_detail_ds.golf_course_id AND ms_course_ds.course_id = ms_course_detail_ds.course_id
								WHERE ms_course_detail_ds.green_id = " + SqlNumber(greenID) + @" AND ms_course_detail_ds.tee_id = (
									SELECT tee_id
									FROM ms_tee_ds
									WHERE tee_class = 1 AND golf_course_id = " + SqlNumber(golfCourseID) + @") AND ms_course_ds.golf_course_id = " + SqlNumber(golfCourseID) + " AND ms_course_ds.del_flg = 0";

			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			System.Collections.Generic.List<object> resultCourseNameList = resultDict["course_name"];
			System.Collections.Generic.List<object> resultYdsSumList = resultDict["yds_sum"];

			for (int j = 0; j < resultCourseNameList.Count; j++)
			{
				Dictionary<string,string> result = new Dictionary<string,string>();
				result["course_name"] = resultCourseNameList[j].ToString();
				result["yds_sum"] = resultYdsSumList[j].ToString();
				results.Add(result);
			}
			// As with the other lists, the first file that returns any course stops the search.
			if (results.Count > 0)
			{
				break;
			}
		}

		return results.ToArray();
	}

	//============================================
	// ゴルフ場リスト取得
	//============================================
	public static Dictionary<string,string>[] GetGolfCourseSearch(string searchString)
	{
		// A row budget shared across files. It sets each query's LIMIT and shrinks by each file's
		// row count; for example, 60 rows from the newest file leave LIMIT 40 for the next one,
		// and reaching 0 stops the loop.
		int MaxNum = 100;

		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	List<Dictionary<string,string>> results = new List<Dictionary<string, string>>();

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// ゴルフ場リスト
			string sql = "SELECT * FROM ms_golf_course_ds WHERE del_flg = 0 AND (golf_course_name LIKE '%" + EscapeSql(searchString) + "%' OR golf_course_address LIKE '%" + EscapeSql(searchString) + "%' OR golf_course_kana LIKE '%" + EscapeSql(KataHira.ToKatakana(searchString)) + "%' OR golf_course_kana LIKE '%" + EscapeSql(KataHira.ToHiragana(searchString)) + "%') LIMIT " + MaxNum.ToString();

			// The same text is matched anywhere in the name or address, and in the kana column in
			// both katakana and hiragana form, so a reading typed in either script finds the
			// course. Only rows with del_flg 0 are kept.
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			// SELECT * returns every column, so each record gets all of them. The first column's
			// list gives the row count, and every list has that same length.
			string FirstKey = resultDict.Keys.ElementAt(0).ToString();
			for (int j = 0; j < resultDict[FirstKey].Count; j++)
			{
				Dictionary<string,string> result = new Dictionary<string,string>();

				foreach (string key in resultDict.Keys) {
					// ToString turns a NULL column into empty text, so every record value is a
					// non-null string.
					result[key] = resultDict[key].ElementAt(j).ToString();
				}

				results.Add(result);
			}
			// Unlike the other list lookups, rows from several files can add up here until the
			// budget is spent.
			MaxNum -= resultDict[FirstKey].Count;
			if (MaxNum <= 0)
			{
				break;
			}
		}

		Dictionary<string,string>[] ret = results.ToArray();
		// The query has no ORDER BY, so this sort on golf_course_kana, using culture-sensitive
		// string.CompareTo, is the only ordering callers see.
		Array.Sort(ret, new GolfCourseNameComparer());

		Debug.Log("[ゴルフ場検索]:" + ret.Length);
		foreach(Dictionary<string,string> result in ret)
		{
			Debug.Log("ゴルフ場名:" + result["golf_course_name"]);
		}

		return ret;
	}

	//============================================
	// ゴルフ場リスト取得(100件以上)
	//============================================
	public static Dictionary<string,string>[] GetGolfCourseSearchOver(string searchString, int index)
	{ 	
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);
    	List<Dictionary<string,string>> results = new List<Dictionary<string, string>>();
    	// Opens files[0], the first entry after the ascending sort, and does not loop over files.
    	// With no file in the cache this index throws.
    	SQLiteDatabase sqlDB = new SQLiteDatabase(files[0]);
    	// Same filter as GetGolfCourseSearch but with no LIMIT, so every match is read and paging
    	// happens in memory below.
    	string sql = "SELECT * FROM ms_golf_course_ds WHERE del_flg = 0 AND (golf_course_name LIKE '%" + EscapeSql(searchString) + "%' OR golf_course_address LIKE '%" + EscapeSql(searchString) + "%' OR golf_course_kana LIKE '%" + EscapeSql(KataHira.ToKatakana(searchString)) + "%' OR golf_course_kana LIKE '%" + EscapeSql(KataHira.ToHiragana(searchString)) + "%')";
    	Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);
		string FirstKey = resultDict.Keys.ElementAt(0).ToString();
		// Pages of up to 100 rows start at index. With 250 matches, index 100 gives rows 100–199
		// and index 200 gives rows 200–249. An index at or past the count gives an empty array.
		int end = Mathf.Min(resultDict[FirstKey].Count,index+100);
		for (int j = index; j < end; j++)
		{
			Dictionary<string,string> result = new Dictionary<string,string>();
			foreach (string key in resultDict.Keys) {
				result[key] = resultDict[key].ElementAt(j).ToString();
			}
				results.Add(result);
		}

		Dictionary<string,string>[] ret = results.ToArray();
		// Only the rows inside the page are sorted by kana; the page boundaries follow the query's
		// row order.
		Array.Sort(ret, new GolfCourseNameComparer());

		Debug.Log("[ゴルフ場検索]:" + ret.Length);
		foreach(Dictionary<string,string> result in ret)
		{
			Debug.Log("ゴルフ場名:" + result["golf_course_name"]);
		}

		return ret;
	}

	//============================================
	// ソート用比較処理
	//============================================
	private class GolfCourseNameComparer : System.Collections.IComparer
	{
        /// <summary>
        /// Casts both items to record dictionaries and orders them by their golf_course_kana text.
        /// A record without that key throws KeyNotFoundException.
        /// </summary>
        public int Compare(object data1, object data2)
		{
			Dictionary<string,string> d1 = data1 as Dictionary<string,string>;
			Dictionary<string,string> d2 = data2 as Dictionary<string,string>;

			string d1name, d2name;

			d1name = d1["golf_course_kana"];
			d2name = d2["golf_course_kana"];
			return d1name.CompareTo(d2name);
		}
    }
	//============================================
	// コースリスト取得
	//============================================
	public static Dictionary<string,string>[] GetCourseList(string golfCourseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	List<Dictionary<string,string>> results = new List<Dictionary<string, string>>();

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// コースリスト
			string sql = "SELECT course_id,course_name FROM ms_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND del_flg = 0 ORDER BY sort_seq";

			Debug.Log("Query:" + sql);

			// ORDER BY sort_seq sets the list order and no re-sort follows, so callers get the
			// courses in that sequence. Deleted courses are left out.
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);
			System.Collections.Generic.List<object> resultCourseNameList = resultDict["course_name"];
			System.Collections.Generic.List<object> resultCourseIdList = resultDict["course_id"];

			for (int j = 0; j < resultCourseNameList.Count; j++)
			{
				Dictionary<string,string> result = new Dictionary<string,string>();
				result["course_name"] = resultCourseNameList[j].ToString();
				result["course_id"] = resultCourseIdList[j].ToString();
				results.Add(result);
			}
			// The first file that returns any course supplies the whole list.
			if (results.Count > 0)
			{
				break;
			}
		}

		return results.ToArray();
	}
	
	//============================================
	// ティリスト取得
	//============================================
	public static Dictionary<string, string>[] GetTeeList(string golfCourseID)
	{
		
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db" );
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
		Array.Sort(files, fileUpdateComparer);

		List<Dictionary<string, string>> results = new List<Dictionary<string, string>>();

		for (int i = files.Length - 1; i >= 0; i--) {
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// テイリスト
			string sql = "SELECT tee_id,tee_name,icon_class,sort_seq,tee_class FROM ms_tee_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND del_flg = 0";
			Dictionary<string, System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			// Each record holds the five selected columns as text, with NULL becoming empty.
			string FirstKey = resultDict.Keys.ElementAt(0).ToString();
			for (int j = 0; j < resultDict[FirstKey].Count; j++)
			{
				Dictionary<string,string> result = new Dictionary<string,string>();
				foreach (string key in resultDict.Keys) {
					result[key] = resultDict[key].ElementAt(j).ToString();
				}
				results.Add(result);
			}

			if (results.Count > 0)
			{
				break;
			}
		}
		Dictionary<string,string>[] ret = results.ToArray();
		// The rows are sorted by sort_seq through TeeSortComparer. With no tee rows the result is
		// an empty array.
		Array.Sort(ret, new TeeSortComparer());
		return ret;
	}

	//============================================
	// ソート用比較処理
	//============================================
	private class TeeSortComparer : System.Collections.IComparer
	{
		/// <summary>
		/// sort_seq arrives as text from ToString, so the order comes from string comparison: "10"
		/// sorts before "9" unless the values have equal width.
		/// </summary>
		public int Compare(object data1, object data2)
		{
			Dictionary<string,string> d1 = data1 as Dictionary<string,string>;
			Dictionary<string,string> d2 = data2 as Dictionary<string,string>;
			
			string d1name, d2name;
			
			d1name = d1["sort_seq"];
			d2name = d2["sort_seq"];
			return d1name.CompareTo(d2name);
		}
	}

	//============================================
	// マップ無しフラグ取得
	//============================================
	public static bool GetMapFileOnServerFlag(string golfCourseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	Array.Sort(files, fileUpdateComparer);

    	// -1 stays when there is no file, and that value ends up as false.
    	int result = -1;

		for (int i = files.Length-1; i >= 0; i--)
		{
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);

			// マップファイル存在フラグ
			string sql = "SELECT nomap_flg FROM ms_golf_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID);
			Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);

			// This is not wrapped in a try. If the course has no row, ElementAt(0) throws to the
			// caller, and a NULL flag gives empty text that Int32.Parse rejects.
			result = Int32.Parse(resultDict["nomap_flg"].ElementAt(0).ToString());
			// A positive flag ends the search. A zero flag lets older files be checked, so the
			// value from the last file read decides the result.
			if (result > 0)
			{
				Debug.Log("DB:" + files[i]);
				break;
			}
		}

		Debug.Log("マップ無しフラグ:" + result.ToString());

		// Returns true only when the flag read is exactly 0; any positive value or the -1 default
		// gives false.
		if (result == 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	//============================================
	// 初期のティ情報を取得する
	//============================================
	public static Dictionary<string,string> GetTeeDefault(string golfCourseID)
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db" );
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
		Array.Sort(files, fileUpdateComparer);
		
		List<Dictionary<string, string>> results = new List<Dictionary<string, string>>();
		for (int i = files.Length - 1; i >= 0; i--) {
			// データベース
			SQLiteDatabase sqlDB = new SQLiteDatabase(files[i]);
			
			// テイリスト
			string sql = "SELECT tee_id,tee_name,icon_class,sort_seq,tee_class FROM ms_tee_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND tee_class = 1";
			// Unlike GetTeeList, this keeps tee_class 1 rows without filtering on del_flg.
			Dictionary<string, System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQuery(sql);
			
			string FirstKey = resultDict.Keys.ElementAt(0).ToString();
			for (int j = 0; j < resultDict[FirstKey].Count; j++) {
				Dictionary<string,string> result = new Dictionary<string,string>();
				foreach (string key in resultDict.Keys) {
					result[key] = resultDict[key].ElementAt(j).ToString();
				}
				results.Add(result);
			}
			
			if (results.Count > 0) {
				break;
			}
		}
		Dictionary<string,string>[] ret = results.ToArray();
		Array.Sort(ret, new TeeSortComparer());
		// Returns the tee_class 1 tee with the lowest sort_seq text. If none exists, ret is empty
		// and indexing [0] throws.
		return ret[0];
	}

	// ============================================
	// DLしたDB読み込み(初回用)
	// ============================================
	public static SQLiteDatabase OpenDatabase()
	{
		// データベースファイル一覧取得
		string[] files = Directory.GetFiles(Application.temporaryCachePath, "golfdb.db");
		
		// ダウンロードした日時降順でソート
		var fileUpdateComparer = new FileUpdateComparer();
    	// Uses files[0], the first entry after the ascending sort; with no file in the cache the
    	// index throws.
    	Array.Sort(files, fileUpdateComparer);
    	
		// データベース
		SQLiteDatabase aSQLDB = new SQLiteDatabase(files[0]);
		// The connection stays open after this returns. The NotOpen lookups rely on it, and the
		// caller must pass this object to CloseDatabase when done.
		aSQLDB.Open();
		return aSQLDB;
	}

	//============================================
	// DBクローズ
	//============================================
	public static void CloseDatabase(SQLiteDatabase sqlDB)
	{
		// Disposes the connection opened by OpenDatabase. The same object cannot run NotOpen
		// queries again until Open is called.
		sqlDB.Close();
	}

	// ============================================
	// ゴルフ場名取得
	// ============================================
	public static string GetGolfCourseNameNotOpen(SQLiteDatabase sqlDB, string golfCourseID)
	{
		string result = string.Empty;
		
		// ゴルフ場名
		string sql = "SELECT golf_course_name FROM ms_golf_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID);
		// Runs on the connection already opened by OpenDatabase and reads only that one file, with
		// no fallback to other files.
		Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQueryNotOpenClose(sql);
		
		try
		{ 
			// No row, or a NULL or non-string value, gives an empty string, as in
			// GetGolfCourseName.
			result = resultDict["golf_course_name"].ElementAt(0) as string;
		}catch (Exception)
		{
			result = string.Empty;
		}
		
		Debug.Log("ゴルフ場名:" + result);
		
		return result;
	}

	// ============================================
	// コース名取得
	// ============================================
	public static string GetCourseNameNotOpen(SQLiteDatabase sqlDB, string golfCourseID, string courseID)
	{
		string result = string.Empty;
		
		// コース名
		string sql = "SELECT course_name FROM ms_course_ds WHERE golf_course_id = " + SqlNumber(golfCourseID) + " AND course_id = " + SqlNumber(courseID);
		// Needs the connection from OpenDatabase; an empty result is handled the same way as in
		// GetCourseName.
		Dictionary<string,System.Collections.Generic.List<object>> resultDict = sqlDB.ExecuteQueryNotOpenClose(sql);
		
		try
		{
			result = resultDict["course_name"].ElementAt(0) as string;
		}catch (Exception)
		{
			result = string.Empty;
		}
		
		Debug.Log("コース名:" + result);
		
		return result;
	}
}
