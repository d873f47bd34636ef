/*
 * Session record: serial id, completed encounter count, and hero and battle stat lists.
 */
using UntamedTactics.Overworld.Domain.SessionReport;
using System.Collections.Generic;

public class SessionStats
{
    public int SessionSerialId;
    public int EncountersCompleted;
    public List<HeroStats> Heroes;
    public List<BattleStats> Battles;
}
