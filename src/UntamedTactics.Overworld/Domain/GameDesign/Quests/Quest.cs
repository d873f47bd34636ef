/*
 * Quest data naming its required characters and its linked building, encounter and region. It also
 * holds completion state, flags for ending the run or region and for the last boss, completion
 * narration, and a choice unlock.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.Sound;

namespace UntamedTactics.Overworld.Domain.GameDesign.Quests;

[Serializable]
public class Quest: DataObject
{
    public List<string> RequiredCharacters = [];
    public string BuildingName;
    public string EncounterName;
    public string RegionName;
    public bool IsComplete;
    public bool FinishesRun;
    public bool FinishesRegion;
    public bool IsLastBoss;
    public VoiceOver NarrationOnCompletion;
    public string ChoiceUnlock;
}
