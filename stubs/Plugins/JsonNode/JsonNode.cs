// Stand-in for the JsonNode plug-in: the global-namespace JSON tree that every API handler reads
// (APIManager.cs, APIRequest.cs, BL/MD/*). Parsed with System.Text.Json into plain values
// (Dictionary<string, object>, List<object>, string, long, double, bool, null).
// As the callers expect: a missing key (or an index past the end) gives null, so `node["x"] != null`
// tests work; a JSON null gives a node whose Count is 0 and whose ToString(false) is "null".
// Get<T>() is lenient between numbers and text ("12" reads as 12L, 12 reads as "12"); reading a JSON
// null (or an object) as a number throws, which the callers that test for it catch.
// Text that is not JSON parses to a null node (APIManager.GetErrorCode then reports a parse error).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JsonNode : IEnumerable<JsonNode>, IDisposable
{
    readonly object value;

    JsonNode(object value)
    {
        this.value = value;
    }

    public static JsonNode Parse(string json)
    {
        if (string.IsNullOrEmpty(json)) return new JsonNode(null);
        try
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                return new JsonNode(ToPlain(doc.RootElement));
            }
        }
        catch (JsonException)
        {
            return new JsonNode(null);
        }
    }

    static object ToPlain(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var dict = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToPlain(p.Value);
                return dict;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(ToPlain(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                long l;
                if (e.TryGetInt64(out l)) return l;
                return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public JsonNode this[string key]
    {
        get
        {
            var dict = value as Dictionary<string, object>;
            object v;
            if (dict != null && key != null && dict.TryGetValue(key, out v)) return new JsonNode(v);
            return null;
        }
    }

    public JsonNode this[int index]
    {
        get
        {
            var list = value as List<object>;
            if (list != null && index >= 0 && index < list.Count) return new JsonNode(list[index]);
            return null;
        }
    }

    public int Count
    {
        get
        {
            var dict = value as Dictionary<string, object>;
            if (dict != null) return dict.Count;
            var list = value as List<object>;
            return list != null ? list.Count : 0;
        }
    }

    public bool ContainsKey(string key)
    {
        var dict = value as Dictionary<string, object>;
        return dict != null && key != null && dict.ContainsKey(key);
    }

    public T Get<T>()
    {
        return (T)ConvertTo(value, typeof(T));
    }

    public string GetString()
    {
        return Get<string>();
    }

    static object ConvertTo(object v, Type type)
    {
        if (v == null)
        {
            if (type.IsValueType) throw new InvalidCastException("JSON null read as " + type.Name);
            return null;
        }
        if (type.IsInstanceOfType(v)) return v;
        if (type == typeof(string))
        {
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is IConvertible) return Convert.ToString(v, CultureInfo.InvariantCulture);
            return MiniJSON.Json.Write(v, false);
        }
        if (v is string s)
        {
            if (type == typeof(bool)) return bool.Parse(s.Trim());
            long l;
            if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) v = l;
            else v = double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        if (v is bool && type != typeof(bool)) v = (bool)v ? 1L : 0L;
        if (v is double && (type == typeof(long) || type == typeof(int))) v = Math.Truncate((double)v);
        if (!(v is IConvertible)) throw new InvalidCastException("JSON " + v.GetType().Name + " read as " + type.Name);
        return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
    }

    public IEnumerator<JsonNode> GetEnumerator()
    {
        var dict = value as Dictionary<string, object>;
        if (dict != null)
        {
            foreach (object v in dict.Values) yield return new JsonNode(v);
            yield break;
        }
        var list = value as List<object>;
        if (list != null)
        {
            foreach (object v in list) yield return new JsonNode(v);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    // JSON text of the node: strings keep their quotes, a JSON null is "null".
    public string ToString(bool prettyPrint)
    {
        return MiniJSON.Json.Write(value, prettyPrint);
    }

    public override string ToString()
    {
        return ToString(false);
    }

    // The tree holds only managed values; nothing to release.
    public void Dispose()
    {
    }
}
