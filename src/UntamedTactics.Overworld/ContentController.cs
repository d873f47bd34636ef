/*
 * Works out which design content the player can use now and draws random loot from it. Each design
 * list is filtered through design.IsAvailable against one shared list of unlocked names. The
 * constructor keeps that list's reference (the bootstrapper passes the account's progression
 * list), so LoadContent changes what every pool returns on its next read. Pools are rebuilt on
 * each access, nothing is cached, and they hold the design's own objects, not copies. Random picks
 * shuffle a list and take its first element, giving null, or an empty string for names, when
 * nothing qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Util;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

namespace UntamedTactics.Overworld
{
    public class ContentController : IContentController
    {
        private readonly GameDesign design;

        public ContentController(GameDesign design, List<string> unlockedContent)
        {
            this.design = design;
            UnlockedContent = unlockedContent;
        }

        public List<string> UnlockedContent { get; }
        /// <summary>
        /// Keeps the design's upgrade order and matches names against the unlocked list directly,
        /// not through design.IsAvailable as the pools do.
        /// </summary>
        public List<string> UnlockedUpgrades => design.Upgrades.Select(u => u.Name).Where(UnlockedContent.Contains).ToList();
        public List<string> UnlockedHeroes => design.Heroes.Select(h => h.Name).Where(UnlockedContent.Contains).ToList();
        /// <summary>
        /// An item counts as a recipe only if it is in the loot pool and its own name was unlocked;
        /// an item available without being loaded is not a recipe.
        /// </summary>
        public List<LootItem> UnlockedCraftingRecipes => LootItemPool.Where(i => UnlockedContent.Contains(i.Name)).ToList();

        private bool IsAvailable(DataObject data) => design.IsAvailable(data, UnlockedContent);
        private List<T> Available<T>(IEnumerable<T> data) where T : DataObject => data.Where(IsAvailable).ToList();
        private List<string> Locked(IEnumerable<DataObject> data) => data.Where(d => !IsAvailable(d)).Select(d => d.Name).ToList();

        public List<AbilityData> NeutralAbilityPool => Available(design.NeutralAbilities);
        public List<Gem> GemPool => Available(design.Gems);
        /// <summary>
        /// Elite runes are kept out of this pool and GenerateRune draws from it, so GenerateRune
        /// never gives an Elite rune; they are reachable through EliteRunePool.
        /// </summary>
        public List<Rune> RunePool => Available(design.Runes.Where(r => r.Rarity != Rarity.Elite));
        public List<Item> ItemPool => Available(design.Items);
        public List<Tome> TomePool => Available(design.Tomes);
        /// <summary>
        /// Order is gems, runes, items, tomes, so index 0 is the first gem; elite runes and
        /// artefacts are not in it, and artefacts come only through ResourcePool.
        /// </summary>
        public List<LootItem> LootItemPool => GemPool.Concat<LootItem>(RunePool).Concat(ItemPool).Concat(TomePool).ToList();
        public List<Rune> EliteRunePool => Available(design.Runes.Where(r => r.Rarity == Rarity.Elite));
        public List<LootItem> ResourcePool => Available(design.Artefacts).Cast<LootItem>().ToList();

        /// <summary>
        /// Battle, event and traveller encounters in that order, shared by the encounter pool and
        /// the locked list.
        /// </summary>
        private IEnumerable<Encounter> Encounters => design.BattleEncounters.Concat<Encounter>(design.EventEncounters).Concat(design.TravellerEncounters);
        public List<Encounter> EncounterPool => Available(Encounters);
        public List<BattleEncounter> BattleEncounterPool => Available(design.BattleEncounters);
        public List<EventEncounter> EventEncounterPool => Available(design.EventEncounters);

        public List<string> LockedAbilities => Locked(design.NeutralAbilities);
        public List<string> LockedEncounters => Locked(Encounters);
        /// <summary>
        /// Unlike LootItemPool, this list also covers elite runes and artefacts.
        /// </summary>
        public List<string> LockedLootItems => Locked(design.Gems.Concat<LootItem>(design.Runes).Concat(design.Items).Concat(design.Tomes).Concat(design.Artefacts));
        public List<string> LockedHeroes => Locked(design.Heroes);

        /// <summary>
        /// Shuffles the whole list and takes one; an empty list gives "" rather than null.
        /// </summary>
        public string RandomLockedAbility => LockedAbilities.Randomize().FirstOrDefault() ?? "";
        public string RandomLockedItem => LockedLootItems.Randomize().FirstOrDefault() ?? "";
        public string RandomLockedEncounter => LockedEncounters.Randomize().FirstOrDefault() ?? "";

        public void LoadContent(string id)
        {
            // Skipping names already present keeps duplicates out, and names stay in the order
            // they were first loaded.
            if (!UnlockedContent.Contains(id)) UnlockedContent.Add(id);
        }

        public void LoadContent(List<string> ids)
        {
            ids.ForEach(LoadContent);
        }

        /// <summary>
        /// Both bounds are inclusive and compared by the enum's values: with Rare and Epic only
        /// Rare and Epic entries stay; with nothing left, or min above max, the result is null.
        /// </summary>
        private static T Generate<T>(List<T> pool, Rarity minRarity, Rarity maxRarity) where T : LootItem =>
            pool.Where(i => i.Rarity >= minRarity && i.Rarity <= maxRarity).Randomize().FirstOrDefault();

        /// <summary>
        /// The floor is always Normal, and artefacts can never come from here because LootItemPool
        /// leaves them out.
        /// </summary>
        public LootItem GenerateLootItem(Rarity maxRarity = Rarity.Legendary) => Generate(LootItemPool, Rarity.Normal, maxRarity);
        public LootItem GenerateLootItemOfRarity(Rarity rarity) => Generate(LootItemPool, rarity, rarity);
        public Gem GenerateGem(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary) => Generate(GemPool, minRarity, maxRarity);
        public Rune GenerateRune(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary) => Generate(RunePool, minRarity, maxRarity);
        public Item GenerateItem(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary) => Generate(ItemPool, minRarity, maxRarity);
        public Tome GenerateTome(Rarity minRarity = Rarity.Normal, Rarity maxRarity = Rarity.Legendary) => Generate(TomePool, minRarity, maxRarity);
    }
}
