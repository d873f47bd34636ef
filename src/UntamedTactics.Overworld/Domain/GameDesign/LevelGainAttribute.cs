/*
 * Stats a level gain can raise; the numeric values skip 5–6 and 9–10.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign;

[Serializable]
public enum LevelGainAttribute
{
    MaxHealth,
    CritChance,
    CritDamage,
    Speed,
    Attack,
    Defense = 7,
    Dodge,
    Move = 11
}
