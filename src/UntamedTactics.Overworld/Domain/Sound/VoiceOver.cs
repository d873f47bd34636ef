using System;

namespace UntamedTactics.Overworld.Domain.Sound;

/// <summary>
/// [Serializable] makes the shared JSON settings serialize this type by its fields.
/// </summary>
[Serializable]
public class VoiceOver
{
}
