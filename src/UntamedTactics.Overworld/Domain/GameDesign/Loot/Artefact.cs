/*
 * Loot item that carries an Amount of artefacts.
 */
using System;
using Nest.Core.Domain.Data;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class Artefact : LootItem
{
    public int Amount;
}
