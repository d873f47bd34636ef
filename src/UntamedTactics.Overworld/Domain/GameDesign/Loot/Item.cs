/*
 * Loot item that carries an ability definition.
 */
using System;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Item : LootItem
{
    public AbilityData AbilityData;
}
