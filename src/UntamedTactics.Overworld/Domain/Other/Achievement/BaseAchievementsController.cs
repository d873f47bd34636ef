/*
 * Keeps a running total for each achievement kind and logs every change.
 */
using System.Collections.Generic;
using Nest.Core.Logging;
using UntamedTactics.Overworld.Domain.Enums;

namespace UntamedTactics.Overworld.Domain.Other.Achievement;

public class BaseAchievementsController
{
    public Dictionary<AchievementType, int> Progress = new();

    public void ProgressAchievement(AchievementType type, int amount)
    {
        // A missing key counts as 0, so adding 50 and then 30 stores 50 and then 80.
        Progress[type] = Progress.GetValueOrDefault(type) + amount;
        Logger.Log($"[Achievement] {type} progressed by {amount} to {Progress[type]}.");
    }
}
