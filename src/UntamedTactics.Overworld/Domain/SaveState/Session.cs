/*
 * One saved run: party, world, camp, story and setup, the battles fought, and whether it counts as
 * complete.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Camp;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.SessionReport;

namespace UntamedTactics.Overworld.Domain.SaveState;

[Serializable]
public class Session
{
    public Party Party;
    public World World;
    public Camp Camp;
    public Story Story;
    public SessionSetup Setup;
    public bool IsCampaign;
    public int ScalingDifficulty;
    public List<BattleStats> Battles = [];
    public bool ForceComplete;

    /// <summary>
    /// Completion is forced by the flag or reached through the last boss encounter; a missing world
    /// or boss encounter yields false.
    /// </summary>
    public bool IsComplete => ForceComplete || (World?.LastBossEncounter?.IsComplete ?? false);
}
