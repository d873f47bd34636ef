/*
 * Two run phases with explicit values: before the run (0) and after it (1).
 */
namespace UntamedTactics.Overworld.Domain.GameDesign;

public enum RunState
{
    PreRun = 0,
    PostRun = 1
}
