/*
 * Achievement kinds that BaseAchievementsController uses as keys for its progress counts.
 */
namespace UntamedTactics.Overworld.Domain.Enums;

public enum AchievementType
{
    FullEpicRunesSingleChar,
    FullRunesParty,
    FullGemsSingleChar,
    FullConsumablesParty,
    CollectGold300,
    RunDeathless,
    CompleteChapter1,
    CompleteChapter2,
    CompleteChapter3,
    CompleteChapter4
}
