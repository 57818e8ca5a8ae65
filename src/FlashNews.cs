/// <summary>
/// Holds a message's content and from strings as public fields.
/// </summary>
public class FlashNews
{
	public string content;
	public string from;
}
