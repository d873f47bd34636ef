/*
 * Tracks a campaign's progress as an ordered list of chapters, a current chapter index and a map
 * of recorded choices from string keys to integers. The active chapter and quest are read through
 * the index, which the chapter-loading methods move to the first incomplete chapter. Choices are
 * written by key and queried either as a key/value tuple or by matching a level's stored value. An
 * update from a newer campaign appends only the chapters beyond the current count, so existing
 * progress is kept.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;

[Serializable]
public class Campaign : DataObject
{
    #region Properties

    public bool IsComplete => Chapters.TrueForAll(c => c.IsComplete);

    public Quest ActiveQuest => ActiveChapter.CurrentQuest;

    public List<Chapter> Chapters = new List<Chapter>();

    public int CurrentChapterIndex = 0;

    public Dictionary<string, int> Choices = new Dictionary<string, int>();

    /// <summary>
    /// Any out-of-range index, including a negative one, falls back to the last chapter.
    /// </summary>
    public Chapter ActiveChapter
    {
        get {
            if (CurrentChapterIndex >= 0 && CurrentChapterIndex < Chapters.Count)
                return Chapters[CurrentChapterIndex];
            else
            {
                return Chapters[Chapters.Count - 1];
            }
        }
    }

    public Chapter FirstIncompleteChapter
    {
        get {
            return Chapters.FirstOrDefault(ch => !ch.IsComplete);
        }
    }

    #endregion

    public void LoadFirstIncompleteChapter()
    {
        // The IsComplete guard means at least one incomplete chapter exists, so the scan below
        // stops before running past the list.
        if (IsComplete || CurrentChapterIndex >= Chapters.Count) { 
        return;
        }
        CurrentChapterIndex = 0;
        while (ActiveChapter.IsComplete)
        {
            CurrentChapterIndex++;
        }
    }

    public void SetStartingChapterTo(int chapter)
    {
        // When chapter is 999 the current index is left unchanged.
        if (chapter != 999)
        CurrentChapterIndex = chapter;

        Chapters.ForEach(x => x.Reset());
        // For chapter 2 of 4, all chapters are reset, chapters 0 and 1 are completed, and the scan
        // then lands on index 2. An index at or past the count returns early from the load,
        // leaving ActiveChapter on its last-chapter fallback.
        if (chapter > 0 && chapter < Chapters.Count)
        {
            for (var c = 0; c < chapter; c++) {
                Chapters[c].CompleteChapter();
            }
            LoadFirstIncompleteChapter();
        }
        else LoadFirstIncompleteChapter();
    }

    public Tuple<string, int> GetChoice(string key)
    {
        if (Choices.ContainsKey(key))
        {
            return new Tuple<string, int>(key, Choices[key]);
        }
        return null;
    }

    public bool IsChoiceUnlocked(string level, string choice)
    {
        if (Choices.ContainsKey(level))
        {
            // An empty choice matches any stored value for the level; otherwise int.Parse throws
            // on non-numeric text.
            if (choice == "") return true;
            if (Choices[level] == int.Parse(choice))
                return true;
        }
        return false;
    }

    public void AddChoice(string key, int val)
    {
        if (key == null)
            return;

        if (Choices.ContainsKey(key))
        {
            Choices[key] = val;
        }
        else
        {
            Choices.Add(key, val);
        }
    }

    /// <summary>
    /// CurrentChapterIndex is left as it is.
    /// </summary>
    public void Reset()
    {
        Chapters.ForEach(c => c.Reset());
        Choices = new Dictionary<string, int>();
    }

    public void ResetCurrentChapter()
    {
        ActiveChapter.Reset();
    }

    public void ResetChoices()
    {
        Choices = new Dictionary<string, int>();
    }


    #region Campaign Update
    /// <summary>
    /// Only chapter counts are compared, not chapter contents.
    /// </summary>
    public bool HasUpdateFrom(Campaign newCampaign)
    {
        return Chapters.Count < newCampaign.Chapters.Count;
    }
    public void Update(Campaign newCampaign)
    {
        var newChapters = new List<Chapter>();
        // Chapters already held are kept; only chapters at positions past the current count are
        // copied, reset and appended.
        for (var i = Chapters.Count; i < newCampaign.Chapters.Count; ++i)
        {
            newChapters.Add(newCampaign.Chapters[i]);
        }
        newChapters.ForEach(c =>
        {
            c.Reset();
        });
        Chapters.AddRange(newChapters);
    }
    #endregion

}
