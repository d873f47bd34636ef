/*
 * Holds a chapter's ordered quest list and works out progress from each quest's completion flag.
 * The completion helpers mark all quests, all but last bosses, or a leading run of them, and Reset
 * clears every flag.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class Chapter : DataObject
{
    public int ChapterNumber = 0;
    public List<Quest> Quests = new List<Quest>();

    public List<Quest> CompletedQuests => Quests.Where(q => q.IsComplete).ToList();

    /// <summary>
    /// An empty quest list counts as complete.
    /// </summary>
    public bool IsComplete => Quests.TrueForAll(q => q.IsComplete);

    /// <summary>
    /// Gives the first incomplete quest, or the first quest once all are done; an empty list
    /// throws.
    /// </summary>
    public Quest CurrentQuest => Quests.FirstOrDefault(q => !q.IsComplete) ?? Quests.First();

    public List<string> AvailableRegions = new List<string>();

    public List<string> Rewards = new List<string>();
    public List<string> AvailablePaths = new List<string>();

    public Encounter IntroEncounter;

    public int RegionsRequired = 0;

    public PartyLocation DefaultPartyLocation;

    public void CompleteCurrentQuest()
    {
        CurrentQuest.IsComplete = true;
    }

    public bool DisableCampVisit = false;

    public void CompleteChapter()
    {
        Quests.ForEach(q => q.IsComplete = true);
    }

    public void CompleteChapterUntilLastBoss()
    {
        Quests.ForEach(q => { if (!q.IsLastBoss) q.IsComplete = true; });
    }
    public void CompleteByCount(int count)
    {
        // Marks the first count quests in list order, capped at the list length; zero or a
        // negative count marks none.
        for (var i = 0; i < Math.Min(count, Quests.Count); ++i)
        {
            Quests[i].IsComplete = true;
        }
    }

    /// <summary>
    /// Marks every quest before the first one with this name, and that quest too when include is
    /// set; if no name matches, every quest is marked.
    /// </summary>
    public void CompleteUpTo(string quest, bool include = false)
    {
        for (var i = 0; i < Quests.Count; ++i)
        {
            if (Quests[i].Name != quest)
            {
                Quests[i].IsComplete = true;
            }
            else
            {
                if (include)
                {
                    Quests[i].IsComplete = true;
                }
                break;
            }
        }
    }

    public void Reset()
    {
        Quests.ForEach(q => q.IsComplete = false);
    }
    }
