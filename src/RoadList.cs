/*
 * Builds and drives a list of road tasks from the shared Swordman progress array Roads and its
 * caps in roadsMax. Start fetches road data from the server when it is missing and then calls
 * initList, which adds one item per unfinished road. clickRoad checks the current step with
 * isFull, applies the reward locally, advances progress, reports it and redraws the item through
 * updateRoadItem. close plays the panel tweens backwards and destroys the object when they finish.
 */
using UnityEngine;

public class RoadList : MonoBehaviour {
	private Transform _boxPanel;
	
	/// <summary>
	/// Bonus text for the rule 7 road, indexed by Roads[7]; that value must stay below 12.
	/// </summary>
	private int[] ablityAdd = new int[]{50,100,150,200,250,300,350,400,450,500,550,600};
	
	private 	UIGrid grid;
	
	void Awake(){
		gameObject.name = "GodRoad";
		ApplicationInit.Init();
	}
	
	// Use this for initialization
	void Start () {
		_boxPanel = transform;
		// initList runs as the reply callback when Roads is still null, so the list is never built
		// before progress exists.
		if(Swordman.Instance.Roads == null)
		TelsavanSocket.SendSingleMessage(gameObject, UserCommand.RoadsInfo(),initList);
		else
			initList();
		
		
	}
	
	void initList(){
		grid = _boxPanel.Find("panel/List/View/Grid").GetComponent<UIGrid>();
		grid.repositionNow = true;
		
		// Roads 7 and 8 are added first; the loop stops two short of roadsMax.Length, which avoids
		// repeating them when roadsMax has nine entries.
		initItme(7);
		initItme(8);
		for(int i=0;i<Swordman.Instance.roadsMax.Length-2;i++)
		{
			initItme(i);
		}
	}
	
	void initItme(int i){
		// A road whose progress has reached its cap gets no item.
		if(Swordman.Instance.Roads[i] < Swordman.Instance.roadsMax[i] )
		{
			GameObject road = UILoader.load("Prefab/RoadItem",grid.gameObject);
			// The index is stored as the object name so clickRoad and updateRoadItem can parse it
			// back.
			road.name = ""+i;
			// Road ids are one-based and the step shown is the one after the current progress, so
			// Roads[2]=0 loads road 3, step 1.
			Roads ro = RoadsDao.getRoads(i+1,Swordman.Instance.Roads[i]+1);
			
			road.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/"+ro.icon);
			road.transform.Find("name").GetComponent<UILabel>().text = ro.name;
			road.transform.Find("detail").GetComponent<UILabel>().text = ro.comment;
			
			if(ro.rule==7){
				for(int k=0;k<3;k++)
				{
					GameObject go = road.transform.Find("Item"+k).gameObject;
					go.SetActive(false);
				}
				UILabel stxt = road.transform.Find("rewardL").GetComponent<UILabel>();
				// For example Roads[7]=2 shows a bonus of 150.
				stxt.text = "五项基础属性各加"+ablityAdd[Swordman.Instance.Roads[7]];
				road.transform.Find("rewardL").gameObject.SetActive(true);
			}else{
			for(int k=0;k<3;k++)
			{
				GameObject go = road.transform.Find("Item"+k).gameObject;
				go.SetActive(false);
				if(k<ro.item.Count)
				{
					go.SetActive(true);
					go.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/"+(ro.item[k][0]));
					go.transform.Find("Label").GetComponent<UILabel>().text = ""+ro.item[k][1];
				}
			}
				road.transform.Find("rewardL").gameObject.SetActive(false);
			}
			
			bool claimable = isFull(ro);
			
			UILabel stLabel = road.transform.Find("Status").GetComponent<UILabel>();
			road.transform.GetComponent<UIButton>();
			TweenAlpha tweenA = road.transform.Find("Status").GetComponent<TweenAlpha>();
			
			if(claimable){
				stLabel.text = "可领取";
				tweenA.enabled = true;
				stLabel.color = Color.green;
			}else{
				stLabel.text = "未完成";
				tweenA.enabled = false;
				stLabel.color = Color.red;
			}
		}
	}
	
