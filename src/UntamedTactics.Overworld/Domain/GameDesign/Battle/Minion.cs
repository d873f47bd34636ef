/*
 * Adds a loot drop, resistance and weakness values, and a list of status effect data to Unit.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class Minion : Unit
{
    public LootDrop Loot;

    public int Resistance;

    public List<DataObject> StatusEffects;

    public int Weakness;
}
