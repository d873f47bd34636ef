/*
 * Serializable data for a hero class: its candidate abilities, candidate runes and one reaction
 * ability.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class HeroClass : DataObject
{
    public List<AbilityData> AbilityPool;
    public List<Rune> RunePool;
    public AbilityData Reaction;
}
