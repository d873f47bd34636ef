/*
 * Serializable data for a camp NPC that offers quests, holding the encounters and quests it can
 * give; both lists start empty.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.Sound;

namespace UntamedTactics.Overworld.Domain.GameDesign.Camp;

[Serializable]
public class QuestNPC : DataObject
{
    public List<Encounter> AvailableEncounters = [];
    public List<Quest> AvailableQuests = [];
}
