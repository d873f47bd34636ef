/*
 * Owns the player's account and the running session and persists both through the data controller,
 * blocking on each task. Construction loads or creates the account and replaces its campaign with
 * a fresh design copy when HasUpdateFrom reports a change. It then saves the account and resumes a
 * saved session, re-linking that session to the account's campaign. StartNewSession builds a
 * campaign or an adventure run and replaces the current session. CurrentEncounter follows the
 * party's region name and location to the encounter in progress, or gives null along the way.
 */
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Camp;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.Region;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;
using UntamedTactics.Overworld.Domain.SaveState;

public class SessionController : ISessionController
{
    /// <summary>
    /// Every new party starts at level 1 with this experience cap.
    /// </summary>
    private const int PartyMaxExperience = 100;
    private readonly IDataController dataController;
    private readonly GameDataController gameDataController;

    public Account Account { get; }
    public Session CurrentSession { get; private set; }

    public Encounter CurrentEncounter => CurrentSession?.World.Regions
        .FirstOrDefault(r => r.Name == CurrentSession.Party.CurrentRegionName)?
        .GetEncounterById(CurrentSession.Party.RegionLocation)?.Encounter;

    public SessionController(IDataController dataController, GameDataController gameDataController)
    {
        this.dataController = dataController;
        this.gameDataController = gameDataController;
        var campaign = gameDataController.GameDesign.Campaign;
        // A new account gets a copy of the design's campaign, so account progress never changes
        // the design object.
        Account = dataController.HasAccount().Result
            ? dataController.LoadAccount().Result
            : new Account { Campaign = gameDataController.Copy(campaign) };
        if (Account.Campaign.HasUpdateFrom(campaign)) Account.Campaign.Update(gameDataController.Copy(campaign));
        // Saves even when nothing changed, so an account file always exists after construction.
        SaveAccount();

        if (dataController.HasSession().Result)
        {
            CurrentSession = dataController.LoadSession().Result;
            // Points the loaded session at the account's campaign, so both share one object
            // instead of whatever the session file held.
            CurrentSession.Story.Campaign = Account.Campaign;
        }
    }

    public Session StartNewSession(int startingChapter)
    {
        var design = gameDataController.GameDesign;
        // A negative chapter makes an adventure run; zero or more makes a campaign run.
        var session = new Session
        {
            IsCampaign = startingChapter >= 0,
            Setup = new SessionSetup(),
            Story = new Story { Campaign = Account.Campaign },
            Camp = new Camp { Buildings = gameDataController.Copy(design.Buildings), CanVisit = true },
            Party = new Party { Level = 1, MaxExperience = PartyMaxExperience, Location = PartyLocation.Camp }
        };

        List<string> regions;
        if (session.IsCampaign)
        {
            // Has to come before reading ActiveChapter, which depends on the chapter set here.
            Account.Campaign.SetStartingChapterTo(startingChapter);
            var chapter = Account.Campaign.ActiveChapter;
            regions = chapter.AvailableRegions;
            session.Setup.RegionsRequired = chapter.RegionsRequired;
            // Only campaign runs move the party; adventure runs keep it at the camp.
            session.Party.Location = chapter.DefaultPartyLocation;
        }
        else
        {
            regions = design.Adventure.AvailableRegions;
            session.Setup.RegionsRequired = design.Adventure.RequiredRegions;
        }

        // Each region is a fresh copy looked up by name; a name that isn't a Region puts null in
        // the list.
        session.World = new World { Regions = regions.Select(r => gameDataController.GetDefaultObject(r) as Region).ToList() };
        // Only heroes available under the account's unlocked content join, each as a copy.
        session.Party.Heroes = design.Heroes
            .Where(h => design.IsAvailable(h, Account.Progression.UnlockedContent))
            .Select(gameDataController.Copy).ToList();
        // Each hero starts with its first kit, and a hero without kits makes First throw.
        session.Party.Heroes.ForEach(h => h.ApplyKit(h.Kits.First()));

        // Any existing session is dropped; account and session are both saved so the files match
        // the new run.
        CurrentSession = session;
        SaveAccount();
        SaveSession();
        return session;
    }

    public void CompleteCurrentEncounter()
    {
        // Requires an encounter in progress; with none, CurrentEncounter is null and this line
        // throws.
        CurrentEncounter.IsComplete = true;
        SaveSession();
    }

    public void SaveAccount()
    {
        dataController.SaveAccount(Account).Wait();
    }

    public void SaveSession()
    {
        dataController.SaveSession(CurrentSession).Wait();
    }
}
