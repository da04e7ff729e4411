// Shared steps: the start played as a player plays it, up to the town (MainMenu).
using UnityEngine;

public static class Town
{
    // A new game on a fresh prefs file: title, intro, hero heroId (1 Crimson, 2 Scarlet); the town opens the Tavern for chat 9.
    public static MenuController NewGame(uint heroId = 2)
    {
        Boot.Start();
        return NewGameFromTitle(heroId);
    }

    // From the title screen in the same run: a frame, New Game (which wipes the save), intro, hero heroId, town.
    public static MenuController NewGameFromTitle(uint heroId = 2)
    {
        Player.Step();
        Object.FindObjectOfType<StartingScene>().ClickToNewGame();
        SkipIntro();
        Boot.StepUntil(() => Player.Scene == "CharacterSelection");
        CharacterSelection selection = Object.FindObjectOfType<CharacterSelection>();
        Boot.StepUntil(() => selection.femaleCharacterButtonRef.interactable);
        if (heroId == 1) selection.ClickOnMaleCharacter(); else selection.ClickOnFemaleCharacter();
        Boot.StepUntil(() => selection.selectButtonRef.interactable);
        selection.ConfirmCharacterSelection();
        return InTown();
    }

    // The game quit (prefs saved) and started again on the same prefs file, at the title screen; the run before it
    // must not have thrown (the restart clears Player.Exceptions).
    public static void Restart()
    {
        Xunit.Assert.Empty(Player.Exceptions);
        Application.Quit();
        Player.Reset();
        UnityEngine.Random.seed = 1;
        Scenes.Register();
        Player.LoadScene("StartingScene");
        Player.Step();
    }

    // A restart, Continue and the intro tapped away: the town with the saved hero, no page open.
    public static MenuController Continue()
    {
        Restart();
        Object.FindObjectOfType<StartingScene>().ClickToContinueGame();
        SkipIntro();
        return InTown();
    }

    static void SkipIntro()
    {
        Boot.StepUntil(() => Player.Scene == "StoryPage");
        Player.Step();
        Player.PressMouse(0);
    }

    static MenuController InTown()
    {
        Boot.StepUntil(() => Player.Scene == "MainMenu");
        MenuController menu = Object.FindObjectOfType<MenuController>();
        Player.Step();
        Boot.StepUntil(() => !menu.GetIsLoading());
        return menu;
    }
}
