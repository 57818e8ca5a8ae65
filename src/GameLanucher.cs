/*
 * Runs the launch sequence: on first run it copies bundled files from streaming assets to
 * persistent storage, then initialises the app, checks the network and asks the server for version
 * numbers. Start hides the progress panel, fills the file list and then either starts the Sync
 * coroutine or calls RemoveStudioLogo directly; both paths end in RemoveStudioLogo. Its socket
 * callback, CheckUpdateComplete, chooses between an app upgrade prompt, a hot-fix download and
 * loading the Welcome scene. During a download, CheckUpdateState polls every 0.3 s to pump
 * ResmgrNative, update the progress bar and quit after a long stall, and OnDownloadComplete
 * records the new resource version.
 */
using UnityEngine;
using System.Collections.Generic;
using ImmortalSoul;
using System.Collections;
using System.IO;
using System;

/**
 * 启动器
 */
public class GameLanucher : MonoBehaviour
{

	private string UpdateServerAddress = "http://localhost:8080/update/ios";

	private string _MaskName = string.Empty;
	private UnityEngine.GameObject _studio_logo; //Studio的Logo容器

	/// <summary>
	/// Relative file paths, each appended to both the streaming assets root and the persistent
	/// root; entry 0 is the file whose presence marks a completed first run.
	/// </summary>
	private ArrayList _FileList = new ArrayList (); //文件列表
	private string _DataBasePath = string.Empty; //包内路径
	public static volatile string PreUpdateSQL;

	/// <summary>
	/// Static volatile values compared in CheckUpdateComplete, GameVersion against
	/// Global.GAME_VERSION and ResourceVersion against the stored resource_version;
	/// OnDownloadComplete saves ResourceVersion once every download has finished.
	/// </summary>
	public static volatile int ResourceVersion;
	public static volatile int GameVersion;
	private UILabel _UpateState;
	private GameObject _ProcessPanel;
	private UISlider _processbar;

	/// <summary>
	/// Stall detection state: DownloadSize is the last download size seen and StalledChecks counts
	/// consecutive polls in which it did not change.
	/// </summary>
	private int StalledChecks;
	private int DownloadSize;
	
	void Awake ()
	{
		_studio_logo = this.gameObject.transform.Find ("studio_logo").gameObject;
		
		_ProcessPanel = this.gameObject.transform.Find ("Update_Process_Panel").gameObject;
		_UpateState = this.gameObject.transform.Find ("Update_Process_Panel/p/state_label").GetComponent<UILabel> ();
		_processbar = _ProcessPanel.GetComponentInChildren<UISlider> ();
		ApplicationInit.uiRoot = this.gameObject;
	}
	
	void Start ()
	{
		// The panel stays hidden until OnUpdateStart shows it, and CheckUpdateState skips progress
		// updates while it is hidden.
		_ProcessPanel.SetActive (false);
		// Init must run first, because CheckFristRun reads _FileList[0], which Init adds.
		Init ();
		CheckFristRun ();
	}
	
	/**
	 * 检查首次运行情况，如果发现无对应文件，则释放出文件。
	 **/
	public void CheckFristRun ()
	{

		// Only the first listed file is tested; if it exists, the whole copy step is skipped.
		if (!File.Exists (Application.persistentDataPath + _FileList [0])) {
			Debug.Log ("File Sysytem Is Not SYNCed.");
			StartCoroutine ("Sync");
			this.gameObject.transform.Find ("FristRunning/Label").gameObject.SetActive (true);
		} else {
			RemoveStudioLogo ();
		}
	}

	//初始化需要释放的文件列表
	void Init ()
	{
		_DataBasePath = Application.streamingAssetsPath;
		_FileList.Add ("/Swordman.sqlite");

		Swordman.Reset ();
	}

	void Update ()
	{
		
	}
	
	//同步内外磁盘空间资源的文件
	IEnumerator Sync ()
	{

		// Files already present in persistent storage are left as they are, so repeated runs copy
		// only the missing ones.
		int count = _FileList.Count;
			
		for (int i = 0; i < count; i++) {
			string from = _DataBasePath + _FileList [i];
			string to = Application.persistentDataPath + _FileList [i];
			if (!System.IO.File.Exists (to)) {

				// Creates every missing parent directory of the target before anything is written.
				CheckTargetDir (to);
				// On iPhone the bundled file is read straight from disk and copied, then the
				// target path is passed to NoICoudBackup.
				if(Application.platform == RuntimePlatform.IPhonePlayer){
					System.IO.File.WriteAllBytes (to, System.IO.File.ReadAllBytes (from));
					NoICoudBackup(to);
					yield return new WaitForSeconds(1f);
					break;
				}
				WWW file = new WWW (from);
				yield return file;
				
				
				// A load error shows a tip and the loop moves on; RemoveStudioLogo still runs
				// after the loop.
				if (file.error != null) {

					new UITips (this.gameObject).show ("Error", file.error.Normalize());
					Debug.LogError (file.error);
					file.Dispose ();
					
				} else {

					if (file != null && file.isDone) {
					
						// Where the source is a URL containing "://", as on Android, the bytes can
						// only come from the WWW download; otherwise the file is read directly
						// from disk.
						if (from.Contains ("://")) {
							System.IO.File.WriteAllBytes (to, file.bytes);
						} else {
							System.IO.File.WriteAllBytes (to, System.IO.File.ReadAllBytes (from));			
						}
						file.Dispose ();
					}
				}	
			} else {
				Debug.Log("Target File is Exist :"+to);
			}				
		}
		
		RemoveStudioLogo ();
	}
	
