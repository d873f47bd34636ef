/*
 * Declares a serializable type with no members, saved as an empty object.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class StatusEffectInflict
{
}