	public void clickRoad(GameObject go){
		int i = int.Parse(go.name);
		Roads ro = RoadsDao.getRoads(i+1,Swordman.Instance.Roads[i]+1);
		bool claimable = isFull(ro);
				if(claimable)
				{
					if(ro.rule == 7){
						// The rule 7 step costs ten coin per point of n: n=5 takes 50 coin and 5
						// power.
						Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, -ro.n*10);
						Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power,-ro.n);
						TelsavanToast.MakeToast("境界提升成功！", gameObject);
						
						
						
					}else{
				for(int k=0;k<ro.item.Count;k++)
				{
					int type = StringUtils.GetIntValue(ro.item[k][0].ToString());
					int value = StringUtils.GetIntValue(ro.item[k][1].ToString());
					// Only reward types 200, 202, 203 and 205 change a stat; any other type is
					// skipped.
					switch(type){
					case 200:
						Swordman.Instance.Meridians = StringUtils.IncreaseIntValue(Swordman.Instance.Meridians,value);
						break;
					case 202:
						Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin,value);
						break;
					case 203:
						Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power,value);
						break;
					case 205:
						Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash,value);
						break;
					}

				}
						TelsavanToast.MakeToast("获取奖励成功！", gameObject);
					}
				GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);	
				// Progress is advanced after ro was loaded, so the reward sent is for the step
				// just claimed, and updateRoadItem then shows the next step.
				Swordman.Instance.Roads[i] = Swordman.Instance.Roads[i]+1;
				TelsavanSocket.SendMessageSilently(UserCommand.getRoadsReward(ro));
				updateRoadItem(go);		
		}else{
			TelsavanToast.MakeToast("条件不足！", gameObject);
		}
		
	}
	
	void updateRoadItem(GameObject go){
		int i = int.Parse(go.name);
		
		// Same drawing as initItme, but on an existing item.
		if(Swordman.Instance.Roads[i] <  Swordman.Instance.roadsMax[i] ){
			Roads ro = RoadsDao.getRoads(i+1,Swordman.Instance.Roads[i]+1);
			
			go.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/"+ro.icon);
			go.transform.Find("name").GetComponent<UILabel>().text = ro.name;
			go.transform.Find("detail").GetComponent<UILabel>().text = ro.comment;
			if(ro.rule!=7)
			{
			for(int k=0;k<3;k++)
			{
				GameObject tg = go.transform.Find("Item"+k).gameObject;
				tg.SetActive(false);
				if(k<ro.item.Count)
				{
					tg.SetActive(true);
					tg.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/"+(ro.item[k][0]));
					tg.transform.Find("Label").GetComponent<UILabel>().text = ""+ro.item[k][1];
				}
			}
				go.transform.Find("rewardL").gameObject.SetActive(false);
			}else{
				for(int k=0;k<3;k++)
				{
					GameObject tg = go.transform.Find("Item"+k).gameObject;
					tg.SetActive(false);
				}
				UILabel stxt = go.transform.Find("rewardL").GetComponent<UILabel>();
				stxt.text = "五项基础属性各加"+ablityAdd[Swordman.Instance.Roads[7]];
				go.transform.Find("rewardL").gameObject.SetActive(true);
			}
			
			bool claimable = isFull(ro);
			
			UILabel stLabel = go.transform.Find("Status").GetComponent<UILabel>();
			go.transform.GetComponent<UIButton>();
			TweenAlpha tweenA = go.transform.Find("Status").GetComponent<TweenAlpha>();
			if(claimable){
				stLabel.text = "可领取";
				tweenA.enabled = true;
				stLabel.color = Color.green;
			}else{
				stLabel.text = "未完成";
				tweenA.enabled = false;
				stLabel.color = Color.red;
			}
			
		}else{
			 // Removed immediately so the grid no longer counts it when Reposition runs.
			 DestroyImmediate(go);
			grid.Reposition();
		}
		
		
		if(i==7)
		{
			// isFull's rule 3 reads Roads[7], so the item named "3" is redrawn after road 7
			// advances.
			Transform s = _boxPanel.Find("panel/List/View/Grid/3");
			if(s!=null)
				updateRoadItem(s.gameObject);
		}
	}
	
	/// <summary>
	/// Returns whether the given step can be claimed now; rule 6 and any unlisted rule always give
	/// false.
	/// </summary>
	private bool isFull(Roads roads){
		bool claimable = false;
		switch(roads.rule)
		{
		case 0:
			// Rule 0 is claimable only while road 0 has no progress.
			claimable = Swordman.Instance.Roads[0] == 0;
			break;
		case 1:
			claimable = Swordman.Instance.GetVIP() >= roads.n;
			break;
		case 2:
			claimable = StringUtils.GetIntValue(Swordman.Instance.Step) >= roads.n;
			break;
		case 3:
			// Rule 3 is claimable while road 3 lags behind road 7.
			claimable = Swordman.Instance.Roads[3] < Swordman.Instance.Roads[7];
			break;
		case 4:
			claimable = Swordman.Instance.Jinmai[7] >= roads.n;
			break;
		case 5:
			claimable = Swordman.Instance.Jinmai[8] >= roads.n;
			break;
		case 6:
			break;
		case 7:
			claimable = (StringUtils.GetIntValue(Swordman.Instance.Coin) >= roads.n*10
				&& StringUtils.GetIntValue(Swordman.Instance.Power) >= roads.n);
			break;
		case 8:
			// Rule 8 is claimable while the VIP expiry is later than the server time.
			claimable = Swordman.Instance.vipTtl>Global.getServerTimestamp();
			break;
		}
		return claimable;
	}
	
	public void close(){
		
		TweenScale tweenS = _boxPanel.Find("panel").GetComponent<TweenScale>();
		TweenAlpha tweenA = _boxPanel.Find("panel").GetComponent<TweenAlpha>();
		// The alpha tween's finish callback destroys the list, so the object lives until the
		// closing animation ends.
		tweenA.SetOnFinished(this.exit);
		tweenS.PlayReverse();
		tweenA.PlayReverse();
	}
	private void exit()
	{
		Destroy(gameObject);
	}
}