	/// <summary>
	/// Builds each directory prefix of target and creates any that are missing, skipping the last
	/// segment as the file name. Example: /a/b/c.sqlite splits into empty, a, b and c.sqlite, which
	/// gives the prefixes /, /a/ and /a/b/ where the separator is '/'.
	/// </summary>
	private void CheckTargetDir (string target)
	{
		Debug.Log (target);
		if (!string.IsNullOrEmpty (target)) {
						string[] dirs = target.Split ('/');
						string dir = string.Empty;
						for (int i = 0; i < dirs.Length - 1; i++) {
								dir += dirs [i] + System.IO.Path.DirectorySeparatorChar;
								if (string.IsNullOrEmpty (dir)) {
										continue;
								} else if (!Directory.Exists (dir)) {
										Directory.CreateDirectory (dir);
								}
						}
				}
	}
	
	private void GotoUpdatePage ()
	{
		Exit();
	}

	private void Exit ()
	{
		Debug.Log ("Exit Application When Game Lanuch.");
		Application.Quit ();
	}

	//启动进入登录页面
	public void RemoveStudioLogo ()
	{

		// This runs on both the first-run path and the normal path, so app initialisation happens
		// only after the bundled files are in place.
		ApplicationInit.Init ();
		ApplicationInit.uiRoot = this.gameObject;
		
		Destroy (_studio_logo);
		
		checkVersion ();
		
		// With no network, the tip's button quits the app and no server request is sent.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			new UITips().hiddenButton(true).show("网络错误", "没有发现可用的网络，请打开网络并确保可访问互联网后再重试。",new EventDelegate.Callback(Exit)).hiddenButton(true);
			return;
		}
		
