/*
 * Rolls loot and encounter rewards for the overworld from content pools and account progression.
 * Most paths start with RandomLootRarity, a percentage roll into Normal, Rare or Epic, then either
 * ask the content controller to generate a Gem, Rune, Item or Tome at that rarity, or build gold,
 * artefact, upgrade or XP values from the tuning fields. GenerateRandomLoot and
 * GenerateEncounterReward pick a reward type by a weighted walk over type and weight pairs. They
 * add an Artefacts entry only while Progression reports that not all wisdom upgrades are unlocked.
 * No field is changed after construction, so each call depends only on its arguments, the RNG and
 * the current Progression values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Util;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameFlow;
using UntamedTactics.Overworld.Domain.SaveState;

namespace UntamedTactics.Overworld
{
    
    /// <summary>
    /// Turns progression settings and random rolls into loot items and encounter rewards; the
    /// content controller supplies the pools and builds the concrete Gem, Rune, Item and Tome
    /// objects.
    /// </summary>
    public class LootController
    {
        /// <summary>
        /// Source of every loot pool and of the GenerateGem, GenerateRune, GenerateItem and
        /// GenerateTome calls used below.
        /// </summary>
        public readonly IContentController contentController;

        // Loot Vars
        private readonly Progression Progression;

        /// <summary>
        /// Percent chances used by RandomLootRarity; Epic is checked first, so Rare covers the band
        /// from EpicChance up to EpicChance + RareChance.
        /// </summary>
        private int RareChance = 30;
        private int EpicChance = 20; // Normal will have remainder.

        /// <summary>
        /// Artefact counts for encounter rewards built by GetEncounterReward.
        /// </summary>
        private int ArtefactRewardMin = 1;
        private int ArtefactRewardMax = 4;
        /// <summary>
        /// Artefact counts for loose Artefact loot built by GenerateArtefact.
        /// </summary>
        private int ArtefactDropMin = 1;
        private int ArtefactDropMax = 4;

        /// <summary>
        /// Fixed gold amounts for encounter rewards, chosen by rarity in GetEncounterReward.
        /// </summary>
        private int GoldRewardNormal = 20;
        private int GoldRewardRare = 25;
        private int GoldRewardEpic = 30;

        /// <summary>
        /// Random gold ranges for GoldLoot items, passed to RNG.Range in GenerateGold.
        /// </summary>
        private int GoldLootMinNormal = 1;
        private int GoldLootMaxNormal = 6;

        private int GoldLootMinRare = 3;
        private int GoldLootMaxRare = 8;

        private int GoldLootMinEpic = 5;
        private int GoldLootMaxEpic =  10;

        /// <summary>
        /// XP amounts for Exp encounter rewards; the same three values also serve as the fallback
        /// pool in GenerateEncounterReward.
        /// </summary>
        private int XP_Normal =  30;
        private int XP_Rare =  40;
        private int XP_Epic = 50;

        public LootController(IContentController contentController, Progression accountProgression)
        {
            this.contentController = contentController;
            Progression = accountProgression;
        }

        //generates 2 items from each loot pool
        public List<LootItem> GenerateVendorLootPool(int countGems = 2, int countRunes = 2, int countItems = 2, int countTomes = 2, int countArtefacts = 0)
        {
            // Each pool is filtered to rarities from zero up to its progression cap and passed
            // through Randomize, then cut to its count. Union merges them with default equality,
            // so an item equal to one already taken appears once. Artefacts come from ResourcePool
            // with no rarity filter and a default count of zero.
            return contentController.GemPool.Where(i => i.Rarity >= 0 && i.Rarity <= Progression.VendorGemMaxRarity)
                .Randomize().Take(countGems).Cast<LootItem>()
                .Union(contentController.RunePool.Where(i => i.Rarity >= 0 && i.Rarity <= Progression.VendorRuneMaxRarity).Randomize().Take(countRunes))
                .Union(contentController.ItemPool.Where(i => i.Rarity >= 0 && i.Rarity <= Progression.VendorItemMaxRarity).Randomize().Take(countItems))
                .Union(contentController.TomePool.Where(i => i.Rarity >= 0 && i.Rarity <= Progression.VendorTomeMaxRarity).Randomize().Take(countTomes))
                .Union(contentController.ResourcePool.Where(i => i is Artefact).Randomize().Take(countArtefacts))

                .ToList();
        }

        public Rarity RandomLootRarity()
        {
            // Example with EpicChance 20 and RareChance 30: a roll of 12 gives Epic, 35 gives
            // Rare, and 50 or more gives Normal.
            int random = RNG.Range(0, 101);
            if (random < EpicChance)
                return Rarity.Epic;
            if (random < EpicChance + RareChance)
                return Rarity.Rare;
            return Rarity.Normal;
        }

        /// <summary>
        /// Pack of Loot that can be collected by the Player.  Like gems vendor, but requires the tribute choice to use.
        /// </summary>
        public List<LootItem> GenerateTributeChest()
        {
            // Three outcomes: with TributeChestAllLoot set, one item at or above
            // TributeChestMinRarity; with only TributeChestGoldLoot set, a single Legendary gold
            // drop; with neither set, numberItems stays zero and the list comes back empty.
            List<LootItem> result = new List<LootItem>();

            int numberItems = 0;
            if (Progression.TributeChestAllLoot)
                numberItems += 1;
            else if (Progression.TributeChestGoldLoot)
            {
                // Legendary is not Normal, so GenerateGold uses it directly, and because it ranks
                // at or above Epic it rolls the epic gold range.
                result.Add(GenerateGold(Rarity.Legendary));
                return result;
            }

            result.AddRange(contentController.LootItemPool
                .Where(i => i.Rarity >= Progression.TributeChestMinRarity).Randomize().Take(numberItems));

            return result;
        }

        /// <summary>
        /// Returns any Loot in game outside of vendor...  chancing each type.
        /// </summary>
        /// <returns></returns>
        public LootItem GenerateRandomLoot(Rarity rarity = Rarity.Normal)
        {
            // Exp is the starting type, so if the walk picks nothing the switch below falls
            // through to its default and returns an item.
            EncounterReward encounterReward = new EncounterReward();
            encounterReward.Type = EncounterReward.EncounterRewardType.Exp;

            List<Tuple<EncounterReward.EncounterRewardType, int>> rewardProbablities = new List<Tuple<EncounterReward.EncounterRewardType, int>>
            {
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Gold, 40),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Item, 15),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Rune, 15),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Gem, 15)
            };
            // Artefacts enter the draw only until every wisdom upgrade is unlocked; with them the
            // weights sum to 100, and without them to 85.
            if (!Progression.UnlockedAllWisdomUpgrades)
            {
                rewardProbablities.Add(new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Artefacts, 15));
                rewardProbablities = rewardProbablities.Randomize().ToList();
            }
            var totalOdds = rewardProbablities.Sum(l => l.Item2);
            // The walk adds weights in list order and takes the first entry whose running total is
            // not below the roll. For example, with Gold 40 first and a roll of 55, Gold's total
            // of 40 is skipped and an Item at 55 is taken.
            var randomOdd = RNG.Range(0, totalOdds);
            var remOdds = 0;
            foreach (var item in rewardProbablities)
            {
                remOdds += item.Item2;
                if (remOdds < randomOdd)
                {
                    continue;
                }

                encounterReward.Type = item.Item1;
                break;
            }

            // The rarity argument is not passed on here; each generator rolls its own rarity
            // through RandomLootRarity.
            switch (encounterReward.Type)
            {
                case EncounterReward.EncounterRewardType.Gold:
                    return GenerateGold();
                case EncounterReward.EncounterRewardType.Artefacts:
                    return GenerateArtefact();
                case EncounterReward.EncounterRewardType.Upgrades:
                    return GenerateUpgrade();
                case EncounterReward.EncounterRewardType.Gem:
                    return GenerateRandomLootGem();
                case EncounterReward.EncounterRewardType.Rune:
                    return GenerateRandomLootRune();
                case EncounterReward.EncounterRewardType.Item:
                    return GenerateRandomLootItem();
                case EncounterReward.EncounterRewardType.Tome:
                    return GenerateRandomLootItem();
                default:
                    return GenerateRandomLootItem();
            }
        }

        public List<LootItem> GenerateLootPool(int count = 12, bool includeGems = true, bool includeRunes = true, bool includeItems = true, bool includeTomes = true)
        {
            // Gems, Runes, Items and Tomes are kept only when their flag is on and their rarity
            // lies between zero and Epic; any other loot type in the pool passes unfiltered. The
            // survivors are passed through Randomize and cut to count, 12 by default.
            return contentController.LootItemPool.Where(i =>
            {
                if (i is Gem)
                {
                    if (!includeGems)
                        return false;

                    return i.Rarity >= 0 && i.Rarity <= Rarity.Epic;
                }

                if (i is Rune)
                {
                    if (!includeRunes)
                        return false;

                    return i.Rarity >= 0 && i.Rarity <= Rarity.Epic;
                }

                if (i is Item)
                {
                    if (!includeItems)
                        return false;

                    return i.Rarity >= 0 && i.Rarity <= Rarity.Epic;
                }

                if (i is Tome)
                {
                    if (!includeTomes)
                        return false;

                    return i.Rarity >= 0 && i.Rarity <= Rarity.Epic;
                }

                return true;
            }).Randomize().Take(count).ToList();
        }

        // //GENERATE RANDOMS (from Content pools)
        public Gem GenerateRandomLootGem()
        {
            // The same rolled rarity is passed as both the lower and the upper bound, so the
            // content controller is asked for exactly that rarity.
            var rarity = RandomLootRarity();

            return contentController.GenerateGem(rarity, rarity);
        }

        public Rune GenerateRandomLootRune()
        {
            var rarity = RandomLootRarity();

            return contentController.GenerateRune(rarity, rarity);
        }

        public Item GenerateRandomLootItem()
        {
            var rarity = RandomLootRarity();

            return contentController.GenerateItem(rarity, rarity);
        }

        public Tome GenerateRandomLootTome()
        {
            var rarity = RandomLootRarity();
            return contentController.GenerateTome(rarity, rarity);
        }

        public GoldLoot GenerateGold(Rarity rarity = Rarity.Normal)
        {
            // A rarity is always rolled, but any argument other than Normal replaces it, so Normal
            // can only be reached by the roll.
            var goldRarity = RandomLootRarity();
            if(rarity != Rarity.Normal)
                goldRarity = rarity;
            
            var goldLoot = new GoldLoot();
            goldLoot.Name = "Gold";
            goldLoot.DisplayName = "Gold";

            
            // Epic and anything ranked above it share the epic range; with defaults, Epic calls
            // RNG.Range(5, 10), Rare RNG.Range(3, 8) and Normal RNG.Range(1, 6).
            if(goldRarity >= Rarity.Epic)
                goldLoot.Amount = RNG.Range(GoldLootMinEpic, GoldLootMaxEpic);
                else if(goldRarity == Rarity.Rare)
                goldLoot.Amount = RNG.Range(GoldLootMinRare, GoldLootMaxRare);
            else
                goldLoot.Amount = RNG.Range(GoldLootMinNormal, GoldLootMaxNormal);
            
            return goldLoot;
        }

        public Artefact GenerateArtefact()
        {
            var loot = new Artefact();
            loot.Name = "Artefact";
            loot.DisplayName = "Artefact";

            // Uses the drop range; encounter rewards use the separate ArtefactReward range
            // instead.
            loot.Amount = RNG.Range(ArtefactDropMin, ArtefactDropMax);
            
            return loot;
        }

        public UpgradeLoot GenerateUpgrade()
        {
            var loot = new UpgradeLoot();
            loot.Name = "Upgrade";
            loot.DisplayName = "Upgrade";
            // The same 1 to 3 range as the Upgrades case in GetEncounterReward.
            loot.Amount = RNG.Range(1, 3);
            return loot;
        }
        


        /// <summary>
        /// Builds one reward of the given type. Gold and Exp get fixed amounts by rarity, Artefacts
        /// and Upgrades get random amounts, and Gem, Rune, Item and Tome store the Name of a
        /// freshly generated object as RewardId.
        /// </summary>
        private EncounterReward GetEncounterReward(EncounterReward.EncounterRewardType rewardType, Rarity rarity = Rarity.Normal)
        {
            var reward = new EncounterReward();
            reward.Type = rewardType;

            // As in GenerateGold, only a non-Normal argument overrides the rolled rarity.
            var lootRarity = RandomLootRarity();
            if (rarity != Rarity.Normal)
                lootRarity = rarity;


            switch (reward.Type)
            {
                case EncounterReward.EncounterRewardType.Gold:
                    // Any rarity other than Normal or Rare, such as Epic or Legendary, gets
                    // GoldRewardEpic.
                    if(lootRarity == Rarity.Normal)
                         reward.RewardAmount = GoldRewardNormal;
                    else if(lootRarity == Rarity.Rare)
                        reward.RewardAmount = GoldRewardRare;
                        else
                        reward.RewardAmount = GoldRewardEpic;
                    break;
                case EncounterReward.EncounterRewardType.Artefacts:
                    reward.RewardAmount = RNG.Range(ArtefactRewardMin, ArtefactRewardMax);
                    break;
                case EncounterReward.EncounterRewardType.Upgrades:
                    reward.RewardAmount = RNG.Range(1, 3);
                    break;
                case EncounterReward.EncounterRewardType.Gem:
                    // When the rarity compares above zero, both bounds are that rarity. Otherwise
                    // the range runs from the progression's encounter minimum up to Epic. The
                    // Rune, Item and Tome cases repeat this pattern with their own minimums.
                    if(lootRarity > 0)
                        reward.RewardId = contentController.GenerateGem(lootRarity, lootRarity).Name;
                    else
                        reward.RewardId = contentController
                            .GenerateGem(Progression.EncounterGemMinRarity, Rarity.Epic).Name;
                    break;
                case EncounterReward.EncounterRewardType.Rune:
                    if (lootRarity > 0)
                        reward.RewardId = contentController.GenerateRune(lootRarity, lootRarity).Name;
                    else
                        reward.RewardId = contentController
                            .GenerateRune(Progression.EncounterRuneMinRarity, Rarity.Epic).Name;
                    break;
                case EncounterReward.EncounterRewardType.Item:
                    if (lootRarity > 0)
                        reward.RewardId = contentController.GenerateItem(lootRarity, lootRarity).Name;
                    else
                        reward.RewardId = contentController
                            .GenerateItem(Progression.EncounterItemMinRarity, Rarity.Epic).Name;
                    break;
                case EncounterReward.EncounterRewardType.Tome:
                    if (lootRarity > 0)
                        reward.RewardId = contentController.GenerateTome(lootRarity, lootRarity).Name;
                    else
                        reward.RewardId = contentController
                            .GenerateTome(Progression.EncounterTomeMinRarity, Rarity.Epic).Name;
                    break;
                default:
                    // Every type without its own case, including Exp itself, is turned into an Exp
                    // reward here.
                    reward.Type = EncounterReward.EncounterRewardType.Exp;
                    if(lootRarity == Rarity.Normal)
                        reward.RewardAmount = XP_Normal;
                    else if(lootRarity == Rarity.Rare)
                        reward.RewardAmount = XP_Rare;
                    else
                        reward.RewardAmount = XP_Epic;
                    break;
            }


            return reward;
        }

        /// <summary>
        /// With no type requested, draws one by weight and builds it through GetEncounterReward,
        /// then ensures the result carries something.
        /// </summary>
        public EncounterReward GenerateEncounterReward(EncounterReward.EncounterRewardType setReward = EncounterReward.EncounterRewardType.None, Rarity rarity = Rarity.Normal)
        {
            EncounterReward encounterReward = new EncounterReward();
            // A requested type is honoured directly, except Artefacts after all wisdom upgrades
            // are unlocked; that request falls through to the random draw, which then has no
            // Artefacts entry.
            if((setReward != EncounterReward.EncounterRewardType.None) && !(Progression.UnlockedAllWisdomUpgrades && setReward == EncounterReward.EncounterRewardType.Artefacts))
            {
                return GetEncounterReward(setReward, rarity);
            }

            // Weights sum to 79, or 94 with Artefacts added; the list is passed through Randomize
            // before the walk, so the running totals depend on that order.
            List<Tuple<EncounterReward.EncounterRewardType, int>> rewardProbablities = new List<Tuple<EncounterReward.EncounterRewardType, int>>
            {
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Gold, 12),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Exp, 10),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Item, 12),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Rune, 15),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Gem, 12),
                new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Tome, 18)
            }.Randomize().ToList();
            if (!Progression.UnlockedAllWisdomUpgrades)
            {
                rewardProbablities.Add(new Tuple<EncounterReward.EncounterRewardType, int>(EncounterReward.EncounterRewardType.Artefacts, 15));
                rewardProbablities = rewardProbablities.Randomize().ToList();
            }
            var totalOdds = rewardProbablities.Sum(l => l.Item2);
            var randomOdd = RNG.Range(0, totalOdds);
            var remOdds = 0;
            foreach (var item in rewardProbablities)
            {
                remOdds += item.Item2;
                // Same walk as GenerateRandomLoot. For example, with Tome 18 then Gem 12 first and
                // a roll of 25, Tome's total of 18 is skipped and Gem at 30 is taken.
                if (remOdds < randomOdd)
                {
                    continue;
                }

                encounterReward.Type = item.Item1;

                // Replaces the instance whose Type was set on the line above, so the returned
                // reward is the one built by GetEncounterReward.
                encounterReward = GetEncounterReward(item.Item1, rarity);

                break;
            }

            //if odds make reward none then the encounter must still reward something... -- was for the new encounter logic.
            if (encounterReward.RewardId == "" && encounterReward.RewardAmount == 0)
            {
                // The fallback amount is one of the three XP values, taken from the front of the
                // list after Randomize.
                encounterReward.Type = EncounterReward.EncounterRewardType.Exp;
                encounterReward.RewardAmount = new List<int>{XP_Normal, XP_Rare, XP_Epic}.Randomize().First();
            }

            return encounterReward;
        }
    }
}
