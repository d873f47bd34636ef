/*
 * Serializable drop entry: a drop type, a base drop chance that defaults to 0, and an item id in
 * SpecificLootId.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class LootDrop
{
    public enum LootDropType
    {
        Specific,
        Random,
        Gem,
        Rune,
        Potion,
        None,
        Tome,
        Gold,
        Artefacts,
        Upgrade
    }

    public LootDropType LootType;
    public int BaseDropChance = 0;
    public string SpecificLootId;
}
