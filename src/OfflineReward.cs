/// <summary>
/// NewObject returns a new instance holding the same three field values.
/// </summary>
public class OfflineReward
{
	public string i;
	public int b;
	public int m;
	public OfflineReward NewObject(){
		return new OfflineReward(){i=i,b=b,m = m};
	}
}
