/*
 * Serializable reward entry: a reward type, an optional reward id and an amount, with None among
 * the types.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Region;

[Serializable]
public class EncounterReward
{
    public enum EncounterRewardType
    {
        Upgrades,
        Gold,
        Gem,
        Rune,
        Item,
        Shards,
        Exp,
        Tome,
        None,
        Orb,
        Artefacts
    }

    public EncounterRewardType Type;
    public string RewardId;
    public int RewardAmount;
}
