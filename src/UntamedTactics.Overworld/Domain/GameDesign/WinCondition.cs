/*
 * Win goals; DefeatAll is value 0, so it is the default when the field is unset.
 */
namespace UntamedTactics.Overworld.Domain.GameDesign;

public enum WinCondition
{
    DefeatAll,

    DefeatSingle,

    Escort,

    Escape,

    DefeatX,

    InteractAndEscape,
    DefeatBoss
}
