/*
 * Serializable state of the party during a session: its heroes, where it is, and counters for
 * gold, experience, level, stealth, threat, deaths and rerolls.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.SaveState;

[Serializable]
public class Party
{
    public List<Hero> Heroes = [];
    public PartyLocation Location;
    public string CurrentRegionName = "";
    public string RegionLocation = "";
    public int Gold;
    public int Experience;
    public int Level;
    public int MaxExperience;
    public int Stealth;
    public int Threat;
    public int HeroDeaths;
    public int RerollCounter;
    public bool HasLootedTribute;
}
