/*
 * Stores localized strings by TEXT id on the singleton instance. setData(LANGUAGE) loads a
 * Resources text asset, the string overload parses it as JSON, and the JsonNode overload fills the
 * dictionary from each element's localize_id and data_text fields. The static getText and
 * formatText read through the singleton, so lookups return empty strings until setData has run.
 */
namespace BL.MD
{
    public class Localize : Singleton<Localize>
    {
        private System.Collections.Generic.Dictionary<TEXT, string> data { get; set; }

        public static string getText(TEXT id)
        {
            if (Singleton<Localize>.instance.data != null)
            {
                if (Singleton<Localize>.instance.data.ContainsKey(id))
                {
                    return Singleton<Localize>.instance.data[id];
                }
            }
            // Both an unloaded table and an unknown id fall through to an empty string instead of
            // throwing.
            return string.Empty;
        }

        public void setData(LANGUAGE language)
        {
            switch (language)
            {
                case LANGUAGE.JP:
                    this.setData((UnityEngine.Resources.Load("LocalizeData/jp/LocalizeText") as UnityEngine.TextAsset).text);
                    break;
                default:
                    this.setData((UnityEngine.Resources.Load("LocalizeData/jp/LocalizeText") as UnityEngine.TextAsset).text);
                    break;
            }
        }

        public void setData(string text)
        {
            // The parsed root is disposed once its text has been copied into the dictionary.
            using (var root = JsonNode.Parse(text))
            {
                this.setData(root);
            }
        }

        public void setData(JsonNode json)
        {
            if (data == null)
            {
                data = new System.Collections.Generic.Dictionary<TEXT, string>();
            }
            else
            {
                // Clearing makes each load replace the whole table rather than merge with it.
                data.Clear();
            }

            if (json != null && json.Count > 0)
            {
                foreach (var node in json)
                {
                    // The id arrives as a long and is narrowed to int before the enum cast;
                    // Dictionary.Add throws on a repeated localize_id.
                    data.Add((TEXT)(int)node["localize_id"].Get<long>(), node["data_text"].Get<string>());
                }
            }
        }

        public static string formatText(TEXT format, params TEXT[] ids)
        {
            var i = 0;
            var datas = new string[ids.Length];
            foreach (var id in ids)
            {
                datas[i++] = getText(id);
            }
            return formatText(format, datas);
        }

        public static string formatText(TEXT format, params int[] parms)
        {
            var i = 0;
            var datas = new string[parms.Length];
            foreach (var arg in parms)
            {
                datas[i++] = arg.ToString();
            }
            return formatText(format, datas);
        }

        public static string formatText(TEXT format, params string[] parms)
        {
            // If the format text is "{0}/{1}" and the int overload gets 3 and 10, the result is
            // "3/10"; too few arguments for the placeholders makes string.Format throw.
            return string.Format(Localize.getText(format), parms);
        }
    }
}
