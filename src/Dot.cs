/// <summary>
/// Holds one effect record: its DotType kind, a damage amount, a round count and a skill name,
/// built through MakeDot or set property by property.
/// </summary>
public class Dot
{
	public enum DotType
	{
		Normal,
		Xuanyun
	}
	private Dot.DotType type;

	private int damage;

	private int round;

	private string skillName;

	/// <summary>
	/// Builds the record in one expression; the initializer writes the private skillName field
	/// directly, which a static member of the same class may do.
	/// </summary>
	public static Dot MakeDot(Dot.DotType t, int damage, int round, string skillName){
		return new Dot { Type = t , Damage = damage, Round = round, skillName = skillName};
	}

	public Dot.DotType Type {
		get {
			return this.type;
		}
		set {
			this.type = value;
		}
	}

	public int Round {
		get {
			return this.round;
		}
		set {
			this.round = value;;
		}
	}

	public string SkillName {
		get {
			return this.skillName;
		}
		set {
			this.skillName = value;
		}
	}

	public int Damage {
		get {
			return this.damage;
		}
		set {
			this.damage = value;
		}
	}

}
