// Stand-in for the game server's scenario and tutorial answers: the user's scenario lists with read counts
// (IXVEBEX0600), a scenario marked read (0601: counted by its m_scenario_id, whatever type is sent),
// the tutorial step saved (0400) and the starter card given (0401).
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        static readonly bool storyHandlers =
            Handles("IXVEBEX0600", (api, a, d, p, now) => api.Scenarios(a).ToList().ForEach(kv => d[kv.Key] = kv.Value.DeepClone())) &&
            Handles("IXVEBEX0601", (api, a, d, p, now) =>
            {
                int id = Int(p, "m_scenario_id");
                a.ScenarioReads.TryGetValue(id, out int count);
                a.ScenarioReads[id] = count + 1;
                api.Scenarios(a).ToList().ForEach(kv => d[kv.Key] = kv.Value.DeepClone());
            }) &&
            Handles("IXVEBEX0400", (api, a, d, p, now) =>
            {
                a.Set("tutorial", Int(p, "id"));
                d["tutorial"] = Int(p, "id");
            }) &&
            Handles("IXVEBEX0401", (api, a, d, p, now) =>
            {
                api.AddCard(a, Int(p, "m_card_id"));
                d["card"] = a.CardList();
            });
    }
}
