/*
 * Reads and writes Skill records in the Skills table, whose Content column holds JSON passed
 * through RC4.encode with UpdateHandler.GCK and read back through RC4.decode before LitJson maps
 * it. A static cache keyed by skill id is filled by every single-skill lookup through CacheUp but
 * is read only by GetSkill, so the other lookups always query the database.
 */
using System.Collections.Generic;

public class SkillDao
{

	private static Dictionary<int, Skill> cache = new Dictionary<int, Skill> ();
	public static List<Skill> GetSkillGroup (int[] skillIDs)
	{
		int count = skillIDs.Length;
		List<Skill> ret = new List<Skill> ();
		for (int i = 0; i < count; i++) {
						Skill s = null;
						// IDs below 1 become empty skills that carry that id; other ids are
						// loaded, or replaced by an empty Skill when missing. Example: [12, 0, 7]
						// gives three entries with DisplayOrder 0, 1 and 2, the middle one blank
						// with id 0.
						if (skillIDs [i] < 1) {
								s = new Skill ();								
								s.DisplayOrder = i;
								s.id = skillIDs [i];
						} else {
								s = LoadSkill (skillIDs [i]) ?? new Skill ();
								s.DisplayOrder = i;
						}

						ret.Add (s);
				}
		return ret;		
	}

	/// <summary>
	/// Returns the first row matching the given school and level, or null when there is none.
	/// </summary>
	public static Skill GetAvailableSkil (int school, int level)
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Skills  WHERE School =" + school + " and Level =" + level;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Skill ret = null;
		if (sqlResult != null && sqlResult.Read()) {
						ret = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						CacheUp (ret);
						sqlResult.Close ();
				}
		dbHelper.Finish ();
		return ret;
	}

	/// <summary>
	/// Only the table is emptied; skills already in the static cache stay there.
	/// </summary>
	public static void CleanTable ()
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "Delete  from Skills";
		dbHelper.Excute (sql);
		dbHelper.Finish ();
        
	}

	public static void AddEncodedRecord (int id, string content)
	{
		
		
		// The plain JSON is parsed first only to fill the Level and School columns, which the
		// level and school lookups filter on; Content stores the encoded text.
		Skill ret = LitJson.JsonMapper.ToObject<Skill> (content);
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "insert into Skills (ID, Content,Level, School) values  (" + id + ", '" + RC4.encode (content, UpdateHandler.GCK) + "'," + ret.lv + "," + ret.school + ")";
		dbHelper.Excute (sql);
		dbHelper.Finish ();
	}

	public static Skill  LoadSkill (int id)
	{

		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Skills  WHERE ID =" + id;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Skill ret = null;
		if (sqlResult != null && sqlResult.Read()) {
						ret = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						CacheUp (ret);
						sqlResult.Close ();
				}
		dbHelper.Finish ();
		return ret;
	}

	public static Skill  GetSkill (int id)
	{
		// A cached skill is returned without touching the database.
		if (cache.ContainsKey (id)) {
			return cache[id];		
		}
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Skills  WHERE ID =" + id;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Skill ret = null;
		if (sqlResult != null && sqlResult.Read()) {
						ret = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						// A decoded record whose id differs from the requested one yields null and
						// is not cached.
						if (ret.id != id) {
								sqlResult.Close ();
								dbHelper.Finish ();
								return null;
						}
						CacheUp (ret);
						sqlResult.Close ();
				}
		dbHelper.Finish ();
		return ret;
	}

	public static Skill GetSkillByLvAndSchool (int lv, int school)
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Skills  WHERE Level =" + lv + " and School = "+school;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Skill ret = null;
		if (sqlResult != null && sqlResult.Read()) {
						ret = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						CacheUp (ret);
						sqlResult.Close ();
				}
		dbHelper.Finish ();
		return ret;
	}

	/// <summary>
	/// The first write wins: a skill already cached under its id is never replaced, so the other
	/// lookups return freshly decoded objects while GetSkill keeps returning the first one.
	/// </summary>
	public static void CacheUp(Skill sk){
		if(!cache.ContainsKey(sk.id)){
			cache[sk.id] = sk;		
		}
	}

	/// <summary>
	/// Decodes every row in id order without adding anything to the cache.
	/// </summary>
	public static List<Skill> GetAllSkills ()
	{
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "select Content from Skills order by ID ASC";
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		List<Skill> ret = new List<Skill> ();
		while (sqlResult.Read()) {
						Skill skill = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
						ret.Add (skill);
				}
		sqlResult.Close ();
		dbHelper.Finish ();
		return ret;
	}
}
