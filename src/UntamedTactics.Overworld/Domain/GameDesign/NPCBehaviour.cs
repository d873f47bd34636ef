/*
 * Behaviour kinds for an NPC; None is value 0 and so the default.
 */
namespace UntamedTactics.Overworld.Domain.GameDesign;

public enum NPCBehaviour
{
    None,
    Default,
    Chase,
    Guard,
    Patrol
}
