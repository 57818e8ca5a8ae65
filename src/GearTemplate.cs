/*
 * Holds one row of gear template data and turns it into a Gear. ToGear copies the fields and
 * resolves both type codes through ChooseType, then Gear.MakeUp reloads the template by id and
 * computes stats.
 */
using System;
using System.Security;

public class GearTemplate{	
	public int gear_id;
	public int icon;
	public int material;
	public string name;
	public int limit;
	public int classLevel;
	public int postion;
	public int lv;
	public int type;
	public int type2;
	public int ext;
	public int ext2;
	public string comment;
	public int suit;
	public Gear ToGear(){
		Gear g = new Gear();
		g.GearName = name;
		g.GearClass = (GameUtils.GearClass)classLevel;
		g.GearID = gear_id;
		g.Icon = icon.ToString();
		g.Limit = limit;
		g.Gearlv = lv;
		g.Material = (GameUtils.Material)material;
		g.Postion = (GameUtils.GearPostion)postion;
		g.Suit = suit;
		g.Type = ChooseType( type);
		g.Type2 = ChooseType(type2);
		g.MakeUp();
		return g;
	}
	/// <summary>
	/// Codes below 16 are fixed types. Integer Random.Range excludes its upper bound: 16, 17 and 18
	/// pick within 1-5, 6-10 and 11-15; 23-25 pick from the same groups minus their top value; 26
	/// and 27 pick one of those codes and resolve it; 28 gives 5, 10 or 15.
	/// </summary>
	public int ChooseType(int type){
		if(type < 16){
			return type;
		}
		switch (type){
		case 16:
			return UnityEngine.Random.Range(1,6);
		case 17:
			return UnityEngine.Random.Range(6,11);
		case 18:
			return UnityEngine.Random.Range(11,16);
			
		case 23:
			return UnityEngine.Random.Range(1,5);
		case 24:
			return UnityEngine.Random.Range(6,10);
		case 25:
			return UnityEngine.Random.Range(11,15);
			
		case 26:
			return ChooseType(UnityEngine.Random.Range(23,26));
		case 27:
			return ChooseType(UnityEngine.Random.Range(16,19));
		case 28:
			return (UnityEngine.Random.Range(1,4)*5);
		default:return type;
		}
	}
}
