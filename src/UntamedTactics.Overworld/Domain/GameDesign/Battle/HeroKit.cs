/*
 * Serializable data for one hero's loadout: a list of abilities, a single rune and a reaction
 * ability.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class HeroKit : DataObject
{
    public List<AbilityData> Abilities;
    public Rune Rune;
    public AbilityData Reaction;
}
