/// <summary>
/// Holds twelve extra stat values as strings, each behind a plain property that stores and returns
/// the value unchanged, with no parsing or range checks.
/// </summary>
public class ExtPower
{
	/// <summary>
	/// The min and max values are separate strings, and nothing here checks that the minimum stays
	/// at or below the maximum.
	/// </summary>
	private string extMinDex;
	private string extMaxDex;
	private string extHp;
	private string extSpeed;
	private string extSkill;
	private string extAtk;
	private string extDef;
	private string extStamina;
	private string extCrt;
	private string extDodge;
	private string extHit;
	private string extPvp;


	/// <summary>
	/// Values stay as text, so callers must convert them to numbers before any arithmetic.
	/// </summary>
	public string ExtMinDex {
		get {
			return this.extMinDex;
		}
		set {
			this.extMinDex = value;
		}
	}

	public string ExtMaxDex {
		get {
			return this.extMaxDex;
		}
		set {
			this.extMaxDex = value;
		}
	}

	public string ExtHp {
		get {
			return this.extHp;
		}
		set {
			this.extHp = value;
		}
	}

	public string ExtSpeed {
		get {
			return this.extSpeed;
		}
		set {
			this.extSpeed = value;
		}
	}

	public string ExtSkill {
		get {
			return this.extSkill;
		}
		set {
			this.extSkill = value;
		}
	}

	public string ExtAtk {
		get {
			return this.extAtk;
		}
		set {
			this.extAtk = value;
		}
	}

    public string ExtDef
    {
		get {
			return this.extDef;
		}
		set {
			this.extDef = value;
		}
	}

    public string ExtStamina
    {
		get {
			return this.extStamina;
		}
		set {
			this.extStamina = value;
		}
	}

	public string ExtCrt {
		get {
			return this.extCrt;
		}
		set {
			this.extCrt =value;
		}
	}

	public string ExtDodge {
		get {
			return this.extDodge;
		}
		set {
			this.extDodge = value;
		}
	}

	public string ExtHit {
		get {
			return this.extHit;
		}
		set {
			this.extHit = value;
		}
	}

	/// <summary>
	/// Like every other setter here, this one accepts null or non-numeric text without complaint.
	/// </summary>
	public string ExtPvp {
		get {
			return this.extPvp;
		}
		set {
			this.extPvp = value;
		}
	}
}