		TelsavanSocket socket = TelsavanSocket.MakeSocketMessageBox (this.gameObject);
		// CheckUpdateComplete runs when the socket finishes the system update request and reads
		// GameVersion and ResourceVersion at that moment.
		socket.AddOnFinished (new EventDelegate.Callback (CheckUpdateComplete));
		socket.SendMessage (SystemCommand.GetSystemUpdateMessage ());
		
	}

	/// <summary>
	/// Clears the cached server table whenever the stored bundle version code differs from
	/// Global.BUNDLE_VERSION_CODE, then stores the current code; PlayerPrefs.GetInt returns 0 for a
	/// missing key, so a fresh install also clears the table.
	/// </summary>
	private void checkVersion(){
		int version = PlayerPrefs.GetInt ("global.bundle.versionCode");
		if (version != Global.BUNDLE_VERSION_CODE) {
			DBHelper dbHelper = DBManager.getDBHelper ();
			dbHelper.clearTable("server");
			dbHelper.Finish();
			
			PlayerPrefs.SetInt ("global.bundle.versionCode", Global.BUNDLE_VERSION_CODE);
		}
	}
	
	private void SystemInfoHandler (string msg, Exception err)
	{
		if (err == null) {
			Debug.Log ("SERVER INFO:" + msg);
		
		} else {
			Debug.Log (err.ToString ());
		}
	}
	
	private void IosUpgrade ()
	{
		IosPlugin.RedirectToUpdatePage("APP_STORE_ID_PLACEHOLDER");
		Exit ();
	}

	private void CheckUpdateComplete ()
	{
		// Example: with Global.GAME_VERSION 5, GameVersion 5, stored resource_version 12 and
		// ResourceVersion 13, the game check fails and the hot-fix branch runs. An app upgrade
		// always takes priority over a resource update.
		int cache_res_ver = ConfigDao.getIntValue ("resource_version");
		
		if (GameVersion > Global.GAME_VERSION) {

			new UITips ().hiddenButton (true).show ("版本升级", "游戏版本已经升级，请更新。", new EventDelegate.Callback (GotoUpdatePage));

		} else if (ResourceVersion > cache_res_ver) {
			 
			Debug.Log("Start to check hotfix resource list");

			// The mask's name is kept so OnUpdateStart can find and destroy the mask once
			// ResmgrNative has finished initialising.
			GameObject loadingMask = ScenceLoading.CreateLoadingMask(0.75f);
			_MaskName = loadingMask.name;

			ResmgrNative.Instance.BeginInit (ConfigDao.getStringValue ("update_server_address"), new System.Action<System.Exception> (OnUpdateStart), this.GetWantList (), 1, true);

			// Polling starts before any download is queued, so the stall counter also runs through
			// the init phase.
			InvokeRepeating ("CheckUpdateState", 0.1f, 0.3f);
						
		} else {
			LoggerHelper.Log("客户端无需更新。");
			JumpToWelcome();
		}
	}

	/// <summary>
	/// Splits the comma-separated update_mojo config value into the list passed to ResmgrNative,
	/// both for BeginInit and for GetNeedDownloadRes.
	/// </summary>
	private List<string> GetWantList(){
		List<string> wantlist = new List<string> ();
		string[] splitString = ConfigDao.getStringValue ("update_mojo").Split (',');
		foreach (string s in splitString) {
			wantlist.Add (s);		
		}
		return wantlist;
	}

	/// <summary>
	/// The loading mask is removed on both outcomes; on an init error only a log line is written,
	/// while polling keeps running and its stall check later shows the error tip.
	/// </summary>
	private void OnUpdateStart (System.Exception err)
	{
		Debug.Log ("Start to Update");
		GameObject loading = GameObject.Find(_MaskName);
		Destroy(loading);

		if (err == null) {
			
			// Cleared before downloads are queued, because CheckUpdateState reads progress and
			// download size from this state.
			ResmgrNative.Instance.taskState.Clear ();
			
			_ProcessPanel.SetActive (true);

			System.Collections.Generic.IEnumerable<LocalVersion.ResInfo> sequence = ResmgrNative.Instance.GetNeedDownloadRes (this.GetWantList ());
			foreach (LocalVersion.ResInfo res in sequence) {
				res.Download (new System.Action<LocalVersion.ResInfo, System.Exception> (UpdateHandler.FileHandler), true);
			}
			
			Debug.Log ("Task :" + ResmgrNative.Instance.GetTaskCount () + " | Runner :" + ResmgrNative.Instance.GetRunnerCount ());
			
			ResmgrNative.Instance.WaitForTaskFinish (new System.Action (this.OnDownloadComplete));
			
		} else {
			Debug.Log ("Happend Error When Check Hotfix :" + err.Message);
		}
	}

	private void OnDownloadComplete ()
	{
		// resource_version is stored only after every download finishes, so an interrupted update
		// is retried on the next launch.
		ConfigDao.setIntValue ("resource_version", ResourceVersion);
		StopCheckUpdateState ();
		Debug.Log ("Update Complete");
		JumpToWelcome ();
	}

	private void JumpToWelcome ()
	{
		Application.LoadLevel ("Welcome");
	}

	private void StopCheckUpdateState ()
	{
		if (IsInvoking ("CheckUpdateState")) {
			CancelInvoke ("CheckUpdateState");	
		}
	}

	private void CheckUpdateState ()
	{
		
		// Hides the first-run label that CheckFristRun may have shown, because the progress panel
		// takes its place.
		this.gameObject.transform.Find ("FristRunning/Label").gameObject.SetActive (false);
		// Advances ResmgrNative once per poll before its task state is read.
		ResmgrNative.Instance.Update (); 
		
		if (DownloadSize == ResmgrNative.Instance.taskState.downloadsize) {			
			StalledChecks++;			
		} else {
			StalledChecks = 0;
			DownloadSize = ResmgrNative.Instance.taskState.downloadsize;
		}
		
		// Quits after more than 300 consecutive polls with an unchanged download size; at the 0.3
		// s repeat rate that is about 90 s.
		if (StalledChecks * 0.2f > 60) {
			new UITips().hiddenButton(true).show("网络错误", "游戏更新时发生错误，请稍后再尝试。",new EventDelegate.Callback(Exit));
			StopCheckUpdateState();
			return;
		}
		
		// Before OnUpdateStart shows the panel there is no download progress to display.
		if (!_ProcessPanel.activeSelf) {
			return;
		}

		_UpateState.text = ResmgrNative.Instance.taskState.ToString ();
		
		_processbar.value = ResmgrNative.Instance.taskState.per ();
	}
	
	private void NoICoudBackup(string path){
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			IosPlugin.NoCloud(path);
		} 
	}
	
	private void CheckResource(){
		UpdateServerAddress = ConfigDao.getStringValue("update_server_address");
	}
}
