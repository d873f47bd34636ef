/*
 * Serializable data object carrying how many regions a session requires.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using System;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;

[Serializable]
public class SessionSetup : DataObject
{
    public int RegionsRequired;
}
