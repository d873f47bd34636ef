/*
 * Gem loot that modifies abilities. Each GemEffect pairs an effect type with an int and a bool
 * value, and a gem may also carry a status effect. CanApplyOnAbility decides whether the gem fits
 * an ability, going only by that ability's tags, the required list and the excluded list.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Gem : LootItem
{
    [Serializable]
    public class GemEffect
    {
        public GemEffectType Type;
        public int IntValue;
        public bool BoolValue;
    }

    public enum GemEffectType
    {
        CastRange,
        Piercing,
        EffectRange,
        DamageMinPhysical,
        DamageMaxPhysical,
        DamageMinElemental,
        DamageMaxElemental,
        DamageMinMental,
        DamageMaxMental,
        NumberOfAttacksMin,
        NumberOfAttacksMax,
        HealMin,
        HealMax,
        HealSelfMin,
        HealSelfMax,
        ClearsDebuffs,
        ClearsBuffs,
        CritChance,
        CritDamage,
        PushAmount,
        PullAmount,
        PowerCost,
        GainGold,
        PureDamage
    }

    public enum GemCategory
    {
        Damage,
        Healing,
        Buff,
        Debuff,
        Functionality,
    }

    public GemCategory Category = GemCategory.Functionality;
    public List<GemEffect> AppliedEffects = [];
    public StatusEffectInflict AppliedStatusEffect;
    public List<string> RequiredAbilityTags = [];
    public List<string> ExcludedAbilityTags = [];

    /// <summary>
    /// The check passes when any one required tag is present, or when no tags are required, and
    /// fails if any excluded tag is present. For example, with required [Melee, Ranged] and
    /// excluded [Heal], tags [Ranged] pass while tags [Ranged, Heal] fail.
    /// </summary>
    public bool CanApplyOnAbility(List<string> abilityTags)
    {
        if (RequiredAbilityTags.Count > 0)
        {
            var hasRequired = false;
            // The scan keeps going after a match, which gives the same result as stopping at the
            // first hit.
            foreach (var tag in RequiredAbilityTags)
                if (abilityTags.Contains(tag))
                    hasRequired = true;
            if (!hasRequired) return false;
        }

        foreach (var tag in ExcludedAbilityTags)
            if (abilityTags.Contains(tag))
                return false;

        return true;
    }
}
