/// <summary>
/// Holds a meridian entry's name, level, comment, demandid and stat fields, with no behaviour.
/// </summary>
public class Meridians
{
	public int id;
	public string name;
	public int lv;
	public string comment;
	public int demandid;
	public int strength;
	public int speed;
	public int def;
	public int skill;
	public int stamina;
	public int hp;
	public int maxatk;
	public int atk;
}
