/*
 * Shows one PVP ranking row: MakePvpRankItem loads the row prefab under a parent, and Load fills
 * its labels and head sprite from a '#'-separated record.
 */
using UnityEngine;

public class PvpRankItem : MonoBehaviour {

	public PvpRankItem()
	{
	}

	public static PvpRankItem MakePvpRankItem(string w, GameObject parent, int pos) {
		GameObject item = UILoader.load("Prefab/PvpRank", parent);
		PvpRankItem comp = item.GetComponent<PvpRankItem>();
		comp.Load(w,pos);
		
		return comp;
	}
	
	void Load(string w,int pos)
	{
		if(string.IsNullOrEmpty(w))
			return;
		LoggerHelper.Log (w);
		// Fields are read by position: name, head sprite suffix, combat power, level; a record
		// with fewer than four fields throws here.
		string[] arr = w.Split(new char[]{'#'});
		
		transform.Find("detail/Head/Name").GetComponent<UILabel>().text = "[000000]"+arr[0]+"[-]";
		transform.Find("detail/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/head_"+arr[1]);

		transform.Find("detail/Head/pvpState").GetComponent<UILabel>().text=string.Format("[6633ff]战斗力:[-] [33ff33]{0}[-]",arr[2]);
		transform.Find("detail/Head/border/Lv").GetComponent<UILabel>().text = "Lv. "+arr[3];
		UILabel rank = transform.Find("detail/Rank").GetComponent<UILabel>();
		// Ranks 1 to 3 get larger text from 66-pos*11 (55, 44, 33); every later rank uses 22.
		if(pos<4){
					rank.fontSize = 66-pos*11;
		}else
					rank.fontSize = 22;
		rank.text=pos.ToString();
		
		
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
