/*
 * Where the party currently is: camp, map, or battle.
 */
namespace UntamedTactics.Overworld.Domain.GameDesign;

public enum PartyLocation
{
    Camp,
    Map,
    Battle
}
