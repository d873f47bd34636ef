/*
 * Loot item carrying an Amount of gold.
 */
using System;
using Nest.Core.Domain.Data;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class GoldLoot : LootItem
{
    public int Amount;
}
