/*
 * Loot item type with no data beyond what LootItem holds.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Orb : LootItem
{
}
