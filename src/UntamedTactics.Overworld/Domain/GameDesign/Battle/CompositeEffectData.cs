/*
 * Holds one triggered rule: a single trigger, a list of conditions and a list of effects, where
 * each setup carries generic int, string, bool and stack parameters whose use depends on the
 * chosen enum value. EffectClone builds a deep copy, with new condition setups, new effect setups
 * and new modifier objects, so changing the clone's lists or setups leaves the source unchanged.
 * The clone gets a fresh id from RNG.NextId and its attributes from AttributesCopy, and Clone
 * returns the same copy. ToString prints the numbered conditions, then "then", then the numbered
 * effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;
using Nest.Core.Util;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class CompositeEffectData : DataObject
{
    /// <summary>
    /// One test in the condition list: Condition picks the test, and IntParameter and
    /// StringParameter are its operands; this class does not decide which one a given test reads.
    /// </summary>
    [Serializable]
    public class ConditionSetup
    {
        public ConditionType Condition;

        public int IntParameter;

        public string StringParameter;

        public override string ToString()
        {
            return $"\tif{Condition} ({IntParameter},{StringParameter}))";
        }
    }

    /// <summary>
    /// One action in the effect list: Effect picks the action, the parameter fields are its
    /// arguments, and Modifiers holds the value changes it carries.
    /// </summary>
    [Serializable]
    public class EffectSetup
    {
        public string AbilityParameter;

        public EffectType Effect;

        public int IntParameter;

        public int StacksParameter;

        public string StatusEffectParameter;

        public string StringParameter;

        public bool BoolParameter;
        /// <summary>
        /// Starts as an empty list, so a new setup can be printed or cloned without first assigning
        /// modifiers.
        /// </summary>
        public List<ValueModifier> Modifiers = new();

        public override string ToString()
        {
            string desc = $"\t{Effect} (Int {IntParameter},Str {StringParameter},Sta {StatusEffectParameter}, Abi {AbilityParameter}, Stacks {StacksParameter}, Bool {BoolParameter})";
            // The summary has no trailing newline, so the first modifier follows it on the same
            // line after two tabs, and each modifier ends in a newline; with no modifiers the
            // summary stands alone.
            Modifiers.ForEach(m => desc += $"\t\t{m}\n");

            return desc;
        }
    }
    /// <summary>
    /// Tests a ConditionSetup can select; this class only stores, copies and prints the chosen
    /// value.
    /// </summary>
    public enum ConditionType
    {
        TargetIsFriendly,
        TargetIsEnemy,
        TargetIsSelf,
        AbilityHasTag,
        AbilityIsNamed,
        StatusEffectIsBuff,
        StatusEffectIsDebuff,
        TileIsOfType,
        AmountIsExactly,
        AmountIsLessThan,
        AmountIsMoreThan,
        TargetIsWithinDistance,
        TargetIsAdjacent,
        RollIsEqualOrSmallerThan,
        TargetHasStatusEffect,
        TargetHasAnyDebuff,
        TargetHasAnyBuff,
        StatusEffectIs,
        TargetDistanceIsEqualOrHigherThan
    }

    /// <summary>
    /// Actions an EffectSetup can select; as with conditions, this class only stores, copies and
    /// prints them.
    /// </summary>
    public enum EffectType
    {
        ModifySelf,
        ApplyStatusEffectOnSelf,
        ApplyStatusEffect,
        ModifyTarget,
        ModifySelfPermanent,
        DealDamagePhysical,
        DealDamageElemental,
        DealDamagePure,
        DealDamagePhysicalSelf,
        DealDamageElementalSelf,
        DealDamagePureSelf,
        Heal,
        DealDamageOnSelf,
        HealSelf,
        GainGold,
        ModifyNextAbility,
        ModifyAbilities,
        RemoveRandomStatusEffect,
        RemoveRandomStatusEffectSelf,
        ModifyParleyMeter,
        AddStatusEffectOnAbilities,
        CastAbilityOnSelf,
        CastAbilityOnTarget,
        RemoveStatusEffectByReference,
        ModifyPower,
        DealDamageMental,
        DealDamageMentalSelf,
        RemoveRandomBuff,
        RemoveRandomDebuff,
        RemoveRandomBuffSelf,
        RemoveRandomDebuffSelf,
        StealLoot,
        CastAbilityOnRandomNearbyTile,
        ModifyPowerByStacks,
        SwitchTeams,
        TransformToTileType,
        DealDamagePercentage
    }

    /// <summary>
    /// Events that can fire the rule; each object stores exactly one of them in Trigger.
    /// </summary>
    public enum TriggerType
    {
        OnAutoTrigger,
        OnApply,
        OnRemoveEffect,
        OnStartOfCombat,
        OnStartOfTurn,
        OnEndOfTurn,
        OnParley,
        OnCritical,
        OnKill,
        OnDeath,
        OnDamageTarget,
        OnHealTarget,
        OnAbilityCast,
        OnAbilityApply,
        OnInflictStatusEffect,
        OnReceiveStatusEffect,
        OnDodge,
        OnTargetDodge,
        OnResist,
        OnTargetResist,
        OnTileChange,
        OnReceiveCritical,
        OnReceiveDamage,
        OnReceiveHeal,
        OnAddStack,
        OnRemoveStack,
    }

    /// <summary>
    /// A single trigger per object, so reacting to two events takes two CompositeEffectData
    /// instances.
    /// </summary>
    public TriggerType Trigger;

    /// <summary>
    /// ToString numbers these from 1; an empty list prints nothing before "then".
    /// </summary>
    public List<ConditionSetup> Conditions = new();

    public List<EffectSetup> Effects = new();

    /// <summary>
    /// Delegates to EffectClone, so callers going through the base Clone also get a deep copy with
    /// a new id.
    /// </summary>
    public override DataObject Clone
    {
        get
        {
            return EffectClone;
        }
    }

    public CompositeEffectData EffectClone
    {
        get
        {
            // Every copied modifier gets Priority 1 instead of the source modifier's priority, and
            // Id comes from RNG.NextId, so the copy never shares the source's id unless RNG.NextId
            // repeats one.
            return new()
            {
                Conditions = Conditions.Select(c => new ConditionSetup
                {
                    Condition = c.Condition,
                    IntParameter = c.IntParameter,
                    StringParameter = c.StringParameter,
                }).ToList(),
                Effects = Effects.Select(f => new EffectSetup
                {
                    Effect = f.Effect,
                    IntParameter = f.IntParameter,
                    StringParameter = f.StringParameter,
                    StatusEffectParameter = f.StatusEffectParameter,
                    AbilityParameter = f.AbilityParameter,
                    StacksParameter = f.StacksParameter,
                    BoolParameter = f.BoolParameter,
                    Modifiers = f.Modifiers.Select(m => new ValueModifier
                    {
                        AttributeName = m.AttributeName,
                        ChangeType = m.ChangeType,
                        Identifier = m.Identifier,
                        Type = m.Type,
                        StringValue = m.StringValue,
                        IntValue = m.IntValue,
                        FloatValue = m.FloatValue,
                        DoubleValue = m.DoubleValue,
                        BoolValue = m.BoolValue,
                        Value = m.Value,
                        Priority = 1
                    }).ToList()

                }).ToList(),
                Name = Name,
                Id = RNG.NextId,
                DisplayName = DisplayName,
                Trigger = Trigger,
                Attributes = AttributesCopy
            };
        }
    }

    /// <summary>
    /// With Id 7, trigger OnKill, one condition and one effect, the text is the header line
    /// "[CompositeEffect] #7", a tab and "OnKill", then "1." plus the condition, a "then" line, and
    /// "1." plus the effect.
    /// </summary>
    public override string ToString()
    {
        string desc = $"[CompositeEffect] #{Id}\t{Trigger}\n";
        for(int i = 0; i < Conditions.Count; i++)
        {
            desc += $"\t{i + 1}.\t{Conditions[i]}\n";
        }
        desc += $"\tthen\n";
        for (int i = 0; i < Effects.Count; i++)
        {
            desc += $"\t{i + 1}.\t{Effects[i]}\n";
        }
        return desc;
    }
}
