/*
 * Unit tests for the overworld domain model. They cover campaigns, chapters, quests and choices,
 * merging a campaign update, regions and their encounter links, battle layouts and maps, loot
 * prices and gem tag rules, hero kits and runes, value cloning, and gold drops. Each test builds
 * its objects in memory through NewChapter and NewCampaign and drives them through their public
 * members. The one piece of shared state is the static LootSettings, which the last test changes
 * and then sets back. Tests on prices and gold amounts loop twenty times because those values are
 * drawn at random within a range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using Xunit;
using static UntamedTactics.Overworld.Domain.GameDesign.WorldSetup.BattleMap;

public class DomainTests
{
    /// <summary>
    /// Builds three quests in order, with the third marked IsLastBoss. Tests rely on the names
    /// "Q{n}a", "Q{n}b" and "Q{n}Boss" and on the boss being last.
    /// </summary>
    private static Chapter NewChapter(int number) => new()
    {
        Name = $"Chapter{number}", ChapterNumber = number,
        Quests = [new Quest { Name = $"Q{number}a" }, new Quest { Name = $"Q{number}b" }, new Quest { Name = $"Q{number}Boss", IsLastBoss = true }]
    };

    /// <summary>
    /// Chapters are numbered from 1, so NewCampaign(3) gives Chapter1 to Chapter3 at list indices 0
    /// to 2.
    /// </summary>
    private static Campaign NewCampaign(int chapters) => new() { Chapters = Enumerable.Range(1, chapters).Select(NewChapter).ToList() };

    [Fact]
    public void StartingChapterCompletesTheChaptersBeforeIt_And999StartsAtTheFirstIncompleteOne()
    {
        var campaign = NewCampaign(3);
        // The argument acts as a zero-based index here. With three chapters, 2 selects Chapter3,
        // chapters 0 and 1 become complete, and Q3a becomes the active quest.
        campaign.SetStartingChapterTo(2);
        Assert.Equal(2, campaign.CurrentChapterIndex);
        Assert.True(campaign.Chapters[0].IsComplete && campaign.Chapters[1].IsComplete);
        Assert.Equal("Q3a", campaign.ActiveQuest.Name);

        // 999 is past the last chapter. The test expects no exception: the index goes back to 0
        // and no chapter stays complete.
        campaign.SetStartingChapterTo(999);
        Assert.Equal(0, campaign.CurrentChapterIndex);
        Assert.DoesNotContain(campaign.Chapters, c => c.IsComplete);

        campaign.Chapters[0].CompleteChapter();
        // Chapter 0 is completed by hand, so the first incomplete chapter is Chapter2.
        campaign.LoadFirstIncompleteChapter();
        Assert.Equal("Chapter2", campaign.ActiveChapter.Name);
    }

    [Fact]
    public void ChapterCompletesQuestsUpToANameByCountAndUntilTheLastBoss()
    {
        var chapter = NewChapter(1);
        // Without include, the named quest itself is left open, so only Q1a completes. With
        // include: true, Q1b completes too, which leaves Q1Boss current.
        chapter.CompleteUpTo("Q1b");
        Assert.Equal(["Q1a"], chapter.CompletedQuests.Select(q => q.Name));
        chapter.CompleteUpTo("Q1b", include: true);
        Assert.Equal("Q1Boss", chapter.CurrentQuest.Name);

        chapter.Reset();
        // A count of 10 is more than the three quests, and it is expected to complete the chapter
        // without error.
        chapter.CompleteByCount(10);
        Assert.True(chapter.IsComplete);

        chapter.Reset();
        // Completes each quest before the one marked IsLastBoss, so the boss stays current and the
        // chapter stays incomplete.
        chapter.CompleteChapterUntilLastBoss();
        Assert.Equal("Q1Boss", chapter.CurrentQuest.Name);
        Assert.False(chapter.IsComplete);
    }

    [Fact]
    public void ChoicesUnlockByValue_AndResetClearsThemWithTheQuests()
    {
        var campaign = NewCampaign(1);
        campaign.AddChoice("Ridge", 1);
        // A choice with a null name is stored beside "Ridge" and must not disturb lookups by name.
        campaign.AddChoice(null, 2);
        // The stored value 1 matches the query "1", and an empty query value also matches. "0"
        // does not match, and an unknown name fails even with an empty value.
        Assert.True(campaign.IsChoiceUnlocked("Ridge", "1"));
        Assert.True(campaign.IsChoiceUnlocked("Ridge", ""));
        Assert.False(campaign.IsChoiceUnlocked("Ridge", "0"));
        Assert.False(campaign.IsChoiceUnlocked("Murk", ""));

        campaign.Chapters[0].CompleteChapter();
        // Reset clears the choices as well as marking the completed quests incomplete again.
        campaign.Reset();
        Assert.Empty(campaign.Choices);
        Assert.DoesNotContain(campaign.Chapters[0].Quests, q => q.IsComplete);
    }

    [Fact]
    public void CampaignTakesOnlyTheNewChaptersOfAnUpdate()
    {
        var saved = NewCampaign(1);
        saved.Chapters[0].CompleteChapter();
        var update = NewCampaign(2);
        update.Chapters[1].CompleteChapter();

        // Update is expected to add only the chapter the saved campaign lacks. Saved Chapter1
        // keeps its completion, and Chapter2 arrives incomplete even though it is complete in the
        // update. Afterwards nothing is left to take, so HasUpdateFrom returns false.
        Assert.True(saved.HasUpdateFrom(update));
        saved.Update(update);
        Assert.Equal(["Chapter1", "Chapter2"], saved.Chapters.Select(c => c.Name));
        Assert.True(saved.Chapters[0].IsComplete);
        Assert.False(saved.Chapters[1].IsComplete);
        Assert.False(saved.HasUpdateFrom(update));
    }

    [Fact]
    public void RegionIsCompleteOnceItsEndIsDoneAndRewarded_AndFollowsItsConnections()
    {
        // Start lists "End" and "Nowhere" as followups. GetConnections matches them against
        // Location and leaves out "Nowhere", which matches no encounter.
        var end = new RegionEncounter { Name = "R_End", Location = "End", FollowupEncounters = [], Encounter = new BattleEncounter() };
        var start = new RegionEncounter { Name = "R_Start", Location = "Start", FollowupEncounters = ["End", "Nowhere"], Encounter = new EventEncounter() };
        var region = new Region { RegionEncounters = [start, end] };

        Assert.Equal([end], region.GetConnections(start));
        Assert.Same(start, region.GetEncounterByLocation("Start"));
        Assert.Same(end, region.GetEncounterById("R_End"));
        // Encounters are counted by their encounter type: one BattleEncounter, one EventEncounter,
        // no traveller encounter.
        Assert.Equal((1, 1, 0), (region.CountBattleEncounters, region.CountEventEncounters, region.CountTravellerEncounters));

        // A finished end encounter is not enough on its own: the region is complete only once the
        // end point is also rewarded. ForceComplete makes even an empty region complete.
        end.Encounter.IsComplete = true;
        Assert.False(region.IsComplete);
        end.IsRewarded = true;
        Assert.True(region.IsComplete);
        Assert.True(new Region { ForceComplete = true }.IsComplete);
    }

    [Fact]
    public void BattleLayoutReplacesClearsAndClonesSpawns()
    {
        var layout = new BattleLayout();
        layout.SetSpawn(new Position { X = 1, Y = 1 }, SpawnType.Hero, "Lynn");
        layout.SetSpawn(new Position { X = 2, Y = 1 }, SpawnType.Unit, "Wolf");
        // This spawn goes to (2,1), which is already taken, so it replaces Wolf instead of adding
        // a third spawn.
        layout.SetSpawn(new SpawnData { Position = new Position { X = 2, Y = 1 }, SpawnType = SpawnType.Unit, Spawn = "Bear", SpawnDisplayName = "Old Bear", SpawnDelay = 2, ThreatRange = 4, isPlayerFriendly = true });
        layout.targetInteractableIds.Add("Lever");
        Assert.Equal("Bear", layout.GetSpawn(new Position { X = 2, Y = 1 }).Spawn);
        Assert.Equal(2, layout.Spawns.Count);

        // The clone is taken before ClearSpawn and still has both spawns afterwards, so it does
        // not share its spawn list with the original. It also keeps every SpawnData field and the
        // interactable ids.
        var clone = layout.Clone;
        layout.ClearSpawn(new Position { X = 1, Y = 1 });
        Assert.Null(layout.GetSpawn(new Position { X = 1, Y = 1 }));
        Assert.Equal(2, clone.Spawns.Count);
        var bear = clone.GetSpawn(new Position { X = 2, Y = 1 });
        Assert.Equal(("Old Bear", 2, 4, true), (bear.SpawnDisplayName, bear.SpawnDelay, bear.ThreatRange, bear.isPlayerFriendly));
        Assert.Equal(["Lever"], clone.targetInteractableIds);

        var map = new BattleMap
        {
            SelectedLayout = clone,
            Tiles = [new TileData { Position = new Position { X = 1, Y = 1 } }, new TileData { Position = new Position { X = 3, Y = 3 } }]
        };
        // Only (1,1) has both a tile and a hero spawn. The comparison with a fresh Position
        // instance passes only because positions compare by value.
        Assert.Equal([new Position { X = 1, Y = 1 }], map.HeroPositions);
        Assert.Equal(["Bear"], map.UnitSpawns.Select(s => s.Spawn));
    }

    [Fact]
    public void LootPriceFollowsKindAndRarity_AndLegendaryHasNone()
    {
        // Prices are random within a band for each kind and rarity, so each band is checked twenty
        // times: Normal item 20–31, Epic rune 62–93, Rare tome 38–58.
        for (var i = 0; i < 20; i++)
        {
            Assert.InRange(new Item { Rarity = Rarity.Normal }.BuyPrice.Amount, 20, 31);
            var rune = new Rune { Rarity = Rarity.Epic };
            Assert.InRange(rune.BuyPrice.Amount, 62, 93);
            // Two reads of one rune's BuyPrice must agree, so the random draw does not change from
            // one read to the next.
            Assert.Equal(rune.BuyPrice.Amount, rune.BuyPrice.Amount);
            Assert.InRange(new Tome { Rarity = Rarity.Rare }.BuyPrice.Amount, 38, 58);
        }
        // Legendary has no price band, and reading BuyPrice throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => new Gem { Rarity = Rarity.Legendary }.BuyPrice);
    }

    [Fact]
    public void GemNeedsOneRequiredTagAndNoExcludedTag()
    {
        // The gem needs at least one of its required tags and none of its excluded tags.
        // ["Melee","Damage"] passes, ["Damage"] lacks a required tag, and ["Ranged","Heal"] holds
        // an excluded tag.
        var gem = new Gem { RequiredAbilityTags = ["Ranged", "Melee"], ExcludedAbilityTags = ["Heal"] };
        Assert.True(gem.CanApplyOnAbility(["Melee", "Damage"]));
        Assert.False(gem.CanApplyOnAbility(["Damage"]));
        Assert.False(gem.CanApplyOnAbility(["Ranged", "Heal"]));
        // A gem with no tag lists applies even to an ability with no tags.
        Assert.True(new Gem().CanApplyOnAbility([]));
    }

    /// <summary>
    /// The "Specialization" value is what makes a rune count as a specialization rune for the given
    /// name.
    /// </summary>
    private static Rune SpecializationRune(string name, string specialization)
    {
        var rune = new Rune { Name = name };
        rune.UpdateValue("Specialization", specialization);
        return rune;
    }

    [Fact]
    public void HeroKitSetsAbilitiesReactionAndRune_AndSpecializationRunesSwap()
    {
        var shoot = new AbilityData { Name = "Shoot" };
        var marksman = SpecializationRune("EagleEye", "Marksman");
        var hero = new Hero
        {
            Kits = [new HeroKit { Name = "Marksman", Abilities = [shoot], Rune = marksman, Reaction = new AbilityData { Name = "Evade" } }],
            Classes = [new HeroClass { RunePool = [marksman, new Rune { Name = "Fleetfoot" }] }]
        };
        // Applying the kit copies its name, abilities, reaction and rune onto the hero. The class
        // rune pool minus the kit's rune becomes discoverable, so only Fleetfoot is left.
        hero.ApplyKit("Marksman");
        Assert.Equal(("Marksman", "Evade"), (hero.HeroKit, hero.ReactAbility.Name));
        Assert.Equal([shoot], hero.Abilities);
        Assert.Equal(["Fleetfoot"], hero.DiscoverableRunes.Select(r => r.Name));
        Assert.Same(marksman, hero.SpecializationRune);
        Assert.Equal(1, hero.SpecializationCount("Marksman"));

        hero.Runes.Add(new Rune { Name = "Stone" });
        // The old specialization rune is removed, Stone is kept, and the new rune is added at the
        // end. That is why the order is Stone then Snare, and why the Marksman count falls to 0.
        hero.SetSpecializationRune(SpecializationRune("Snare", "Trapper"));
        Assert.Equal(["Stone", "Snare"], hero.Runes.Select(r => r.Name));
        Assert.Equal(0, hero.SpecializationCount("Marksman"));
    }

    [Fact]
    public void AbilityKeepsItsGemAndTags_AndClonesAreApart()
    {
        var ability = new AbilityData { Id = 1, Name = "Shoot" };
        // Tags are stored as a List<string> value, and AddTags and AddTag append to it in call
        // order.
        ability.UpdateValue("Tags", new List<string> { "Ranged" });
        ability.AddTags(["Damage"]);
        ability.AddTag("Area");
        // Setting Gem to null reads back as an empty string, not null.
        ability.Gem = null;
        Assert.Equal("", ability.Gem);
        ability.Gem = "GemOfReach";

        // The clone copies the name and the values, including the tag list, but gets its own Id.
        // Changing the clone's Gem leaves the original's GemOfReach unchanged.
        var clone = (AbilityData)ability.Clone;
        clone.Gem = "GemOfFury";
        Assert.Equal("Shoot", clone.Name);
        Assert.NotEqual(ability.Id, clone.Id);
        Assert.Equal(["Ranged", "Damage", "Area"], clone.ValueOf<List<string>>("Tags"));
        Assert.Equal("GemOfReach", ability.Gem);

        // Hero and CompositeEffectData clones are expected to have their own values too: setting
        // 12 and 3 on the clones leaves the originals at 10 and 1.
        var hero = new Hero();
        hero.UpdateValue("Attack", 10);
        ((Hero)hero.Clone).UpdateValue("Attack", 12);
        var effect = new CompositeEffectData();
        effect.UpdateValue("Stacks", 1);
        effect.Clone.UpdateValue("Stacks", 3);
        Assert.Equal((10, 1), (hero.ValueOf<int>("Attack"), effect.ValueOf<int>("Stacks")));
    }

    [Fact]
    public void GoldAmountGrowsWithScale_AndFailsItsDropChance()
    {
        // At scale 3 the amount is expected to fall between MinGoldDrop + 4 and MaxGoldDrop + 3,
        // checked twenty times because the amount is random.
        for (var i = 0; i < 20; i++)
            Assert.InRange(LootSettings.GetGoldAmount(3), LootSettings.MinGoldDrop + 4, LootSettings.MaxGoldDrop + 3);

        // GoldDropChance is static and shared with other tests. A chance of -1 makes every drop
        // fail and return 0, and the finally block sets it to 100 even if the assertion fails.
        LootSettings.GoldDropChance = -1;
        try { Assert.Equal(0, LootSettings.GetGoldAmount()); }
        finally { LootSettings.GoldDropChance = 100; }
    }
}
