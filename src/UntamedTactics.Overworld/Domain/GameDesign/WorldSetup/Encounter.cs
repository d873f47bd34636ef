/*
 * Base encounter data whose subclasses set Type in their constructors; it tracks allowed regions,
 * completion, quest text, experience and a boss flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class Encounter : DataObject
{
    public enum EncounterType
    {
        Battle,
        Event,
        Memento,
        Traveller,
        None,
        CharacterEvent,
    }

    public EncounterType Type;
    public List<string> Regions = [];
    public bool IsComplete;
    public string QuestGiver;
    public string QuestObjective;
    public int ExperienceValue;
    public bool IsBossFight;

    /// <summary>
    /// A null or empty Regions list means the encounter fits any region; otherwise the name must
    /// match exactly, so Regions [Forest] rejects "forest".
    /// </summary>
    public bool AvailableInRegion(string region)
    {
        if (Regions is null || !Regions.Any()) return true;
        return Regions.Contains(region);
    }
}
