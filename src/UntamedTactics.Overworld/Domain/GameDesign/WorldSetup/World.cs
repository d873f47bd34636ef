/*
 * World state holding its regions, a count of travellers met, the last boss encounter, and names
 * recorded in UsedPGAssets.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Region;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class World : DataObject
{
    public List<Region.Region> Regions;
    public int TravelersEncountered;
    public Encounter LastBossEncounter;
    public List<string> UsedPGAssets = [];
}
