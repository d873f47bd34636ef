/*
 * Contract for populating a region and one of its region encounters, and for generating a boss
 * battle encounter and a quest for a region.
 */
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

public interface IWorldBuilder
{
    void PopulateRegion(Region region);
    BattleEncounter GenerateBossEncounter();
    void PopulateRegionEncounter(Region region, RegionEncounter re);
    Quest GeneratePGQuest(Region region);
}
