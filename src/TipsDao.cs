/// <summary>
/// Empty class with no fields or methods, holding no data or behaviour.
/// </summary>
public class TipsDao
{
	
}
