/*
 * Wraps a Mono.Data.Sqlite connection to one database file and returns query results as a map from
 * column name to a list of that column's values, one per row. ExecuteQuery opens and closes its
 * own connection on each call. ExecuteQueryNotOpenClose needs Open to have been called first and
 * leaves the connection open for Close.
 */
using UnityEngine;
using System.Data;
using System.Collections.Generic;

using Mono.Data.Sqlite;

// SQLiteDB用クラス
public class SQLiteDatabase
{
	/// <summary>
	/// Null until Open runs and again after Close; ExecuteQueryNotOpenClose uses it directly.
	/// </summary>
	private IDbConnection m_dbConnection;
	private string 	m_connectPath = string.Empty;

	//============================================
	// データベースパスセット
	//============================================
	public SQLiteDatabase(string dbPath)
	{
		//DBパス
		m_connectPath = @"URI=file:" + dbPath;
	}

	//============================================
	// DBオープン
	//============================================
	public void Open()
	{
		//DBオープン
		m_dbConnection = new SqliteConnection(m_connectPath);
		// Each Open builds a new connection from the stored connection string.
		m_dbConnection.Open();
	}

	//============================================
	// DBクローズ
	//============================================
	public void Close()
	{
		//DBクローズ
		m_dbConnection.Dispose();
		// Clearing the field marks the object as closed, so a later query must open again.
		m_dbConnection = null;
	}
	
	//============================================
	// SQLクエリ実行
	//============================================
	public Dictionary<string,List<object>> ExecuteQuery(string query)
	{
		//DBオープン
		Open();
		//コマンドビルド
		IDbCommand dbCommand = m_dbConnection.CreateCommand();
		dbCommand.CommandText = query;
		//SQL発行
		IDataReader reader = dbCommand.ExecuteReader();

		// Keys are added before any row is read, so every selected column has a list even when no
		// row comes back. Each row appends one value to every list, so all lists share one length.
		Dictionary<string,List<object>> result = new Dictionary<string,List<object>>();
		string[] keys = new string[reader.FieldCount];
		for (int i = 0; i < reader.FieldCount; i ++)
		{	
			keys[i] = reader.GetName(i);
			result[keys[i]] = new List<object>();
		}
		
		while (reader.Read()) 
		{
			for (int i = 0; i < reader.FieldCount; i ++)
			{
				result[keys[i]].Add(reader.GetValue(i));
			}
		}
		
		//リーダーを閉じる
		reader.Close();
		reader = null;
		
		//コマンド後始末
		dbCommand.Dispose();
		dbCommand = null;

		//DBクローズ
		Close();
		
		return result;
	}

	//============================================
	// SQLクエリ実行(開けて閉じるをしなくて問題ない時用)
	//============================================
	public Dictionary<string,List<object>> ExecuteQueryNotOpenClose(string query)
	{
		//コマンドビルド
		IDbCommand dbCommand = m_dbConnection.CreateCommand();
		// Uses m_dbConnection as it is, so Open must have been called first; the connection is
		// left open here.
		dbCommand.CommandText = query;
		//SQL発行
		IDataReader reader = dbCommand.ExecuteReader();
		
		Dictionary<string,List<object>> result = new Dictionary<string,List<object>>();
		string[] keys = new string[reader.FieldCount];
		for (int i = 0; i < reader.FieldCount; i ++)
		{	
			keys[i] = reader.GetName(i);
			result[keys[i]] = new List<object>();
		}
		
		while (reader.Read()) 
		{
			for (int i = 0; i < reader.FieldCount; i ++)
			{
				result[keys[i]].Add(reader.GetValue(i));
			}
		}
		
		//リーダーを閉じる
		reader.Close();
		reader = null;
		
		//コマンド後始末
		dbCommand.Dispose();
		dbCommand = null;
		
		return result;
	}
}
