/*
 * An account's campaign and lasting progression, plus unlocking by id.
 */
using System;
using System.Collections.Generic;

namespace UntamedTactics.Overworld.Domain.SaveState;

[Serializable]
public class Account
{
    public Campaign Campaign;
    public Progression Progression = new();

    /// <summary>
    /// Returns false and adds nothing when the id is already unlocked, so this path never stores a
    /// duplicate.
    /// </summary>
    public bool Unlock(string id)
    {
        if (Progression.UnlockedContent.Contains(id)) return false;
        Progression.UnlockedContent.Add(id);
        return true;
    }

    /// <summary>
    /// An id repeated in the list is added only once.
    /// </summary>
    public void Unlock(List<string> ids)
    {
        ids.ForEach(id => Unlock(id));
    }
}
