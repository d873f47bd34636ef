/*
 * Account-wide progression carried across sessions: unlocked content names, gift-track progress,
 * boosts, rarity caps and floors for vendors and encounters, inventory and slot bonuses,
 * tribute-chest settings and unlock counts.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;

namespace UntamedTactics.Overworld.Domain.SaveState;

[Serializable]
public class Progression
{
    /// <summary>
    /// The names here are what Account.Unlock appends to and what GameDesign.IsAvailable checks
    /// locked content against.
    /// </summary>
    public List<string> UnlockedContent = [];

    public int GiftTrackXpProgress;
    public int GiftTrackLevels;
    public bool XPBoost;
    public int GoldBoost;

    public Rarity VendorGemMaxRarity;
    public Rarity VendorRuneMaxRarity;
    public Rarity VendorItemMaxRarity;
    public Rarity VendorTomeMaxRarity;

    public Rarity EncounterGemMinRarity;
    public Rarity EncounterRuneMinRarity;
    public Rarity EncounterItemMinRarity;
    public Rarity EncounterTomeMinRarity;

    public int MaxRewardRerolls;
    public int MerchantInventoryBonus;
    public int RunesmithInventoryBonus;
    public int RuneSlotBonus;
    public int AbilitySlotBonus;

    public bool TributeChestGoldLoot;
    public bool TributeChestAllLoot;
    public Rarity TributeChestMinRarity;

    public int CampaignChaptersUnlocked;
    public int Artefacts;
    public int Upgrades;
    public bool UnlockedAllWisdomUpgrades;
}
