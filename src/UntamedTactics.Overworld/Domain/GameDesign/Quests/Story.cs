/*
 * Story data pairing one quest with a campaign.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.Quests;

[Serializable]
public class Story : DataObject
{

    public Quest PGQuest;
    public Campaign Campaign { get; set; }
}
