using System;

namespace UntamedTactics.Overworld.Domain.SessionReport;

/// <summary>
/// [Serializable] makes the shared JSON settings serialize these types by their fields.
/// </summary>
[Serializable]
public class BattleStats
{
}

[Serializable]
public class HeroStats
{
}
