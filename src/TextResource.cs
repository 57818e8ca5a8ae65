using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// Text table, read from the embedded resource TextResource.json (key -> text). A missing key
/// gives the key itself.
/// </summary>
public class TextResource
{
    private static TextResource instance;
    private Dictionary<string, string> texts;

    private TextResource()
    {
        using (Stream stream = typeof(TextResource).Assembly.GetManifestResourceStream("TextResource.json"))
        using (StreamReader reader = new StreamReader(stream))
        {
            texts = JsonMapper.ToObject<Dictionary<string, string>>(reader.ReadToEnd());
        }
    }

    public static TextResource Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TextResource();
            }
            return instance;
        }
    }

    public string Text(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        LoggerHelper.Log("TextResource: no text for key " + key);
        return key;
    }

    /// <summary>
    /// string.Format of the key's text, e.g. "{0}" placeholders.
    /// </summary>
    public string FormatedText(string key, params object[] args)
    {
        return string.Format(Text(key), args);
    }
}
