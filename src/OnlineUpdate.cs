/*
 * Downloads a file from a URL taken from config, and checks it once a second. While loading it
 * moves the ProcessBar slider; once done it writes the bytes to the persistent data path, named
 * after the URL's last segment, then stops polling.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class OnlineUpdate : MonoBehaviour {
	private WWW w;
	private string remoteAddress;

	void Start () 
	{
		remoteAddress = ConfigDao.getStringValue("online_update_address");

		// The coroutine runs up to its first yield at once, so w is assigned before CheckProcess
		// first runs a second later.
		StartCoroutine(OnlineUpdateReource(remoteAddress));
		InvokeRepeating("CheckProcess",1f, 1f);

	}
	void CheckProcess()
	{
		if (w.error != null) 
		{
			Debug.Log("Download Error: " + w.error);
		}

		if (!w.isDone)
		{
			UISlider p = GameObject.Find("ProcessBar").GetComponent<UISlider>();
			p.value = w.progress;
		}
		else 
		{
			// The file name is the text after the last '/' of the address.
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, remoteAddress.Substring(remoteAddress.LastIndexOf('/') + 1)),w.bytes);
			w = null;
			Debug.Log("is done.");
			CancelInvoke("CheckProcess");
			Debug.Log("repeat task has been cancelled.");
		}

	}
	void Update () {

	}

	public IEnumerator OnlineUpdateReource(string url)
	{
		w = new WWW(url);
		yield return w;
	}

}
