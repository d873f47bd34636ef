/*
 * Camp upgrade definition holding an unlock id, a special flag, display texts, a type string, a
 * cost and an UpgradeEffect.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign
{
    [Serializable]
    public class Upgrade : DataObject
    {
        /// <summary>
        /// Each member has an explicit number, with gaps and out of listing order
        /// (RunesmithVendorEpicRarity is 3, listed after MerchantInventory2 at 5), so converting to
        /// or from int follows these numbers, not position.
        /// </summary>
        public enum UpgradeEffect
        {
            UnlockSpecific = 0,
            MerchantVendorEpicRarity = 1,
            MerchantInventory1 = 4,
            MerchantInventory2 = 5,
            RunesmithVendorEpicRarity = 3,
            RunesmithInventory1 = 25,
            RunesmithInventory2 = 26,
            LootEncounterGemsPotions = 7,
            LootEncounterRunesTomes = 8,
            LootGoldGain = 10,
            MapRerollReward1 = 11,
            MapRerollReward3 = 12,
            PartyXPBoost = 14,
            TributeChest1 = 20,
            TributeChest2 = 21,
            RuneSlot1 = 27,
            RuneSlot2 = 28,
            AbilitySlot1 = 29,
            AbilitySlot2 = 30,
            TributeChest3 = 31
        }

        public string UnlockId;
        public bool IsSpecial;
        public string UnlockText;
        public string FlavorText;
        public string Type;
        public UpgradeEffect Effect;
        public int Cost;
    }
}
