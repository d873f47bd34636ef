/*
 * Seven subjects a parley can be about.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign;

[Serializable]
public enum ParleyTopic
{
    Wilds,
    Region,
    Faction,
    Food,
    Interest,
    Aspiration,
    Family
}
