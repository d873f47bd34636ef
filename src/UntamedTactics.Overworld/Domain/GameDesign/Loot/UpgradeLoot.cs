/*
 * Loot item carrying an upgrade Amount.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class UpgradeLoot : LootItem
{
    public int Amount;
}
