/*
 * xUnit tests of design lookups, content pools, loot generation and the loot controller, all run
 * on the GameDesign.json copied beside the tests, so the expected names and numbers hold only for
 * that design. The GameDataController is static and shared. xUnit builds a new instance for each
 * test, so each gets its own Progression, ContentController and LootController. The content
 * controller shares progression.UnlockedContent, so LoadContent in a test writes straight into the
 * progression. Random results are checked over repeated draws, so that a single lucky draw can't
 * make a test pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UntamedTactics.Overworld;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Camp;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.SaveState;
using Xunit;
using static UntamedTactics.Overworld.Domain.GameDesign.Region.EncounterReward;

public class ContentTests
{
    public static readonly string DesignPath = Path.Combine(AppContext.BaseDirectory, "RuntimeData", "GameDesign.json");
    /// <summary>
    /// Shared by every test; because pools hand out the design's own objects, a test that changed
    /// them would affect the others.
    /// </summary>
    private static readonly GameDataController Data = new(DesignPath);
    private readonly Progression progression = new();
    private readonly ContentController content;
    private readonly LootController loot;

    public ContentTests()
    {
        content = new ContentController(Data.GameDesign, progression.UnlockedContent);
        loot = new LootController(content, progression);
    }

    /// <summary>
    /// Raises all four vendor rarity caps from their defaults to Epic.
    /// </summary>
    private void RaiseVendorCaps()
    {
        progression.VendorGemMaxRarity = progression.VendorRuneMaxRarity = Rarity.Epic;
        progression.VendorItemMaxRarity = progression.VendorTomeMaxRarity = Rarity.Epic;
    }

    [Fact]
    public void DesignLookupsGiveCopiesOfTheirKindOnly()
    {
        Assert.Equal(3, Data.GameDesign.Heroes.Count);
        var hero = Assert.IsType<Hero>(Data.GetDefaultUnit("Lynn"));
        // Changes only the copy; the next lookup still reads the design's Attack of 10, which
        // shows lookups copy.
        hero.UpdateValue("Attack", 99);
        Assert.Equal(10, Data.GetDefaultUnit("Lynn").ValueOf<int>("Attack"));
        // Two lookups of one name give two distinct objects.
        Assert.NotSame(Data.GetDefaultObject("Merchant"), Data.GetDefaultObject("Merchant"));

        Assert.IsType<BattleEncounter>(Data.GetDefaultObjectEncounter("VineAmbush"));
        Assert.IsType<EventEncounter>(Data.GetDefaultObject("ShrineOfVines"));
        Assert.IsType<Gem>(Data.GetDefaultLoot("GemOfReach"));
        Assert.IsType<Building>(Data.GetDefaultObject("Merchant"));
        Assert.Equal("VineAmbush", Data.GetDefaultQuest("C1_ClearTheRidge").EncounterName);
        Assert.Equal(["Buff"], Data.GetDefaultAbility("Rally").ValueOf<List<string>>("Tags"));
        // VineAmbush is an encounter, not a quest, so the type filter finds nothing.
        Assert.Null(Data.GetDefaultQuest("VineAmbush"));
        // Likewise a gem's name finds no encounter.
        Assert.Null(Data.GetDefaultObjectEncounter("GemOfReach"));
        Assert.Null(Data.GetDefaultUnit("Nobody"));
        Assert.Contains("Defense Add 2", Assert.IsType<CompositeEffectData>(Data.GetDefaultBuff("Hardy")).ToString());
        Assert.IsType<Obstacle>(Data.GetDefaultObstacle("Boulder"));
        Assert.IsType<Minion>(Data.GetDefaultUnit("BogLurker"));
        Assert.Null(Data.GetDefaultBuff("Boulder"));
        Assert.Null(Data.GetDefaultObstacle("BogLurker"));
        Assert.True(Data.HasData("Murkfall"));
        Assert.False(Data.HasData("Nobody"));
    }

    [Fact]
    public void LockedContentStaysOutOfThePoolsUntilLoaded()
    {
        // Starts with this design's default locks: GemOfGreed is locked, Meteor is the only locked
        // ability, and no heroes or encounters are locked.
        Assert.DoesNotContain(content.GemPool, g => g.Name == "GemOfGreed");
        Assert.Contains("GemOfGreed", content.LockedLootItems);
        Assert.Equal("Meteor", content.RandomLockedAbility);
        Assert.Empty(content.LockedHeroes);
        // No locked encounter exists, so the random pick falls back to "".
        Assert.Equal("", content.RandomLockedEncounter);

        // Covers both overloads: one name, then a list.
        content.LoadContent("GemOfGreed");
        content.LoadContent(["Meteor"]);
        Assert.Contains(content.GemPool, g => g.Name == "GemOfGreed");
        Assert.DoesNotContain("GemOfGreed", content.LockedLootItems);
        Assert.Equal("", content.RandomLockedAbility);
        // Only GemOfGreed was loaded as loot, since Meteor is an ability, so it is the sole
        // crafting recipe.
        Assert.Equal(["GemOfGreed"], content.UnlockedCraftingRecipes.Select(i => i.Name));
        // The same object shows that pools hold design objects and that the loot pool starts with
        // the gem pool.
        Assert.Same(content.GemPool[0], content.LootItemPool[0]);
        // Elite runes and artefacts are available here without loading, each only in its own pool.
        Assert.Equal(["RuneOfTheAncients"], content.EliteRunePool.Select(r => r.Name));
        Assert.Equal(["AncientIdol"], content.ResourcePool.Select(r => r.Name));
    }

    [Fact]
    public void GeneratedLootKeepsToItsRarityBounds()
    {
        // Thirty rounds make a rarity slip likely to surface despite the random picks.
        for (var i = 0; i < 30; i++)
        {
            Assert.InRange(content.GenerateGem(Rarity.Rare, Rarity.Epic).Rarity, Rarity.Rare, Rarity.Epic);
            Assert.InRange(content.GenerateRune().Rarity, Rarity.Normal, Rarity.Legendary);
            Assert.Equal(Rarity.Epic, content.GenerateItem(Rarity.Epic, Rarity.Epic).Rarity);
            Assert.Equal(Rarity.Normal, content.GenerateTome(Rarity.Normal, Rarity.Normal).Rarity);
            // The cap is Rare and the floor stays Normal.
            Assert.InRange(content.GenerateLootItem(Rarity.Rare).Rarity, Rarity.Normal, Rarity.Rare);
            Assert.Equal(Rarity.Epic, content.GenerateLootItemOfRarity(Rarity.Epic).Rarity);
        }
        // This design holds no available non-elite Legendary rune, so the draw gives null.
        Assert.Null(content.GenerateRune(Rarity.Legendary));
    }

    [Fact]
    public void VendorLootPoolTakesItsCountsUnderTheProgressionCaps()
    {
        // Default progression caps are expected to keep all vendor stock at Normal.
        Assert.All(loot.GenerateVendorLootPool(), i => Assert.Equal(Rarity.Normal, i.Rarity));
        // Three gems are asked for, but only one is expected at the default caps.
        Assert.Single(loot.GenerateVendorLootPool(countGems: 3, 0, 0, 0).OfType<Gem>());

        RaiseVendorCaps();
        // With the caps raised, each count is honoured, including the one artefact given as the
        // fifth argument.
        var pool = loot.GenerateVendorLootPool(2, 2, 2, 2, 1);
        Assert.Equal((2, 2, 2, 2, 1), (pool.OfType<Gem>().Count(), pool.OfType<Rune>().Count(), pool.OfType<Item>().Count(), pool.OfType<Tome>().Count(), pool.OfType<Artefact>().Count()));
    }

    [Fact]
    public void TributeChestHoldsNothingGoldOrOneItemOfTheMinimumRarity()
    {
        // The default progression gives an empty chest.
        Assert.Empty(loot.GenerateTributeChest());

        progression.TributeChestGoldLoot = true;
        for (var i = 0; i < 10; i++)
            Assert.InRange(Assert.IsType<GoldLoot>(Assert.Single(loot.GenerateTributeChest())).Amount, 5, 9);

        progression.TributeChestAllLoot = true;
        progression.TributeChestMinRarity = Rarity.Epic;
        // With every kind of loot allowed and a minimum of Epic, a single Epic item is expected.
        Assert.Equal(Rarity.Epic, Assert.Single(loot.GenerateTributeChest()).Rarity);
    }

    [Fact]
    public void RandomLootLeavesArtefactsOutOnceAllWisdomIsUnlocked()
    {
        // Two hundred draws make at least one artefact near certain before the flag is set.
        var drops = Enumerable.Range(0, 200).Select(_ => loot.GenerateRandomLoot()).ToList();
        Assert.All(drops, Assert.NotNull);
        Assert.Contains(drops, d => d is Artefact);

        progression.UnlockedAllWisdomUpgrades = true;
        Assert.DoesNotContain(Enumerable.Range(0, 200).Select(_ => loot.GenerateRandomLoot()), d => d is Artefact);
    }

    [Fact]
    public void EncounterRewardOfASetTypeOrAtRandom()
    {
        var gem = loot.GenerateEncounterReward(EncounterRewardType.Gem, Rarity.Epic);
        // At Epic, this design's gem reward is expected to be GemOfMending every time.
        Assert.Equal((EncounterRewardType.Gem, "GemOfMending"), (gem.Type, gem.RewardId));
        Assert.Equal(30, loot.GenerateEncounterReward(EncounterRewardType.Gold, Rarity.Epic).RewardAmount);
        var artefacts = loot.GenerateEncounterReward(EncounterRewardType.Artefacts);
        Assert.Equal(EncounterRewardType.Artefacts, artefacts.Type);
        // An artefact reward gives 1 to 3 artefacts.
        Assert.InRange(artefacts.RewardAmount, 1, 3);

        progression.UnlockedAllWisdomUpgrades = true;
        for (var i = 0; i < 100; i++)
        {
            // Once all wisdom is unlocked, an artefact request becomes another reward type
            // carrying either an id or a positive amount.
            var reward = loot.GenerateEncounterReward(EncounterRewardType.Artefacts);
            Assert.NotEqual(EncounterRewardType.Artefacts, reward.Type);
            Assert.True(reward.RewardId != null || reward.RewardAmount > 0);
        }
    }

    [Fact]
    public void VendorStocksItsStandardRandomAndGeneratedItems()
    {
        RaiseVendorCaps();
        // The design's vendor serves only as a reference for RandomStock; stock is refreshed on
        // the copy from GetDefaultObject, so the shared design stays unchanged.
        var vendor = Data.GameDesign.Buildings.First(b => b.Name == "Merchant").Vendor;
        var merchant = ((Building)Data.GetDefaultObject("Merchant")).Vendor;
        merchant.RefreshStock(loot, bonusGems: 1);
        // Six entries expected: the standard HealingDraught first, then one drawn from the
        // design's RandomStock, then the rest.
        Assert.Equal(1 + 1 + 3 + 1, merchant.Items.Count);
        Assert.Equal("HealingDraught", merchant.Items[0]);
        Assert.Contains(merchant.Items[1], vendor.RandomStock);
        // Buying a stocked item succeeds, while a name not in stock fails.
        Assert.True(merchant.BuyItem(merchant.Items[2]));
        Assert.False(merchant.BuyItem("Nothing"));
    }
}
