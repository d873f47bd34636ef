/*
 * Data object with a damage amount and a heal amount.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class TileEffect : DataObject
{
    public int Damage;

    public int Heal;
}
