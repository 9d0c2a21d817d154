// Stand-in for the game server's scenario and tutorial answers: the user's scenario lists with read counts
// (IXVEBEX0600), a scenario marked read (0601: counted only when the type sent names the list that holds it,
// as the server keys reads by type), the tutorial step saved (0400) and the starter card given (0401).
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        // The list of IXVEBEX0600 that each scenario type (Scenario.Type in the client) is kept in.
        static readonly string[] scenarioLists = { "scenario_main", "scenario_sub_quest", "scenario_battle_mission", "scenario_event" };

        static readonly bool storyHandlers =
            Handles("IXVEBEX0600", (api, a, d, p, now) => api.Scenarios(a).ToList().ForEach(kv => d[kv.Key] = kv.Value.DeepClone())) &&
            Handles("IXVEBEX0601", (api, a, d, p, now) =>
            {
                int id = Int(p, "m_scenario_id"), type = Int(p, "type");
                string list = type == 99 ? "scenario_partner" : type >= 0 && type < scenarioLists.Length ? scenarioLists[type] : null;
                JsonObject lists = api.Data("IXVEBEX0600", new JsonObject());
                if (list != null && lists[list] is JsonArray held && held.Any(s => (int)s["m_scenario_id"] == id))
                {
                    a.ScenarioReads.TryGetValue(id, out int count);
                    a.ScenarioReads[id] = count + 1;
                }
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
