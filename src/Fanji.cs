/// <summary>
/// Pairs an Attack with a bool Target flag, both plain stored properties.
/// </summary>
public class Fanji
{
	private Attack attack;
	private bool target;

	public Attack Attack {
		get {
			return this.attack;
		}
		set {
			this.attack = value;
		}
	}

	public bool Target {
		get {
			return this.target;
		}
		set {
			this.target = value;
		}
	}
}
