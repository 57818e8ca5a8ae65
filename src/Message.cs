using System.Globalization;
using LitJson;

/// <summary>
/// One frame received from the server: a command letter, three digits and JSON, e.g. "w001{...}".
/// A frame of any other shape has the command '_' (ignored by MessageHandler).
/// </summary>
public class Message
{
    private char command = '_';
    private int id;
    private string json;
    private JsonData jsonData;
    private bool parsed;

    public Message(string frame)
    {
        if (frame != null && frame.Length >= 4 && char.IsLetter(frame[0])
            && int.TryParse(frame.Substring(1, 3), NumberStyles.None, CultureInfo.InvariantCulture, out id))
        {
            command = frame[0];
            json = frame.Substring(4);
        }
    }

    public char getCommand()
    {
        return command;
    }

    public int getId()
    {
        return id;
    }

    /// <summary>
    /// The frame's JSON object, or null when the frame has none or it is not a JSON object.
    /// </summary>
    public JsonData getJsonData()
    {
        if (!parsed)
        {
            parsed = true;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    JsonData data = JsonMapper.ToObject(json);
                    if (data != null && data.IsObject)
                    {
                        jsonData = data;
                    }
                }
                catch (JsonException e)
                {
                    LoggerHelper.Log("Bad frame: " + e.Message);
                }
            }
        }
        return jsonData;
    }
}
