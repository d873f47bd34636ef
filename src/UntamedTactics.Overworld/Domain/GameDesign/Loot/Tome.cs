/*
 * Loot item holding a list of value modifiers, empty by default.
 */
using System;
using System.Collections.Generic;
using Nest.Core.Domain.Data;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Tome : LootItem
{
    public List<ValueModifier> Effects = [];
}
