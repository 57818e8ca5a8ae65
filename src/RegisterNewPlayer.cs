/*
 * Character creation: the player rotates three figures to pick one of three schools, gets a random
 * name and submits. Submitting sends the name and school with JumpToMain as the completion
 * callback. The first JumpToMain call queues four info requests with itself as the callback again.
 * The second reports role creation to the SDK and loads the GameMaster scene. Awake caches the
 * figures' starting positions and scales, which act as the three slots they rotate between.
 */
using UnityEngine;

public class RegisterNewPlayer : MonoBehaviour {

	private UILabel SchoolName;
	private UILabel SchoolDescription;
	private UILabel PlayerName;
	
	private GameObject Char1;
	private GameObject Char2;
	private GameObject Char3;
	
	private Vector3 Pos1;
	private Vector3 Pos2;
	private Vector3 Pos3;
	private Vector3 Scale1;
	private Vector3 Scale2;
	private Vector3 Scale3;
	
	/// <summary>
	/// While true, the next JumpToMain call fetches player data instead of leaving the screen.
	/// </summary>
	bool prepareToJump = true;
	
	/// <summary>
	/// 999 % 3 is 0, matching case 0 and school 1. A large start keeps step positive; a negative
	/// step would give -1 or -2 and fall to the default branch.
	/// </summary>
	int step = 999;
	int _School = 1;
	

	void Awake()
	{
		ApplicationInit.Init();

		ApplicationInit.uiRoot = gameObject;
		
		SchoolName = transform.Find("ChoosePlayer/School/Label").GetComponent<UILabel>();
		SchoolDescription = transform.Find("ChoosePlayer/Des/Label").GetComponent<UILabel>();
		PlayerName = transform.Find("Input_Name/NewName").GetComponent<UILabel>();
		Char1 = transform.Find("ChoosePlayer/char1").gameObject;
		Char2 = transform.Find("ChoosePlayer/char2").gameObject;
		Char3 = transform.Find("ChoosePlayer/char3").gameObject;
		
		Pos1 = Char1.transform.localPosition;
		Pos2 = Char2.transform.localPosition;
		Pos3 = Char3.transform.localPosition;
		
		Scale1 = Char1.transform.localScale;
		Scale2 = Char2.transform.localScale;
		Scale3 = Char3.transform.localScale;
	}


	public void StartToGame()
	{
		TelsavanSocket s = TelsavanSocket.MakeSocketMessageBox(gameObject);
		s.AddOnFinished(new EventDelegate.Callback(JumpToMain));
		s.SendMessage(SwordmanCommand.UpdatePlayerInfo(PlayerName.text,_School));
		// Stored locally right after sending, without waiting for the reply.
		Swordman.Instance.ScreemName = PlayerName.text;
		Swordman.Instance.School = _School.ToString();
	}

	public void JumpToMain()
	{

		if(prepareToJump)
		{
			TelsavanSocket s = TelsavanSocket.MakeSocketMessageBox(gameObject);
			s.AddMessage(SwordmanCommand.GetPlayerInfo());
			s.AddMessage(SwordmanCommand.GetResouceInfo());
			s.AddMessage(SwordmanCommand.GetGearsInfo());
			s.AddMessage(SwordmanCommand.GetEquipmentInfo());
			s.AddOnFinished(new EventDelegate.Callback(JumpToMain));
			s.SendMessages();
			// Cleared after sending, so the finished callback takes the second branch.
			prepareToJump = false;
			return;
		}

		Server curr = ServerDao.getServer(Global.LAST_SERVER);		
		// int.Parse throws if Lv, Coin or Vip is not numeric.
		LJSDK.Instance.setExtData("createRole",Swordman.Instance.Uid,
            Swordman.Instance.ScreemName,int.Parse(Swordman.Instance.Lv),curr.id,
            curr.name,int.Parse(Swordman.Instance.Coin),int.Parse(Swordman.Instance.Vip),Swordman.Instance.Guild);


		ScenceLoading.Loading(gameObject,"GameMaster");
	}
	
	public void RandomPlayerName()
	{
		PlayerName.text = NameUtils.GetName();
	}
	
	public void ChangeChar(GameObject go)
	{
		string sequence = go.name;
		// Any button not named "Right" counts as a step left.
		if(sequence == "Right")
		{
			step++;
		}
		else
		{
			step --;
		}
		
		// E.g. one Right click makes step 1000, and 1000 % 3 is 1: char3 moves to the front slot
		// at depth 80 and the school becomes 3.
		int index = step%3;
		switch(index)
		{
		case 1:
			GoChange(Char1,Pos2,Scale2,40);
			GoChange(Char2,Pos3,Scale3,40);
			GoChange(Char3,Pos1,Scale1,80);
			_School = 3;
			break;
			
		case 2:
			GoChange(Char1,Pos3,Scale3,40);
			GoChange(Char2,Pos1,Scale1,80);
			GoChange(Char3,Pos2,Scale2,40);
			_School = 2;
			break;
			
		case 0:
			GoChange(Char1,Pos1,Scale1,80);
			GoChange(Char2,Pos2,Scale2,40);
			GoChange(Char3,Pos3,Scale3,40);
			_School = 1;
			break;
			
		default:
			break;
		}
		
		RefreshDescription();
	}
	
	private void RefreshDescription()
	{
		SchoolName.text = GameUtils.GetSchoolName(_School);
		SchoolDescription.text = TextResource.Instance.Text("school.des."+_School);
	}

	public void GoChange(GameObject chars,Vector3 pos,Vector3 scale,int depth)
	{
		// Depth 80 draws the front figure above the two at 40.
		chars.GetComponent<UIWidget>().depth = depth;
		
		TweenPosition tp = chars.GetComponent<TweenPosition>();
		// The tweens restart from the current position and scale, so a figure stopped mid-move
		// continues smoothly to its new slot.
		tp.from = chars.transform.localPosition;
		tp.to = pos;
		tp.ResetToBeginning();
		tp.PlayForward();
		
		TweenScale ts = chars.GetComponent<TweenScale>();
		ts.from = chars.transform.localScale;
		ts.to = scale;
		ts.ResetToBeginning();
		ts.PlayForward();
	}

	void Start () {
		RandomPlayerName();
		// Shows school 1's text before any click.
		RefreshDescription();
	}
	
	void Update () {
	}
}
