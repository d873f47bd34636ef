/*
 * Serializable record of an encounter at a location, with its reward, win condition and status
 * flags.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class RegionEncounter : DataObject
{
    public string Location;

    public EncounterReward Reward;

    public Encounter Encounter;

    public Encounter.EncounterType EncounterType;

    public WinCondition WinCondition;

    public bool IsComplete
    {
        get {
            // A None encounter type counts as complete with no encounter; any other type needs the
            // encounter to exist, be complete and be rewarded.
            return EncounterType == Encounter.EncounterType.None || (Encounter != null && Encounter.IsComplete && IsRewarded);
        }
    }

    public bool IsCompleteAndRewarded => IsComplete && IsRewarded;

    public bool IsHidden = false;

    public bool IsRewarded = false;

    public List<string> FollowupEncounters;

    public bool IsQuest = false;
}
