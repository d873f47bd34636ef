/*
 * Data for a board object: whether it can be destroyed or moved, its health, and flags for
 * disabling its tile and blocking targeting.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class Obstacle : DataObject
{
    public bool Destructible;

    public int Health;

    public bool Movable;

    public bool DisablesTile;
    public bool IsUntargetable;
}
