/*
 * Five rarity tiers, declared from Normal (0) up to Elite (4).
 */
using System;


namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public enum Rarity
{
    Normal,
    Rare,
    Epic,
    Legendary,
    Elite
}
