/// <summary>
/// Holds one enemy's avatar number plus its hit points, maximum hit points, attack, name and level,
/// all kept as strings; only the Hp setter does more than store the value.
/// </summary>
public class Enemy
{
    private int avatorID;

	private string hp;

	private string maxhp;

	private string at;

	private string name;

	private string lv;

	public int AvatorID {
		get {
			return this.avatorID;
		}
		set {
			this.avatorID = value;
		}
	}

	public string Maxhp {
		get {
			return this.maxhp;
		}
		set {
			this.maxhp = value;
		}
	}

    public string Hp
    {
		get {
			return this.hp;
		}
		set {

            // The cap uses whatever Maxhp holds at that moment, so set Maxhp before Hp; e.g. with
            // Maxhp "100", value "150" stores "100" while "80" is kept.
            if (StringUtils.GetIntValue(value) < StringUtils.GetIntValue(this.Maxhp))
            {
                this.hp = value;
            }
            else
            {
                this.hp = this.Maxhp;
            }
		}
    }

    public string At
    {
		get {
			return this.at;
		}
		set {
			this.at =value;
		}
	}

    public string Name
    {
		get {
			return this.name;
		}
		set {
			this.name =value;
		}
	}

    public string Lv
    {
		get {
			return this.lv;
		}
		set {
			this.lv =value;
		}
	}
}
