/// <summary>
/// Builds outgoing MessageStructure objects in layers: a blank one, then one carrying the user's
/// token in t, then one that also sets command, then one that also sets m to an empty string.
/// Subclasses start from whichever layer fits their payload.
/// </summary>
public class CommandBase
{
    internal static MessageStructure CreateMessageStructure()
    {
        return new MessageStructure();
    }

    internal static MessageStructure CreateMessageStructureWithToken()
    {
        MessageStructure cmd = CreateMessageStructure();
        cmd.t = UserInfo.getToken();

        return cmd;
    }

    internal static MessageStructure CreateMessageStructureWithToken(string command)
    {
        MessageStructure cmd = CreateMessageStructureWithToken();
        cmd.command = command;

        return cmd;
    }

    internal static MessageStructure CreateMessageStructureWithTokenAndNullMessage(string command)
    {
        MessageStructure cmd = CreateMessageStructureWithToken(command);
        cmd.m = string.Empty;

        return cmd;
    }
}
