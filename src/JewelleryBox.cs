/*
 * Shows counted items from Swordman.Instance.Items as a scrollable icon grid, in either jewellery
 * mode or potion mode, using one shared prefab. CallJewelleryBox and CallPotionBox load the prefab
 * and fill it at once. CallEmptyJewelleryBox returns it unfilled, so a caller can set SetCallBack
 * first, because the click callback is attached to icons only while LoadJewelleryBox runs.
 * ReLoadJewelleryBox rebuilds the grid in the last mode used. Exit calls the close callback, then
 * reverses the tween and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
public class JewelleryBox : MonoBehaviour
{
	private Callback<int> _callback;

	private Callback _OnClose;

	/// <summary>
	/// Remembers the last mode so ReLoadJewelleryBox can repeat it.
	/// </summary>
	private bool _IsJewellery =true;//false is potion

	public JewelleryBox()
	{
	}

	public void SetOnClose(Callback c)
	{
		this._OnClose=c;
	}

	public void SetCallBack(Callback<int> c){
		this._callback=c;
	}

	public void SetTitle(string name){
		gameObject.transform.Find("Repo/bg/Label").GetComponent<UILabel>().text =name;
	}

	public void SetTag(string tag){
		gameObject.transform.Find("Empty").GetComponent<UILabel>().text=tag;
	}

	public static JewelleryBox CallEmptyJewelleryBox(GameObject parent){
		GameObject o= UILoader.load("Prefab/Jewellerybox",NGUITools.GetRoot(parent));
		return o.GetComponent<JewelleryBox> ();
	}

	public static JewelleryBox CallPotionBox(GameObject parent){
		GameObject o= UILoader.load("Prefab/Jewellerybox",NGUITools.GetRoot(parent));
		JewelleryBox g=o.GetComponent<JewelleryBox> ();   
		g.LoadJewelleryBox (false);
		g.SetTag ("没有仙草");
		g.SetTitle ("仙草囊");
		return  g;
	}

	public static JewelleryBox CallJewelleryBox(GameObject parent){
		GameObject o= UILoader.load("Prefab/Jewellerybox",NGUITools.GetRoot(parent));
		JewelleryBox g=o.GetComponent<JewelleryBox> ();        
		g.LoadJewelleryBox (true);
		return  g;
	}

	public void ReLoadJewelleryBox(){
		LoadJewelleryBox (this._IsJewellery);
	}

	public void LoadJewelleryBox(bool isJewellery){
		this._IsJewellery = isJewellery;
		List<Gear> _gears = new List<Gear> ();

		// Items maps an ID string to a count. The template is built before the count is checked.
		foreach(KeyValuePair<string,int> row in Swordman.Instance.Items){			
			Gear ge =GearDao.GetGearTemplateByID(StringUtils.GetIntValue(row.Key)).ToGear();
			// Entries with a count below 1 are skipped.
			if(row.Value<1)
			{
				continue;
			}
			ge.Limit=row.Value;
			// Jewellery mode keeps IDs 30000–30999, and potion mode keeps 31000–31999.
			if(isJewellery)
			{
				if(ge.GearID>29999 && ge.GearID <31000){
					_gears.Add(ge);
				}
			}
			else{
				if(ge.GearID>30999 && ge.GearID <32000){
					_gears.Add(ge);
				}
			}
		}

		if(!isJewellery)
		{
			// Potion mode also adds templates 200 and 201 when their counts are positive. Their
			// Limit is set in the loop below.
			if(Swordman.Instance.GetMeridians()>0)
			{
				Gear ge =GearDao.GetGearTemplateByID(200).ToGear();
				_gears.Add(ge);
			}
			if(Swordman.Instance.GetTransmigration()>0)
			{
				Gear ge =GearDao.GetGearTemplateByID(201).ToGear();
				_gears.Add(ge);
			}
		}

		// The "Empty" label shows only when no gear qualifies.
		gameObject.transform.Find("Empty").gameObject.SetActive(_gears.Count == 0);
		
		// DestroyImmediate is used, as in GearRepo, so the Grid lookup below finds the new clone
		// rather than the old one.
		Transform t= gameObject.transform.Find ("Repo/Gears/View");
		if(t!=null){
			DestroyImmediate(t.gameObject);
		}
		
		GameObject view_template= gameObject.transform.Find ("Repo/Gears/temp").gameObject;
		GameObject view= Instantiate (view_template) as GameObject;
		view.SetActive (true);
		view.name= "View";
		view.transform.parent= view_template.transform.parent;
		view.transform.localScale= Vector3.one;
		UIScrollView scrollView= view.GetComponent<UIScrollView>();
		
		UIGrid grid= gameObject.transform.Find ("Repo/Gears/View/Grid").GetComponent<UIGrid>();
		
		
		foreach(Gear g in _gears)
		{
			if(g.GearID==200)
			{
					g.Limit=Swordman.Instance.GetMeridians();
			}
			if(g.GearID==201)
			{
				g.Limit=Swordman.Instance.GetTransmigration();
			}

			JewelleryIcon icon=JewelleryIcon.MakeJewelleryIcon(grid.gameObject,g,10,g.Limit);
			if(this._callback!=null)
			{
				icon.SetOnClick(this._callback);
			}
			// Names each icon by ID, for example "30005_Jewellery".
			icon.gameObject.name=g.GearID+"_Jewellery";
			UIDragScrollView dragView= icon.transform.Find ("Bg").gameObject.AddComponent<UIDragScrollView>();
			dragView.scrollView= scrollView;
			grid.AddChild(icon.transform);
		}
		// Lays out the grid once, after all the icons are added.
		grid.Reposition();
		
		// Resets the view's progress bar to 0 for the new list.
		gameObject.transform.Find ("Repo/Gears/View/ui").GetComponent<UIProgressBar>().value=0;
		TweenScale tween= gameObject.transform.Find("Repo").GetComponent<TweenScale>();
		tween.PlayForward();		
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void Exit(){
		// The close callback runs when closing starts, before the tween plays and before the panel
		// is destroyed.
		if(_OnClose!=null)
		{
			_OnClose.Invoke();
		}
		TweenScale tween= gameObject.transform.Find("Repo").GetComponent<TweenScale>();
		tween.SetOnFinished(new EventDelegate.Callback(Close));
		tween.PlayReverse ();
	}
	
	private void Close(){
		Destroy (gameObject);
	}	
}
