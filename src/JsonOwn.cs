/*
 * Turns JSON text into nested dictionaries, lists and primitive values, so callers read the result
 * with casts instead of typed classes. Deserialize parses the whole text and hands the root to
 * ToObject, which recurses through every object and array.
 */
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Parses JSON text into plain objects: objects become Dictionary&lt;string, object&gt;, arrays
/// List&lt;object&gt;, numbers long (or double when not whole), and strings, bools and null as they are.
/// </summary>
public static class JsonOwn
{
    public static object Deserialize(string json)
    {
        // Null or empty input gives null without parsing.
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            // Everything is copied out by ToObject before the using block disposes the document,
            // whose elements can't be read afterwards.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToObject(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            // Malformed text also gives null, the same result as the JSON literal null.
            return null;
        }
    }

    private static object ToObject(JsonElement el)
    {
        switch (el.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JsonProperty prop in el.EnumerateObject())
                {
                    // When a key repeats, the later value overwrites the earlier one.
                    dict[prop.Name] = ToObject(prop.Value);
                }
                return dict;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in el.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return el.GetString();
            case JsonValueKind.Number:
                long l;
                // 42 becomes long 42; 0.5, or a whole number too large for long, becomes double.
                if (el.TryGetInt64(out l))
                {
                    return l;
                }
                return el.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
