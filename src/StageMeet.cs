/*
 * Plain record of an encounter's fields with an empty constructor and no behaviour.
 */
using System.Security;

public class StageMeet{
	public int id;
	public string name;
	public string comment;
	public int probability;
	public int exp;
	public int gold;
	public int energy;
	public int classDrop1;
	public int classDrop2;
	public int classDrop3;
	public StageMeet(){
	}
}
