/*
 * A serializable unit with level, abilities, runes and level-up gains, plus a step that applies
 * value modifiers to its attributes.
 */
using System;
using System.Collections.Generic;
using Nest.Core.Domain.Data;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Unit;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class Unit : DataObject
{
    public int Level;
    public List<AbilityData> Abilities = [];
    public AbilityData ReactAbility;
    public List<Rune> Runes = [];
    public LevelupGains AttributeGainsOnLevelup = new();

    /// <summary>
    /// Modifiers are applied in list order: each reads the attribute's current value, transforms it
    /// and writes the result back.
    /// </summary>
    public void AddModifiers(List<ValueModifier> modifiers)
    {
        modifiers.ForEach(m => UpdateValue(m.AttributeName, m.ApplyTo(ValueOf<object>(m.AttributeName))));
    }
}
