/*
 * Holds build, version and server settings as constants, along with shared mutable state: the
 * network flag, a time offset and the last server index. It also has helpers for a user identifier
 * that falls back to the device ID, a resource version kept in PlayerPrefs, key checks on LitJson
 * objects, a floor-style binary search over sorted ints, and Unix time conversions.
 * getServerTimestamp relies on TIME_FIX being set elsewhere. Until then TIME_FIX is 0 and the
 * local clock is returned as is.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Global {
	/* 设置渠道属性 */
	public const string PRODUCT_CODE = "YOUR_PRODUCT_CODE";
	public const string PRODUCT_NAME = "大家来修真";
	public const string PACKAGE_NAME = "com.dorrelio.swordman";   // ios 为 BundleId
	public const string KEY_PASSWORD = "YOUR_KEY_PASSWORD";


	/* 设置版本信息 */
	public const string BUNDLE_VERSION = "1.0.10";
	public const string BUNDLE_VERSION_SHORT = "1.0";
	public const int BUNDLE_VERSION_CODE = 3;

	
	/* 设定服务器连接信息 */
	public const string DEFAULT_IP = "203.0.113.10";//外网IP地址
	public const int DEFAULT_PORT = 4103;//端口号
	public const string DEFAULT_SERVER = "电信一服";//服务器名称
	
	public const long MAX_COMMUNICATION_TIMEOUT = 30;
	public const int CLIENT_CHANNEL_ID = 1;
	public const int GAME_VERSION = 1;
    public const int CLIENT_RESOURCE_Version = 0;

	public static bool DEV = false;
	/// <summary>
	/// Built at compile time from DEFAULT_IP with a fixed port and path, so changing DEFAULT_IP
	/// also changes this value.
	/// </summary>
	public const string PAYMENT_CALLBACK = "http://"+DEFAULT_IP + ":890/lj/callback.php";
	public volatile static string dataPath = string.Empty;
	public volatile static string dbFile = string.Empty;
	
	public volatile static bool NETWORK_STATE;

	/// <summary>
	/// Seconds subtracted from the local Unix time in getServerTimestamp. It starts at 0.
	/// </summary>
	public volatile static int TIME_FIX;

	public volatile static int LAST_SERVER;

	public volatile static int hideKey = 1;

	public static string GetUC()
	{
		// With no SSO ID, the device identifier is used with its hyphens removed.
		if(UserInfo.isSSOIDNull())
		{
			string deviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier;
			deviceID = deviceID.Replace("-",string.Empty);
			return deviceID;
		}
		return UserInfo.getSSOID();
	}


	public const string APP_CODE = "YOUR_APP_CODE";


    public static void SetResourceVersion(int version)
    {
        // Negative versions are stored as 0. GetRsourceVersion clamps again on read, and gives 0
        // when the key was never set.
        if(version < 0)
            version = 0;
        PlayerPrefs.SetInt("global.resource.version", version);
        
    }
    public static int GetRsourceVersion()
    {
        int v = PlayerPrefs.GetInt("global.resource.version");
        if(v < 0 )
        {
            v = 0;
        }
        return v;
    }

    public static bool JsonDataContainsKey(JsonData data, string key)
    {
        bool found = false;
        if(data == null)
            return found;

        if(!data.IsObject)
            return found;
        
        // JsonData implements IDictionary, so an object's keys can be tested with Contains.
        System.Collections.IDictionary dic = data;
        if(dic == null)
            return found;

        if (dic.Contains(key))
        {
            found = true;
        }
        return found;
    }

    public static bool JsonDataContainsKey(JsonData data, string[] key)
    {
        bool found = false;
        if(data == null)
            return found;
        
        if(!data.IsObject)
            return found;
        
        System.Collections.IDictionary dic = data;
        if(dic == null)
            return found;

        // Starts true and is cleared by any missing key, so an empty key array gives true for any
        // JSON object.
        found = true;
        for(int i=0;i<key.Length;i++)
        {
            if (!dic.Contains(key[i]))
            {
                found = false;
            }
        }
        return found;
    }

	/// <summary>
	/// Expects array sorted ascending. Returns value's index, or the index of the element just
	/// below it when value lies strictly between two neighbours; e.g. {10,20,30} with 25: mid 1,
	/// 20&lt;25&lt;30, returns 1. Returns -1 when value is below the first element, above the last,
	/// or the array is empty.
	/// </summary>
	public static int BinarySearch(int[] array, int value)
	{
		int low = 0;
		int high = array.Length-1;
		while(low <= high)
		{
			int mid = (low+high)/2;
			if(value == array[mid])
			{
				return mid;
			}
			
			if(mid+1 < array.Length && value < array[mid+1] && value > array[mid])
			{
				return mid;
			}
			
			if(value < array[mid])
			{
				high = mid-1;
			}
			
			if(value > array[mid])
			{
				low = mid+1;
			}
		}
		
		return -1;
	}

    public static int getTimestamp(){
        // Whole seconds since 1970-01-01 UTC, truncated to int.
        System.TimeSpan cha = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1,0,0,0,System.DateTimeKind.Utc));
        return (int)cha.TotalSeconds;
    }
    
    public static int getServerTimestamp(){
        return getTimestamp() - TIME_FIX;
    }
    
    public static System.DateTime getDateTime(int time){
        // This start has Local kind, so ToLocalTime leaves it unchanged and the seconds are added
        // to local midnight of 1970-01-01.
        System.DateTime dtStart = new System.DateTime(1970, 1, 1,0,0,0,0,System.DateTimeKind.Local);
        return dtStart.AddSeconds(time).ToLocalTime();
    }
    
    public static string getTimeData(System.DateTime dt){
        return dt.ToString("yyyy-MM-dd");
    }
    
    public static string getTimeData(int time){
        return getDateTime(time).ToString("yyyy-MM-dd");
        
    }
}
