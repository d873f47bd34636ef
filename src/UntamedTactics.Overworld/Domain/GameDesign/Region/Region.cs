/*
 * A region is a set of encounters keyed by Location strings. Start, Choke and End are found by
 * those fixed location names, and GetConnections turns an encounter's followup location names into
 * the matching encounters. The region counts as complete when ForceComplete is set or when its End
 * encounter is complete.
 */
using Nest.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

namespace UntamedTactics.Overworld.Domain.GameDesign.Region;

[Serializable]
public class Region : DataObject
{
    public List<RegionEncounter> RegionEncounters = [];

    public bool ForceComplete = false;
    public bool IsComplete 
    {
        get
        {
            if (ForceComplete) return true;
            // With no End encounter, the region is never complete unless forced.
            return End?.IsComplete ?? false;
        }
    }

    public RegionEncounter Start => RegionEncounters.FirstOrDefault(r => r.Location == "Start");
    public RegionEncounter Choke => RegionEncounters.FirstOrDefault(r => r.Location == "Choke");
    public RegionEncounter End => RegionEncounters.FirstOrDefault(r => r.Location == "End");
    public string EnemyGroupName;
    public string AssignedPath;

    public List<RegionEncounter> GetConnections(RegionEncounter currentEncounter)
    {
        // Followup names with no matching location are dropped, and if two encounters share a
        // location the first listed wins; followups [A, Missing] yield only A's encounter.
        return currentEncounter.FollowupEncounters.Select(e => RegionEncounters.FirstOrDefault(re => re.Location == e)).Where(r => r != null).ToList();
    }

    public RegionEncounter GetEncounterByLocation(string location)
    {
        return RegionEncounters.FirstOrDefault(e => e.Location == location);
    }

    public RegionEncounter GetEncounterById(string id)
    {
        // Matches on Name, not Location.
        return RegionEncounters.FirstOrDefault(e => e.Name == id);
    }

    /// <summary>
    /// These counts use type checks, so CharacterEventEncounter entries also count as events.
    /// </summary>
    public int CountEventEncounters => RegionEncounters.Count(r => r.Encounter is EventEncounter);
    public int CountBattleEncounters => RegionEncounters.Count(r => r.Encounter is  BattleEncounter);
    public int CountTravellerEncounters => RegionEncounters.Count(r => r.Encounter is TravellerEncounter);
}
