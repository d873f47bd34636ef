/*
 * Loot item holding a list of composite effects and a category of offense, defense, utility or
 * elite.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Rune : LootItem
{
    public enum RuneCategory
    {
        Offense,
        Defense,
        Utility,
        Elite
    }

    public List<CompositeEffectData> Effects;
    public RuneCategory Category;
}
