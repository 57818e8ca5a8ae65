/*
 * Shows the player's gear from Swordman.Instance.Gears as a scrollable grid of icons in a panel
 * loaded from a prefab. CallGearRepo loads the panel and fills it through Load. Load rebuilds the
 * view from a hidden template, plays the scale-in tween and updates the count label. Action
 * handles button presses by the sender's GameObject name: opening the batch-sell panel, buying
 * storage, ticking per-class checkboxes into shouldSell, and SellAll, which uses those flags and
 * reloads. Exit plays the tween in reverse and destroys the panel when the tween finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class GearRepo : MonoBehaviour
{
	/// <summary>
	/// One flag per gear class, indexed by (int)GearClass. A value of 1 means SellAll sells that
	/// class and 0 means keep it; indexes 0–4 match the AutoSale_0 to AutoSale_4 checkboxes.
	/// </summary>
	private int[] shouldSell= new int[5];
	public GearRepo() {}
	/// <summary>
	/// The prefab is placed under the UI root of parent and filled at once, so the caller gets a
	/// populated panel.
	/// </summary>
	public static GearRepo CallGearRepo(GameObject parent){
		GameObject o= UILoader.load("Prefab/GearRepo",NGUITools.GetRoot(parent));
		GearRepo g=o.GetComponent<GearRepo> ();
		g.Load ();
		return  g;
	}
	
	public void Load(){
		List<Gear> repo=Swordman.Instance.Gears;
		// DestroyImmediate is used because Destroy would leave the old View alive until the end of
		// the frame, and the Find of "Repo/Gears/View/Grid" below could then return the old grid.
		Transform t= gameObject.transform.Find ("Repo/Gears/View");
		if(t!=null){
			DestroyImmediate(t.gameObject);
		}
		
		GameObject view_template= gameObject.transform.Find ("Repo/Gears/temp").gameObject;
		GameObject view= Instantiate (view_template) as GameObject;
		view.SetActive (true);
		view.name= "View";
		// Reparenting next to the template gives the clone the path that the grid lookup expects,
		// and the scale is reset afterwards to one.
		view.transform.parent= view_template.transform.parent;
		view.transform.localScale= Vector3.one;
		UIScrollView scrollView= view.GetComponent<UIScrollView>();
		
		UIGrid grid= gameObject.transform.Find ("Repo/Gears/View/Grid").GetComponent<UIGrid>();
		
		
		int n= repo.Count;
		for(int i=0;i<n;++i){
			Gear g= repo[i];
			GearIcon icon=GearIcon. MakeFullGearIcon(grid.gameObject,g,10);       
			// Each icon's background gets a drag handler tied to this view's scroll view, so
			// dragging on an icon scrolls the list.
			UIDragScrollView dragView= icon.transform.Find ("bg").gameObject.AddComponent<UIDragScrollView>();
			dragView.scrollView= scrollView;
			grid.AddChild(icon.transform);
		}
		
		TweenScale tween= gameObject.transform.Find("Repo").GetComponent<TweenScale>();
		tween.PlayForward();
		// Shows, for example, "12/40" for 12 gears out of a maximum of 40.
		gameObject.transform.Find ("Repo/ActionBar/Size/Cout").GetComponent<UILabel>().text=Swordman.Instance.Gears.Count+"/"+Swordman.Instance.MaxGearCount;
	}
	
	public void Exit(){
		TweenScale tween= gameObject.transform.Find("Repo").GetComponent<TweenScale>();
		// Close is queued for the end of the reverse tween, so the panel shrinks before it is
		// destroyed.
		tween.SetOnFinished(new EventDelegate.Callback(Close));
		tween.PlayReverse ();
	}
	
	private void Close(){
		Destroy (gameObject);
	}
	
	private void BuyRepo(){
		// BuyRepoComfirm is passed as the callback for this message.
		TelsavanSocket.SendSingleMessage (gameObject,SwordmanCommand.BuyRepoPostion (),new EventDelegate.Callback (BuyRepoComfirm));
	}
	
	private void  BuyRepoComfirm(){
		TelsavanToast.MakeToast (TextResource.Instance.Text ("repo.buyRepoConfrim"), gameObject);
		// Re-reads both the count and MaxGearCount, so the label shows the values current after
		// the purchase.
		gameObject.transform.Find ("Repo/ActionBar/Size/Cout").GetComponent<UILabel> ().text = Swordman.Instance.Gears.Count + "/" + Swordman.Instance.MaxGearCount;
		GameMaster.BorcastGameMaster (GameMaster.MasterResponse.RefreshDashBoard);
	}
	
	/// <summary>
	/// Each branch is a separate if that tests the sender's name.
	/// </summary>
	public void Action(GameObject o){
		string action= o.name;
		if(action.Equals("BatchSell")){
			// Opening the panel clears all five checkboxes and flags, so earlier choices do not
			// carry over.
			gameObject.transform.Find ("BatchSell/BattleConfig").gameObject.SetActive (true);
			for(int i=0; i<shouldSell.Length;++i){
				gameObject.transform.Find ("BatchSell/BattleConfig/Config/AutoSale_"+i+"/Sprite").GetComponent<UISprite> ().spriteName="unchecked";
				shouldSell[i]=0;
			}
		}
		
		if(action.Equals("Size")){
			// Cash is parsed from a string. Below 50, the tip offers CallPayment instead of
			// BuyRepo.
			if(StringUtils.GetIntValue(Swordman.Instance.Cash)<50){
				SwordmanTips.ShowTips(gameObject,TextResource.Instance.FormatedText("generic.not.have.enough.cash",new String[]{"购买5仓库位置","50"} ),SwordmanTips.Style.TwoButton,CallPayment);
			}else{
				SwordmanTips.ShowTips(gameObject,TextResource.Instance.Text("repo.buyRepo"),SwordmanTips.Style.TwoButton,this.BuyRepo);
			}
		}
		
		if(action.StartsWith("AutoSale_")){
			// "AutoSale_3" gives n = 3. The sprite name decides the toggle, and the flag is kept
			// in step with it.
			int n= StringUtils.GetIntValue(action.Replace("AutoSale_",string.Empty));
			UISprite sprite=gameObject.transform.Find ("BatchSell/BattleConfig/Config/AutoSale_"+n+"/Sprite").GetComponent<UISprite>();
			if(sprite.spriteName.Equals("unchecked")){
				sprite.spriteName="checked";
				shouldSell[n]=1;
			}else{
				sprite.spriteName="unchecked";
				shouldSell[n]=0;
			}
		}
		
		// Takes a single pass over the list. For example, with gears of classes 0, 2 and 0 and
		// shouldSell[0] = 1, guids becomes "A,C," (trailing comma included), total is the sum of
		// their Value(), and one gear remains.
		if("SellAll".Equals(action)){
			int count= Swordman.Instance.Gears.Count;
			List<Gear> remain= new List<Gear>();
			string guids= string.Empty;
			int total=0;
			for(int i=0;i<count;++i){
				Gear g= Swordman.Instance.Gears[i];
				int n= (int)g.GearClass;
				if(shouldSell[n]==1){
					guids=guids+g.Guid+",";
					total=total+ g.Value();
				}else{
					remain.Add(g);
				}
			}
			// The local list and the coin are updated here, before the sell message is sent.
			Swordman.Instance.Gears= remain;
			Swordman.Instance.Coin= StringUtils.IncreaseIntValue(Swordman.Instance.Coin,total);
			TelsavanSocket.SendMessageSilently(SwordmanCommand.SellGear(guids));
			gameObject.transform.Find ("BatchSell/BattleConfig").gameObject.SetActive (false);
			TelsavanToast.MakeToast(TextResource.Instance.FormatedText("gear.soldout",total.ToString()), gameObject);
			// Rebuilds the grid from the reduced list.
			Load();
		}
		
		
	}
	
	/// <summary>
	/// Scales the object up from 1.02 to 1.16 in 8 steps, then down from 1.15 to 1.03 in 7 steps,
	/// then restores its original scale.
	/// </summary>
	private IEnumerator ButtonFx(GameObject o){
		Transform t= o.transform;
		Vector3 s= t.localScale;
		for(int i=1;i<9;++i){
			float sc= 1+0.02f*i;               
			t.localScale= new Vector3(sc,sc,sc);
			yield return new WaitForSeconds(0.005f);
		}
		
		for(int i=0;i<7;++i){
			float sc= 1.15f-0.02f*i;               
			t.localScale= new Vector3(sc,sc,sc);
			yield return new WaitForSeconds(0.005f);
		}
		t.localScale= s;
	}
	
	void Start () {
	}
	
	void Update () {
	}
	private void CallPayment(){
		Payment.MakePayment (gameObject);
	}
}
