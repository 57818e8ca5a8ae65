/*
 * Stores and reads the game server list in the local SQLite server table. initServer replaces the
 * whole table with comma-separated server strings. Each getter runs a query, maps the five columns
 * id, name, ip, port and status into a Server, and releases the reader and the DBHelper before
 * returning. getServerStatus turns a status code into a display label.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
public class ServerDao
{
		
	/// <summary>
	/// Each entry must split into exactly five fields in the order id, name, ip, port, status;
	/// empty entries and entries with any other field count are skipped, so a name containing a
	/// comma drops that server.
	/// </summary>
	public static void initServer(String[] serverInfo)
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		dbHelper.clearTable ("server");
		for (int i = 0; i < serverInfo.Length; i++) {
			String s = serverInfo[i];
			if(!String.IsNullOrEmpty(s)){
				String[] info = s.Split(',');
				//info[0] id info[1] name info[2] ip info[3] port info[4] status
				if(info.Length == 5){
					dbHelper.InsertIntoPrepare ("server", new String[]{"SERVER_ID", "SERVER_NAME", "SERVER_IP", "SERVER_PORT", "SERVER_STATUS"}, info);
				}
			}
		}
		dbHelper.Finish ();
	}	
	
	public static Server getServer(int id){
		// Id 0 stands for the default server, which is looked up by Global.DEFAULT_IP and
		// Global.DEFAULT_PORT instead.
		if (id == 0)
			return getServerByIp (Global.DEFAULT_IP, Global.DEFAULT_PORT);
		Server server = new Server ();
		DBHelper dbHelper = DBManager.getDBHelper ();
		SqliteDataReader sqlResult = dbHelper.ExecuteQuery ("select * from server where SERVER_ID = " + id);
		
		if(sqlResult.Read()) {
			server.id = sqlResult.GetInt32(0);
			server.name = sqlResult.GetString(1);
			server.ip = sqlResult.GetString(2);
			server.port = sqlResult.GetInt32(3);
			server.status = sqlResult.GetInt32(4);
		}else{
			// A missing id yields a Server with id 0, the same id that getServer treats as the
			// default.
			server.id = 0;
		}
		sqlResult.Dispose ();
		dbHelper.Finish ();
		return server;
	}
	
	public static Server getServerByIp(String ip, int port){
	
		Server server = new Server ();
		DBHelper dbHelper = DBManager.getDBHelper ();
		// Single quotes are doubled so the ip can sit inside a quoted SQL literal.
		String safeIp = ip == null ? ip : ip.Replace ("'", "''");
		SqliteDataReader sqlResult = dbHelper.ExecuteQuery ("select * from server where SERVER_IP = '" + safeIp + "' and SERVER_PORT = " + port);
		
		if(sqlResult.Read()) {
			server.id = sqlResult.GetInt32(0);
			server.name = sqlResult.GetString(1);
			server.ip = sqlResult.GetString(2);
			server.port = sqlResult.GetInt32(3);
			server.status = sqlResult.GetInt32(4);
		}
		sqlResult.Dispose ();
		dbHelper.Finish ();
		return server;
	}
	
	public static Server getRecommendServer(){
		
		
		Server server = new Server ();
		DBHelper dbHelper = DBManager.getDBHelper ();
		// Sorts by lowest status first and breaks ties by highest id, so a status 0 server,
		// labelled recommended, wins, and the newest of those comes first.
		SqliteDataReader sqlResult = dbHelper.ExecuteQuery ("select * from server order by SERVER_STATUS ASC, SERVER_ID DESC limit 1");
		
		if(sqlResult.Read()) {
			server.id = sqlResult.GetInt32(0);
			server.name = sqlResult.GetString(1);
			server.ip = sqlResult.GetString(2);
			server.port = sqlResult.GetInt32(3);
			server.status = sqlResult.GetInt32(4);
		}
		sqlResult.Dispose ();
		dbHelper.Finish ();
		return server;
	}
		
	/// <summary>
	/// Codes 0 to 3 map to recommended, normal, high load and registration closed; any other code
	/// reads as offline.
	/// </summary>
	public static String getServerStatus(int status){
		switch (status) {
		case 0:
			return "推荐";
		case 1:
			return "正常";
		case 2:
			return "负载高";
		case 3:
			return "关闭注册";
		default:
			return "离线";
		}
	}
	
	public static Dictionary<int, Server> getServerList(){
		
		Dictionary<int, Server> ret = new Dictionary<int, Server>();
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		SqliteDataReader sqlResult = dbHelper.ExecuteQuery ("select * from server order by SERVER_STATUS ASC");
		
		while (sqlResult.Read()) {
			
			Server server = new Server ();
			
			server.id = sqlResult.GetInt32(0);
			server.name = sqlResult.GetString(1);
			server.ip = sqlResult.GetString(2);
			server.port = sqlResult.GetInt32(3);
			server.status = sqlResult.GetInt32(4);
			
			// Dictionary.Add throws if a SERVER_ID appears twice.
			ret.Add(server.id, server);
		}
		
		sqlResult.Dispose ();
		dbHelper.Finish ();
				
		return ret;
	}
}
