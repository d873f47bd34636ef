/*
 * Contract for the current account, session and encounter: starting a session at a given chapter,
 * completing the current encounter, and saving the account or the session.
 */
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.SaveState;

public interface ISessionController
{
    Account Account { get; }
    Session CurrentSession { get; }
    Encounter CurrentEncounter { get; }

    Session StartNewSession(int startingChapter);
    void CompleteCurrentEncounter();
    void SaveAccount();
    void SaveSession();

}
