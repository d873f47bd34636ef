/*
 * Contract for content availability: lists of unlocked and locked content, upgrades, heroes,
 * abilities, encounters and loot, the pools to draw from, and random generators for loot, gems,
 * runes, items and tomes within a rarity range. LoadContent accepts either a single id or a list
 * of ids.
 */
using Nest.Core.Util;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;


namespace UntamedTactics.Overworld
{
    public interface IContentController
    {
        List<string> UnlockedContent { get; }
        List<string> UnlockedUpgrades { get; }

        List<AbilityData> NeutralAbilityPool { get; }

        List<Encounter> EncounterPool { get; }
        List<BattleEncounter> BattleEncounterPool { get; }
        List<EventEncounter> EventEncounterPool { get; }


        List<string> LockedAbilities { get; }
        List<string> LockedEncounters { get; }
        List<string> LockedLootItems { get; }
        List<string> LockedHeroes { get; }

        List<string> UnlockedHeroes { get; }
        string RandomLockedAbility { get; }
        string RandomLockedItem { get; }
        string RandomLockedEncounter { get; }

        void LoadContent(string id);
        void LoadContent(List<string> ids);

        List<LootItem> LootItemPool { get; }
        List<LootItem> UnlockedCraftingRecipes { get; }

        /// <summary>
        /// With no argument the cap is Legendary, not Elite, which is the last Rarity value.
        /// </summary>
        LootItem GenerateLootItem(Rarity maxRarity = Rarity.Legendary);
        LootItem GenerateLootItemOfRarity(Rarity rarity);

        List<Gem> GemPool { get; }
        List<Rune> RunePool { get; }
        List<Item> ItemPool { get; }
        List<Tome> TomePool { get; }

        List<Rune> EliteRunePool { get; }
        List<LootItem> ResourcePool { get; }

        /// <summary>
        /// The defaults span Normal to Legendary, so Elite lies outside the default range unless a
        /// caller passes it explicitly; the same holds for the three generators below.
        /// </summary>
        Gem GenerateGem(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary);
        Rune GenerateRune(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary);
        Item GenerateItem(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary);
        Tome GenerateTome(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary);
    }
}
