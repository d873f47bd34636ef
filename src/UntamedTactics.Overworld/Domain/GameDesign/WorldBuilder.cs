/*
 * Lays out each region as a fixed three-step path: Start (event), then Choke (traveller), then End
 * (battle). It fills those steps with fresh copies of design encounters. The quest in force is
 * read at call time: the campaign's active quest while a campaign session hasn't completed it,
 * otherwise the story's PGQuest. PopulateRegion must run before PopulateRegionEncounter, which
 * fills one step. That step gets the quest's encounter at End when the quest targets the region,
 * otherwise a random non-boss encounter allowed there.
 */
using System.Linq;
using Nest.Core.Util;
using UntamedTactics.Overworld;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

public class WorldBuilder : IWorldBuilder
{
    /// <summary>
    /// Array order sets the path: each point's followup is the point after it.
    /// </summary>
    private static readonly (string Location, Encounter.EncounterType Type)[] RegionPoints =
        [("Start", Encounter.EncounterType.Event), ("Choke", Encounter.EncounterType.Traveller), ("End", Encounter.EncounterType.Battle)];

    private readonly ISessionController sessionController;
    private readonly IContentController contentController;
    private readonly IGameDataController gameDataController;

    public WorldBuilder(ISessionController sessionController, IContentController contentController, IGameDataController gameDataController)
    {
        this.sessionController = sessionController;
        this.contentController = contentController;
        this.gameDataController = gameDataController;
    }

    private Quest ActiveQuest
    {
        get
        {
            var campaignQuest = sessionController.Account.Campaign.ActiveQuest;
            return sessionController.CurrentSession.IsCampaign && !campaignQuest.IsComplete
                ? campaignQuest
                : sessionController.CurrentSession.Story.PGQuest;
        }
    }

    public void PopulateRegion(Region region)
    {
        // For a region named R this gives R_Start leading to Choke, then R_Choke leading to End,
        // then R_End with no followup, since Skip(3).Take(1) is empty. Any earlier list is
        // replaced, and each step gets a new id.
        region.RegionEncounters = RegionPoints.Select((point, i) => new RegionEncounter
        {
            Id = RNG.NextId,
            Name = $"{region.Name}_{point.Location}",
            Location = point.Location,
            EncounterType = point.Type,
            FollowupEncounters = RegionPoints.Skip(i + 1).Take(1).Select(next => next.Location).ToList()
        }).ToList();
    }

    public void PopulateRegionEncounter(Region region, RegionEncounter re)
    {
        var quest = ActiveQuest;
        // The quest may be null; quest placement happens only at the End step of the quest's own
        // region.
        if (re.Location == "End" && quest != null && quest.RegionName == region.Name)
        {
            // If the name doesn't resolve to an Encounter, the step's encounter ends up null.
            re.Encounter = gameDataController.GetDefaultObjectEncounter(quest.EncounterName) as Encounter;
            re.IsQuest = true;
            return;
        }

        var available = contentController.EncounterPool
            .Where(e => e.AvailableInRegion(region.Name) && !e.IsBossFight)
            .Randomize().ToList();
        // Because the list is shuffled, this is a random pick among encounters of the step's type,
        // falling back to any allowed one. First throws when the region allows no available
        // non-boss encounter.
        var encounter = available.FirstOrDefault(e => e.Type == re.EncounterType) ?? available.First();
        re.Encounter = gameDataController.GetDefaultObjectEncounter(encounter.Name) as Encounter;
    }

    public BattleEncounter GenerateBossEncounter()
    {
        var campaignQuest = sessionController.Account.Campaign.ActiveQuest;
        // A campaign quest marked as the last boss fixes the boss; otherwise a random available
        // boss battle is drawn, and First throws if there is none.
        var name = sessionController.CurrentSession.IsCampaign && campaignQuest.IsLastBoss
            ? campaignQuest.EncounterName
            : contentController.BattleEncounterPool.Where(e => e.IsBossFight).Randomize().First().Name;
        return gameDataController.GetDefaultObjectEncounter(name) as BattleEncounter;
    }

    public Quest GeneratePGQuest(Region region)
    {
        // Throws when the region has no available non-boss battle.
        var battle = contentController.BattleEncounterPool
            .Where(e => e.AvailableInRegion(region.Name) && !e.IsBossFight).Randomize().First();
        // For region R and battle VineAmbush the quest is named PG_R_VineAmbush, shows the
        // battle's display name and unlocks nothing.
        return new Quest
        {
            Id = RNG.NextId,
            Name = $"PG_{region.Name}_{battle.Name}",
            DisplayName = battle.DisplayName,
            RegionName = region.Name,
            EncounterName = battle.Name,
            ChoiceUnlock = ""
        };
    }
}
