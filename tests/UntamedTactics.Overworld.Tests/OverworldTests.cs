/*
 * Integration tests that boot the whole overworld from the design data at ContentTests.DesignPath
 * and drive it through OverworldAPI. They cover saving and resuming, campaign and adventure runs,
 * camp vendors, experience, hero growth and equipment, currencies, meta progression and text
 * substitution. xUnit makes a new instance for each test, so the constructor starts the API on a
 * fresh temporary folder and Dispose deletes that folder. Several tests call Start again on the
 * same folder to check what reached disk. WalkRegion clears a region's start, choke and end points
 * in order and is shared by several tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Nest.Core.Domain.Data;
using UntamedTactics.Overworld.Domain;
using UntamedTactics.Overworld.Domain.Enums;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.GameFlow;
using UntamedTactics.Overworld.Domain.SessionReport;
using Xunit;

public class OverworldTests : IDisposable
{
    /// <summary>
    /// A Guid makes a separate save folder for each test instance, so tests never read each other's
    /// saves.
    /// </summary>
    private readonly string saveFolder = Path.Combine(Path.GetTempPath(), "overworld-" + Guid.NewGuid());
    private readonly OverworldAPI api;

    public OverworldTests()
    {
        // Starting here means each test begins on the account and session that were just created.
        // The first test checks that both files already exist at this point.
        api = Start();
    }

    public void Dispose()
    {
        Directory.Delete(saveFolder, true);
    }

    /// <summary>
    /// Every call boots on the same folder, so a later call loads whatever earlier instances saved
    /// there.
    /// </summary>
    private OverworldAPI Start() => OverworldBootstrapper.Start(ContentTests.DesignPath, saveFolder);

    // The engine's main thread runs what is posted to it only between frames, so it never runs what a start waiting on it posts.
    private class EngineMainThread : SynchronizationContext
    {
        /// <summary>
        /// Dropping every posted callback means any continuation captured on this context never
        /// runs. A start that depends on one would hang.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) { }
    }

    /// <summary>
    /// Start runs on a background thread that uses the context above. The 20-second join turns a
    /// hang into a test failure, and IsBackground keeps a stuck thread from holding the process
    /// open.
    /// </summary>
    private OverworldAPI StartOnEngineMainThread()
    {
        OverworldAPI started = null;
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new EngineMainThread());
            started = Start();
        }) { IsBackground = true };
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(20)), "The start waits on the engine's main thread.");
        return started;
    }

    /// <summary>
    /// Tests pass hero index 1 to the API when they mean this hero.
    /// </summary>
    private Hero Lynn => api.Heroes.First(h => h.Name == "Lynn");

    /// <summary>
    /// Fetches a design's default object by name and casts it. A design of another type throws
    /// InvalidCastException.
    /// </summary>
    private T Design<T>(string name) where T : DataObject => (T)api.dataController.GetDefaultObject(name);

    /// <summary>
    /// Visiting the region puts the party on its start point. Each later point must be the only
    /// connection from the one before, and at every point both the encounter and the region
    /// encounter are completed, in that order.
    /// </summary>
    private void WalkRegion(string regionName)
    {
        api.VisitRegion(regionName);
        var region = api.CurrentRegion;
        RegionEncounter previous = null;
        foreach (var point in new[] { region.Start, region.Choke, region.End })
        {
            if (previous != null)
            {
                Assert.Equal([point], region.GetConnections(previous));
                api.VisitRegionPoint(point.Name);
            }
            Assert.Same(point.Encounter, api.CurrentEncounter);
            api.CompleteCurrentEncounter();
            api.CompleteCurrentRegionEncounter();
            previous = point;
        }
    }

    [Fact]
    public void StartSavesAndASecondStartResumes()
    {
        Assert.True(File.Exists(Path.Combine(saveFolder, "account.json")) && File.Exists(Path.Combine(saveFolder, "session.json")));
        Assert.True(api.ActiveSession.IsCampaign);
        // The display names come from the design data in this order.
        Assert.Equal(["Lynn", "Boras", "Greycoat"], api.Heroes.Select(h => h.DisplayName));
        Assert.All(api.Camp.Vendors, v => Assert.NotEmpty(v.Items));
        api.VisitRegion("Murkfall");
        api.AwardGold(40);
        api.Campaign.AddChoice("Ridge", 1);
        // The gold, region and choice changes are saved explicitly before the second start reads
        // them back.
        api.sessionController.SaveAccount();
        api.sessionController.SaveSession();

        var resumed = StartOnEngineMainThread();
        Assert.Equal((api.GetGold(), "Murkfall"), (resumed.GetGold(), resumed.CurrentRegion.Name));
        Assert.Equal(api.CurrentRegionEncounter.Encounter.Name, resumed.sessionController.CurrentEncounter.Name);
        Assert.True(resumed.Campaign.IsChoiceUnlocked("Ridge", "1"));
        // The resumed story must hold the very same Campaign object as the API, not a separate
        // copy.
        Assert.Same(resumed.Campaign, resumed.ActiveStory.Campaign);
        Assert.Equal(api.Heroes.Select(h => h.Abilities.Count), resumed.Heroes.Select(h => h.Abilities.Count));

        // Only the account is saved after this completion, yet the next start still sees the
        // encounter complete.
        resumed.sessionController.CompleteCurrentEncounter();
        // With the saved campaign missing its second chapter, the next start takes that chapter
        // back from the design, as Campaign.Update does in the domain tests.
        resumed.Campaign.Chapters.RemoveAt(1);
        resumed.sessionController.SaveAccount();
        var updated = Start();
        Assert.True(updated.sessionController.CurrentEncounter.IsComplete);
        Assert.Equal(["Chapter1", "Chapter2"], updated.Campaign.Chapters.Select(c => c.Name));
    }

    [Fact]
    public void CampaignRunCompletesItsQuestsAndItsChapter()
    {
        Assert.Equal(["C1_ClearTheRidge"], api.GetQuestChainInRegion("StranglevineRidge").Select(q => q.Name));
        Assert.Empty(api.GetQuestChainInRegion("Murkfall"));

        // Walking the ridge completes the first quest and the region, which is looked up here by
        // its display name. It also unlocks RidgeChoice with value "0", grants 60 experience and
        // moves on to MerchantsFavour.
        WalkRegion("StranglevineRidge");
        Assert.Equal("MerchantsFavour", api.CurrentEncounter.Name);
        Assert.True(api.Campaign.Chapters[0].Quests[0].IsComplete);
        Assert.True(api.GetRegionByName("Stranglevine Ridge").IsComplete);
        Assert.True(api.Campaign.IsChoiceUnlocked("RidgeChoice", "0"));
        Assert.Equal(60, api.ActiveParty.Experience);

        api.VisitCamp();
        Assert.Equal("MerchantsFavour", api.Camp.Encounter.Name);
        // The boss stays locked until the camp encounter is done, and finishing it makes the
        // last-boss quest active.
        Assert.False(api.CanFightBoss());
        api.CompleteCurrentEncounter();
        Assert.True(api.ActiveQuest.IsLastBoss);

        api.VisitMap();
        Assert.Equal("RakhansLair", api.CurrentEncounter.Name);
        // Beating RakhansLair completes the chapter and the session, unlocks one campaign chapter
        // and the Lynn_Trapper content, and counts one CompleteChapter1 achievement.
        api.CompleteCurrentEncounter();
        Assert.True(api.Campaign.Chapters[0].IsComplete);
        Assert.True(api.ActiveSession.IsComplete);
        Assert.Equal(1, api.Progression.CampaignChaptersUnlocked);
        Assert.Contains("Lynn_Trapper", api.Progression.UnlockedContent);
        Assert.Equal(1, api.AchievementsController.Progress[AchievementType.CompleteChapter1]);

        api.ResetCampaign();
        // The reset must reach disk, since a fresh start sees the first quest incomplete.
        Assert.False(Start().Campaign.Chapters[0].Quests[0].IsComplete);

        // Passing 1 starts the second chapter: only Murkfall is offered, and the party waits in
        // camp on C2_IntoTheMurk.
        api.sessionController.StartNewSession(1);
        Assert.Equal(["Murkfall"], api.Regions.Select(r => r.Name));
        Assert.Equal(("C2_IntoTheMurk", PartyLocation.Camp), (api.ActiveQuest.Name, api.ActiveParty.Location));
    }

    [Fact]
    public void AdventureRunFreesItsRegionsThenMeetsTheBoss()
    {
        // -1 starts an adventure run, which is not a campaign. Its camp encounter is VineAmbush,
        // the same encounter the campaign quest C1_ClearTheRidge uses.
        api.sessionController.StartNewSession(-1);
        Assert.False(api.ActiveSession.IsCampaign);
        Assert.Equal(PartyLocation.Camp, api.ActiveParty.Location);
        Assert.Equal("VineAmbush", api.CurrentEncounter.Name);
        Assert.Equal("VineAmbush", api.GetQuest("C1_ClearTheRidge").EncounterName);

        // After Murkfall the generated quest is complete and the party has left the region. Camp
        // can be visited and scaling difficulty has reached 3, but there is no boss while the
        // ridge is still unfinished.
        WalkRegion("Murkfall");
        Assert.Equal(("BogLurkers", true), (api.ActiveStory.PGQuest.EncounterName, api.ActiveStory.PGQuest.IsComplete));
        Assert.Equal(("", true), (api.ActiveParty.CurrentRegionName, api.Camp.CanVisit));
        Assert.Equal(3, api.ActiveSession.ScalingDifficulty);
        Assert.Null(api.BossEncounter);

        // Once both regions are complete the boss fight appears, and winning it ends the run with
        // a RunDeathless achievement.
        WalkRegion("StranglevineRidge");
        Assert.True(api.AreAllRegionsComplete());
        Assert.True(api.BossEncounter.IsBossFight);
        api.CompleteCurrentEncounter();
        Assert.True(api.ActiveSession.IsComplete);
        Assert.Equal(1, api.AchievementsController.Progress[AchievementType.RunDeathless]);

        api.sessionController.StartNewSession(-1);
        // Force-completing a fresh run marks the session and every region complete.
        api.ForceCompleteSession();
        Assert.True(api.ActiveSession.IsComplete && api.Regions.All(r => r.IsComplete));
    }

    [Fact]
    public void RegionFillsAPointWhoseTypeIsLockedWithAnotherOfItsEncounters()
    {
        // Locking LostPilgrim in the design data makes the choke point take a different encounter,
        // and that replacement must not be a boss fight.
        api.dataController.GameDesign.LockedContent.Add("LostPilgrim");
        api.sessionController.StartNewSession(-1);
        WalkRegion("Murkfall");
        var choke = api.Regions.First(r => r.Name == "Murkfall").Choke.Encounter;
        Assert.NotEqual("LostPilgrim", choke.Name);
        Assert.False(choke.IsBossFight);
    }

    [Fact]
    public void CampRefreshesVendorsGivesTributeAndSellsForGold()
    {
        // These three upgrades are expected to stock the merchant with three gems from the gem
        // pool and to put a single GoldLoot in the tribute chest.
        api.EnableUpgrade(new Upgrade { Effect = Upgrade.UpgradeEffect.MerchantVendorEpicRarity });
        api.EnableUpgrade(new Upgrade { Effect = Upgrade.UpgradeEffect.MerchantInventory1 });
        api.EnableUpgrade(new Upgrade { Effect = Upgrade.UpgradeEffect.TributeChest1 });
        api.VisitCamp();
        var merchant = api.Camp.Vendors.First(v => v.VendorId == "Merchant");
        Assert.Equal(3, merchant.Items.Count(i => api.contentController.GemPool.Any(g => g.Name == i)));
        Assert.IsType<GoldLoot>(Assert.Single(api.Camp.TributeChest));

        var draught = Design<Item>("HealingDraught");
        // With no gold the purchase fails. After 100 gold it succeeds, and the balance drops by 20
        // to 31.
        Assert.False(api.BuyItem(merchant, draught));
        api.AwardGold(100);
        Assert.True(api.BuyItem(merchant, draught));
        Assert.InRange(api.GetGold(), 100 - 31, 100 - 20);

        api.UnlockBuilding("Runesmith");
        // One building is already unlocked at start, so Runesmith makes two.
        Assert.Equal(2, api.UnlockedBuildings.Count);
    }

    [Fact]
    public void ExperienceLevelsThePartyAndTheGiftTrackCarriesOver()
    {
        api.GainExperience(60);
        api.GainExperience(50);
        // 60 + 50 = 110 experience gives level 2 with 10 left over, while scaling difficulty stays
        // at 1.
        Assert.Equal((2, 10, 1), (api.ActiveParty.Level, api.ActiveParty.Experience, api.ActiveSession.ScalingDifficulty));
        api.Progression.XPBoost = true;
        // With XPBoost the 10 becomes 12, so experience goes from 10 to 22.
        api.GainExperience(10);
        Assert.Equal(22, api.ActiveParty.Experience);

        // 250 gift-track experience becomes two levels with 50 left over.
        api.GainGiftTrackExperience(250);
        Assert.Equal((2, 50), (api.Progression.GiftTrackLevels, api.Progression.GiftTrackXpProgress));

        // Stealth is capped at 100, and threat cannot go below 0.
        api.ChangeStealthLevel(150);
        api.ChangeThreatLevel(-5);
        Assert.Equal((100, 0), (api.GetStealthLevel(), api.GetThreatLevel()));
    }

    [Fact]
    public void HeroesGrowFromTheirDesignAndLearnAbilities()
    {
        var attack = Lynn.ValueOf<int>("Attack");
        // The level-up returns the gain for each stat. MaxHealth grows by 8 to 13, and Attack
        // grows by exactly its reported gain.
        var gains = api.LevelUpHeroSequence(1);
        Assert.Equal(2, Lynn.Level);
        Assert.InRange(gains["MaxHealth"], 8, 13);
        Assert.Equal(attack + gains["Attack"], Lynn.ValueOf<int>("Attack"));

        // The three offered abilities are all ones Lynn lacks. The replacement lands at the end of
        // the list, and the first choice is gone.
        var choices = api.GetHeroAbilityChoices(1);
        Assert.Equal(3, choices.Count);
        Assert.DoesNotContain(choices, c => Lynn.Abilities.Any(a => a.Name == c.Name));
        api.AddAbilityOnHero(choices[0], 1);
        api.ReplaceAbilityOnHero(choices[1], choices[0], 1);
        Assert.Equal(choices[1], Lynn.Abilities.Last());
        Assert.DoesNotContain(choices[0], Lynn.Abilities);

        // The single reaction choice is picked by its Id, and Lynn ends up holding that same
        // instance.
        var reaction = Assert.Single(api.GetHeroReactionChoices(1));
        api.MakeReactionSelectionOnHero(1, reaction.Id);
        Assert.Same(reaction, Lynn.ReactAbility);
        api.AddPassiveOnHero(1, new CompositeEffectData { Name = "Keen" });
        Assert.Equal("Keen", Lynn.Effects.Single().Name);

        // An unknown hero index gives an empty list rather than an error. Lynn_Trapper is offered
        // only after the account unlocks it.
        Assert.Empty(api.GetAvailableHeroKits(42));
        Assert.Equal(["Lynn_Marksman"], api.GetAvailableHeroKits(1));
        api.sessionController.Account.Unlock("Lynn_Trapper");
        Assert.Equal(["Lynn_Marksman", "Lynn_Trapper"], api.GetAvailableHeroKits(1));
    }

    [Fact]
    public void HeroesEquipRunesUpToTheirSlotsGemsItemsAndTomes()
    {
        var stone = Design<Rune>("RuneOfStone");
        var tides = Design<Rune>("RuneOfTides");
        api.EquipRune(stone, 1);
        api.EquipRune(tides, 1);
        Assert.Equal(2, Lynn.Runes.Count);
        // One bonus slot lets a third rune be equipped, here another copy of the same design.
        api.Progression.RuneSlotBonus = 1;
        api.EquipRune(tides, 1);
        Assert.Equal(3, Lynn.Runes.Count);
        // Replacing removes the old rune and appends the new one. [Stone, Tides, Tides] becomes
        // [Tides, Tides, Embers], then replacing the first Tides gives [Tides, Embers, Tides].
        api.ReplaceRune(Design<Rune>("RuneOfEmbers"), stone.Id, 1);
        api.ReplaceRune(Design<Rune>("RuneOfTides"), Lynn.Runes[0], 1);
        Assert.Equal(["RuneOfTides", "RuneOfEmbers", "RuneOfTides"], Lynn.Runes.Select(r => r.Name));
        api.UnequipRune(Lynn.Runes[1].Id, 1);
        Assert.Equal(2, Lynn.Runes.Count);

        api.EquipGem(Design<Gem>("GemOfReach"), 1, "Shoot");
        Assert.Equal("GemOfReach", Lynn.Abilities.First(a => a.Name == "Shoot").Gem);
        api.EquipGem(Design<Gem>("GemOfFury"), 1, "Volley");
        // Gems on Shoot and Volley count one FullGemsSingleChar achievement, and unequipping a gem
        // leaves an empty string on the ability.
        Assert.Equal(1, api.AchievementsController.Progress[AchievementType.FullGemsSingleChar]);
        api.UnequipGem(Design<Gem>("GemOfReach"), 1, "Shoot");
        Assert.Equal("", Lynn.Abilities.First(a => a.Name == "Shoot").Gem);

        var draught = Design<Item>("HealingDraught");
        api.EquipItem(Design<Item>("SmokeBomb"), 1);
        api.EquipItem(draught, 1);
        // After equipping two items and replacing the draught, the test expects only the feather
        // to remain.
        api.ReplaceItem(Design<Item>("PhoenixFeather"), draught, 1);
        Assert.Equal("PhoenixFeather", Lynn.Items.Single().Name);
        api.UnequipItem(Lynn.Items[0].Id, 1);
        Assert.Empty(Lynn.Items);

        var health = Lynn.ValueOf<int>("MaxHealth");
        // The tome's +5 MaxHealth is kept through a level-up, which adds its own gain on top.
        api.LootTome(1, Design<Tome>("TomeOfVigor"));
        Assert.Equal(health + 5, Lynn.ValueOf<int>("MaxHealth"));
        var gains = api.LevelUpHeroSequence(1);
        Assert.Equal(health + 5 + gains["MaxHealth"], Lynn.ValueOf<int>("MaxHealth"));
    }

    [Fact]
    public void CurrenciesTakeTheirBoostsAndAreNotSpentWithoutFunds()
    {
        api.Progression.GoldBoost = 2;
        api.AwardGold(100);
        // With GoldBoost 2, an award of 100 reads back as 120. After starting an adventure run,
        // another 100 brings the balance to 150.
        Assert.Equal(120, api.GetGold());
        api.sessionController.StartNewSession(-1);
        api.AwardGold(100);
        Assert.Equal(150, api.GetGold());

        api.AwardCurrency(new Cost { CostCurrency = Currency.Upgrades, Amount = 2 });
        api.AwardCurrency(new Cost { CostCurrency = Currency.Artefacts, Amount = 3 });
        // Spending more than is held fails, while spending the exact balance succeeds and leaves
        // 0. A fresh start still shows 2 upgrades, so the balance is saved.
        Assert.False(api.SpendCurrency(new Cost { CostCurrency = Currency.Upgrades, Amount = 3 }));
        Assert.True(api.SpendCurrency(new Cost { CostCurrency = Currency.Artefacts, Amount = 3 }));
        Assert.Equal((2, 0), (api.GetCurrency(Currency.Upgrades), api.GetCurrency(Currency.Artefacts)));
        Assert.Equal(2, Start().GetUpgrades());
    }

    [Fact]
    public void MetaProgressionUnlocksUpgradesRecipesGiftsAndRerolls()
    {
        api.UnlockUpgrade(Design<Upgrade>("ThornsRecipe"));
        api.UnlockUpgrade(Design<Upgrade>("RunesmithMastery"));
        // After both unlocks, ThornsRecipe adds RuneOfThorns to the rune pool, and the vendor rune
        // and tome rarity caps are Epic.
        Assert.Equal(["RunesmithMastery", "ThornsRecipe"], api.contentController.UnlockedUpgrades);
        Assert.Contains(api.contentController.RunePool, r => r.Name == "RuneOfThorns");
        Assert.Equal((Rarity.Epic, Rarity.Epic), (api.Progression.VendorRuneMaxRarity, api.Progression.VendorTomeMaxRarity));

        var smoke = api.contentController.ItemPool.First(i => i.Name == "SmokeBomb");
        // A recipe can be unlocked only once, so the second attempt returns false.
        Assert.True(api.UnlockCraftingRecipe(smoke));
        Assert.False(api.UnlockCraftingRecipe(smoke));

        // Two gifts are drawn, and together with what stays in the pool they make up the four
        // names. Each drawn gift joins the unlocked content, and asking for three more returns
        // nothing.
        var gifts = api.UnlockGifts();
        Assert.Equal(2, gifts.Count);
        Assert.Equal(["FrostFlask", "GemOfGreed", "Meteor", "TomeOfWisdom"], api.GiftPool.Concat(gifts).Order());
        Assert.All(gifts, g => Assert.Contains(g, api.contentController.UnlockedContent));
        Assert.Empty(api.UnlockGifts(3));

        // Across one reward before MapRerollReward1 is enabled and two after it, the reroll
        // counter ends at 1.
        api.RewardReroll();
        api.EnableUpgrade(new Upgrade { Effect = Upgrade.UpgradeEffect.MapRerollReward1 });
        api.RewardReroll();
        api.RewardReroll();
        Assert.Equal(1, api.ActiveParty.RerollCounter);
    }

    [Fact]
    public void PGTextNamesThePartyAndBattleStatsAreKept()
    {
        // [PC1] and [PC3] become the first and third heroes, and [Camp] becomes "Camp".
        Assert.Equal("Lynn and Greycoat meet at Camp", api.ReplacePGText("[PC1] and [PC3] meet at [Camp]"));
        api.AddBattleStats(new BattleStats());
        Assert.Single(api.ActiveSession.Battles);
    }
}
