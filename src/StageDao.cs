/*
 * Reads and writes Stage records in the Stage table, where Content holds JSON passed through
 * RC4.encode with UpdateHandler.GCK and decoded again before LitJson maps it. Only GetStage uses
 * the static cache keyed by stage id; the list queries decode every matching row afresh. setValue
 * writes a key/value pair into the config table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageDao
{
	private static Dictionary<int, Stage> cache = new Dictionary<int, Stage>();
	/// <summary>
	/// Empties the table but leaves the static cache in place, so GetStage can still return stages
	/// that were removed.
	/// </summary>
	public static void  CleanTable ()
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "Delete  from Stage";
		dbHelper.Excute (sql);
		dbHelper.Finish ();
		
	}

	public static Stage GetStage (int stageID){
		
		if (cache.ContainsKey(stageID)) {
			return cache[stageID];		
		}
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Stage  WHERE ID =" + stageID;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Stage ret = null;
		if (sqlResult!= null && sqlResult.Read ()) {
						ret = LitJson.JsonMapper.ToObject<Stage> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						// A record whose cid differs from the requested id yields null. A match
						// equals stageID, which ContainsKey has just ruled out, so cache.Add never
						// meets a duplicate key.
						if(ret.cid != stageID) {
							sqlResult.Close ();
							dbHelper.Finish ();
							return null;
						}
						cache.Add(ret.cid, ret);
						sqlResult.Close ();
				}
		dbHelper.Finish ();
		return ret;		
	}

	public static List<Stage> GetPveStageGroup (int group)
	{
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		int[] StageGroup = GameUtils.getInstance ().StageGroup;
		// StageGroup holds boundary pairs and group counts from 1: group g reads ids above
		// StageGroup[2(g-1)] up to and including StageGroup[2(g-1)+1]. Example: group 2 uses
		// elements 2 and 3. A group below 1 or past the last pair throws IndexOutOfRangeException.
		string sql = "select Content from Stage  WHERE ID >"+StageGroup[2 * (group-1)]+" and ID <= "+StageGroup[2*(group-1)+1]+"   order by ID ASC";

		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		List<Stage> ret = new List<Stage> ();
		while (sqlResult.Read()) {
						Stage s = LitJson.JsonMapper.ToObject<Stage> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						ret.Add (s);
						
				}
		sqlResult.Close ();
		dbHelper.Finish ();
		return ret;
	}

	public static List<Stage> GetPveStage ()
	{
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		// Only ids below 1000 are returned by this query.
		string sql = "select Content from Stage  WHERE ID < 1000 order by ID ASC";
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		List<Stage> ret = new List<Stage> ();
		while (sqlResult.Read()) {
						Stage s = LitJson.JsonMapper.ToObject<Stage> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						ret.Add (s);
						
				}
		sqlResult.Close ();
		dbHelper.Finish ();
		return ret;
	}

	public static List<Stage> GetAllRecordInDecoded ()
	{
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Stage order by ID ASC";
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		List<Stage> ret = new List<Stage> ();
		while (sqlResult.Read()) {
						Stage stage = LitJson.JsonMapper.ToObject<Stage> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						ret.Add (stage);
				}
		sqlResult.Close ();
		dbHelper.Finish ();
		return ret;
	}
	
	public static void AddEncodedRecord (int id,string content)
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "insert into Stage (ID, Content) values  (" + id + ", '" + RC4.encode (content, UpdateHandler.GCK) + "')";
		dbHelper.Excute (sql);
		dbHelper.Finish ();
	}
	
	public static void setValue(string key,string value){
    	DBHelper dbHelper = DBManager.getDBHelper ();
    	
    	// Key and value are trimmed and their single quotes doubled. REPLACE overwrites an
    	// existing row only where a unique constraint on KEY conflicts, and a null key or value
    	// throws at Trim.
    	string sql = "replace into config (`KEY`, `VALUE`) VALUES ('"+key.Trim().Replace("'", "''")+"', '"+value.Trim().Replace("'", "''")+"')";
    	dbHelper.Excute(sql);
    	dbHelper.Finish();
    }
}
