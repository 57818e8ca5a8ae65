using LitJson;

/// <summary>
/// Lenient reader over a JSON object: missing keys give 0, "" or null instead of throwing.
/// </summary>
public class TelsavanJson
{
    private JsonData data;

    public TelsavanJson(JsonData data)
    {
        this.data = data;
    }

    public bool IsKeyExist(string key)
    {
        return Global.JsonDataContainsKey(data, key);
    }

    public JsonData GetJsonData(string key)
    {
        if (!IsKeyExist(key))
        {
            return null;
        }
        return data[key];
    }

    public TelsavanJson GetTelsavanJson(string key)
    {
        return new TelsavanJson(GetJsonData(key));
    }

    /// <summary>
    /// Numbers and numeric strings; 0 when missing or not a number.
    /// </summary>
    public int GetIntValue(string key)
    {
        JsonData value = GetJsonData(key);
        if (value == null)
        {
            return 0;
        }
        if (value.IsInt)
        {
            return (int)value;
        }
        if (value.IsLong)
        {
            return (int)(long)value;
        }
        if (value.IsDouble)
        {
            return (int)(double)value;
        }
        int result;
        if (value.IsString && int.TryParse(((string)value).Trim(), out result))
        {
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Strings as they are, anything else as its JSON text (numbers as digits); "" when missing.
    /// </summary>
    public string GetStringValue(string key)
    {
        JsonData value = GetJsonData(key);
        if (value == null)
        {
            return string.Empty;
        }
        if (value.IsString)
        {
            return (string)value;
        }
        return value.ToJson();
    }

    public string ToJsonString()
    {
        if (data == null)
        {
            return "null";
        }
        return data.ToJson();
    }
}
