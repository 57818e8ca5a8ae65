/*
 * A map list entry that shows a stage's name, background, comment and recommended level. It offers
 * three actions: switching the current PVE map, queueing the stage's boss battle, or opening a
 * sweep of the boss stage. Awake caches the child widgets that Setup later fills. The two boss
 * actions need at least one boss coin and send "Exit" up the hierarchy once their checks pass.
 */
using UnityEngine;

public class PveMapItem : MonoBehaviour
{
	/// <summary>
	/// Set to the stage's target ID only when it is positive, otherwise stays 0. ChallengeBoss
	/// looks it up and only exits if that gives null.
	/// </summary>
	int boss = 0;
	UILabel _StageName;
	UILabel _Comment;
	UI2DSprite _Bg;
	Stage _Stage;
	int mapid;
	public void SetMap()
	{
		Swordman.Instance.MapID = mapid;
		SendMessageUpwards("Exit",SendMessageOptions.DontRequireReceiver);
		TelsavanToast.MakeToast("关卡切换为：" + _StageName.text,gameObject);
		TelsavanSocket.SendMessageSilently(SwordmanCommand.ChangePveMap(mapid));
	}

	public void Setup(Stage s)
	{
		_Stage = s;
		Setup(s.name,s.icon,s.cid,s.comment);
		transform.Find("Lv").GetComponent<UILabel>().text = TextResource.Instance.Text("mapitem.recommendedlv")+s.lv;
		transform.Find("boss/Label").GetComponent<UILabel>().text = TextResource.Instance.Text("mapitem.boss");

		if(s.targetID >0)
		{
			boss = s.targetID;
		}

		// The sweep button is hidden when the player's step is at or below this stage's cid; e.g.
		// step 5 with cid 5 hides it.
		if(StringUtils.GetIntValue(Swordman.Instance.Step) <= s.cid)
		{
			transform.Find("Sweep").gameObject.SetActive(false);
		}
	}
	

	void Setup(string name,string stagebg,int cid,string comment)
	{
		_StageName.text = name;
		_Bg.nextSprite = SpriteUtil.GetSprite("misc/stage/stage"+cid);
		mapid = cid;
		_Comment.text = comment;
	}

	public void ChallengeBoss()
	{
		if(StringUtils.GetIntValue(Swordman.Instance.BossCoin)<1)
		{
			TelsavanToast.MakeToast(TextResource.Instance.Text("battle.noBossCoin"),gameObject);
			return;
		}
		Stage s = StageDao.GetStage(boss);
		if(s!=null)
		{
			Swordman.Instance.AddNextBattle(boss);
			TelsavanToast.MakeToast(TextResource.Instance.Text("mapitem.addBoss")+s.name,gameObject);
			// A coin is spent only when the boss stage was found.
			Swordman.Instance.BossCoin = StringUtils.DecreaseIntValue(Swordman.Instance.BossCoin,1);
		}
		SendMessageUpwards("Exit",SendMessageOptions.DontRequireReceiver);
	}

	public void TrySweep()
	{
		int vip = Swordman.Instance.GetVIP();
		if(vip < 2)
		{
			SwordmanTips.SimpleTip(gameObject,TextResource.Instance.Text("vip.sweep"));
			return;
		}
		if(StringUtils.GetIntValue(Swordman.Instance.BossCoin)<1)
		{
			TelsavanToast.MakeToast(TextResource.Instance.Text("battle.noBossCoin"),gameObject);
			return;
		}
		// Uses _Stage.targetID directly rather than the boss field.
		Stage s = StageDao.GetStage(_Stage.targetID);
		Sweep.ShowSweep(gameObject,s);
		SendMessageUpwards("Exit",SendMessageOptions.DontRequireReceiver);
	}

	// Use this for initialization
	void Awake () {
		// Done in Awake so the labels and sprite exist before Setup is called on a new entry.
		_StageName = transform.Find("name").GetComponent<UILabel>();
		_Comment = transform.Find("Comment").GetComponent<UILabel>();
		_Bg = transform.Find("bg").GetComponent<UI2DSprite>();
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
