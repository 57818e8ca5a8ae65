/// <summary>
/// Counts battles by outcome in a Hashtable keyed by the private enum, where a missing key reads as
/// 0. AddOneBattle bumps the win or lose count. GetBattleTimes sums all four counters, though only
/// the two battle counters are written here.
/// </summary>
public class StateFramUtils
{
	private enum StateType{
		BattleWin=1,
		BattleLose=2,
		PvpWin=3,
		PvpLose=4
	}
	
	private System.Collections.Hashtable _States= new System.Collections.Hashtable();
	public StateFramUtils ()
	{
	}
	
	public void AddOneBattle(bool isWin){
		if(isWin){
			_States[StateType.BattleWin] = GetIntValue(StateType.BattleWin)+1;
		}else{
			_States[StateType.BattleLose] = GetIntValue(StateType.BattleLose)+1;
		}
	}
	
	public int GetBattleTimes(){
		int total = 0;
		total+= GetIntValue(StateType.BattleWin);
		total+=GetIntValue(StateType.BattleLose);
		total+=GetIntValue(StateType.PvpWin);
		total+=GetIntValue(StateType.PvpLose);
		return total;
	}
	
	private int GetIntValue(StateType t){
		int i = 0;
		if(_States.ContainsKey(t)){
			i = StringUtils.GetIntValue(_States[t].ToString());
		}
		return i;
	}
	
}
