/*
 * Searches a JSON tree depth-first, in document order, and returns the value of the first property
 * named keyToFind; primitive values, and trees with no match, give null.
 */
using Newtonsoft.Json.Linq;

public static class JsonHelper
{
    public static JToken? SearchJson(JToken json, string keyToFind)
    {
        return json switch
        {
            JObject jsonObject => jsonObject
                .Properties()
                .Select(p => p.Name == keyToFind ? p.Value : SearchJson(p.Value, keyToFind))
                .FirstOrDefault(result => result != null),
            JArray jsonArray => jsonArray
                .Select(item => SearchJson(item, keyToFind))
                .FirstOrDefault(result => result != null),
            _ => null,
        };
    }
}
