using UntamedTactics.Overworld.Domain.Other.Achievement;

namespace UntamedTactics.Overworld.Domain.GameFlow;

public static class OverworldBootstrapper
{
    // Creates the overworld's controllers on a design file and a save folder: a saved session resumes, else a campaign run starts.
    public static OverworldAPI Start(string designPath, string saveFolder)
    {
        var gameDataController = new GameDataController(designPath);
        var sessionController = new SessionController(new DataController(saveFolder), gameDataController);
        if (sessionController.CurrentSession == null) sessionController.StartNewSession(999);

        var contentController = new ContentController(gameDataController.GameDesign, sessionController.Account.Progression.UnlockedContent);
        var worldBuilder = new WorldBuilder(sessionController, contentController, gameDataController);
        var api = new OverworldAPI(sessionController, gameDataController, contentController, worldBuilder, new BaseAchievementsController());
        api.Initialize();
        return api;
    }
}
