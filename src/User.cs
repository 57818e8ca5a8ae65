/// <summary>
/// Holds the current account id in one static field shared process-wide.
/// </summary>
public class User
{
    public static string id;
}
