// The start: the scene table (what each scene file would hold at its root), then StartingScene and frames until quit.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Describes each scene as a builder registered with Player under the scene's name. Each builder
/// creates root objects through Player.Placeholder, adds that scene's components and sets the
/// fields a scene file would otherwise hold.
/// </summary>
public static class Scenes
{
    public static void Main(string[] args)
    {
        // The first argument caps the number of steps, so "300" runs at most 300. With no argument
        // the cap is int.MaxValue and only a quit ends the loop. An argument that is not a number
        // makes int.Parse throw.
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        // Every builder is registered before the first LoadScene names a scene.
        Register();
        Player.LoadScene("StartingScene");
        // Each pass is one Player.Step, and the loop also ends as soon as Player.HasQuit turns
        // true.
        for (int i = 0; i < frames && !Player.HasQuit; i++) Player.Step();
        Application.Quit();
    }

    public static void Register()
    {
        Player.RegisterScene("StartingScene", () => Root("StartingScene").AddComponent<StartingScene>());
        // Init puts the managers on one root that carries DoNotDestroy, then hands off to
        // LoadingToStoryPage through a ChangeScene.
        Player.RegisterScene("Init", () =>
        {
            GameObject managers = Root("Managers");
            managers.AddComponent<DoNotDestroy>();
            managers.AddComponent<GameDataManager>();
            managers.AddComponent<PlayerManager>();
            managers.AddComponent<DataManager>();
            managers.AddComponent<CharacterManager>();
            managers.AddComponent<ItemManager>();
            managers.AddComponent<ArtifactManager>();
            managers.AddComponent<SkillManager>();
            managers.AddComponent<ScrollManager>();
            managers.AddComponent<PropsManager>();
            managers.AddComponent<WallTileManager>();
            managers.AddComponent<QuestManager>();
            managers.AddComponent<AchievementManager>();
            managers.AddComponent<TimerManager>();
            managers.AddComponent<TransactionManager>();
            managers.AddComponent<TutorialManager>();
            managers.AddComponent<AdvertisementManager>();
            CheatCodeManager cheat = Player.Placeholder("CheatCodeManager", managers.transform).AddComponent<CheatCodeManager>();
            // Cheats are on only when GAME_CHEATS is exactly "1"; an unset variable or any other
            // value leaves them off.
            cheat.isCheatCodeEnabled = Environment.GetEnvironmentVariable("GAME_CHEATS") == "1";
            // Fill comes before the next two lines, which use inputFieldBoxRef and messageRef,
            // fields this builder never assigns itself.
            Player.Fill(cheat);
            cheat.inputFieldBoxRef.SetActive(false);
            cheat.messageRef.gameObject.SetActive(false);
            Root("ChangeScene").AddComponent<ChangeScene>().sceneName = "LoadingToStoryPage";
        });
        // LoadingToStoryPage leads to StoryPage.
        Loading("LoadingToStoryPage", "StoryPage");
        Player.RegisterScene("StoryPage", () =>
        {
            SkipScene skip = Root("SkipScene").AddComponent<SkipScene>();
            skip.sceneList.Add("Start Scene");
            // The list runs Start Scene, Story 1 to Story 11, then Credits: 13 names in this
            // order.
            for (int i = 1; i <= 11; i++) skip.sceneList.Add("Story " + i);
            skip.sceneList.Add("Credits");
            Player.Fill(skip);
            Player.AnimationEnd(skip.animator, "SkipScene", skip.gameObject, "OnStoryComplete");
        });
        Loading("LoadingToCharacterSelection", "CharacterSelection");
        Player.RegisterScene("CharacterSelection", () =>
        {
            CharacterSelection selection = Root("CharacterSelection").AddComponent<CharacterSelection>();
            Player.Fill(selection);
            // Both character buttons and the select button start disabled, and the flame starts
            // hidden.
            selection.maleCharacterButtonRef.interactable = selection.femaleCharacterButtonRef.interactable = false;
            selection.selectButtonRef.interactable = false;
            selection.flameRef.SetActive(false);
            Player.AnimationEnd(selection.titleAnimatorRef, "PlayAnimation", selection.gameObject, "StartShowingCharacters");
            // Show and Hide on the description animator both lead to the same OnAnimationComplete
            // method.
            Player.AnimationEnd(selection.characterDescriptionRef, "Show", selection.gameObject, "OnAnimationComplete");
            Player.AnimationEnd(selection.characterDescriptionRef, "Hide", selection.gameObject, "OnAnimationComplete");
        });
        Player.RegisterScene("RestoringProgress", () => Root("RestorePlayerProgress").AddComponent<RestorePlayerProgress>());
        Player.RegisterScene("MainMenu", () =>
        {
            MenuController menu = Root("MenuController").AddComponent<MenuController>();
            menu.canvasRef = menu.gameObject.AddComponent<Canvas>();
            // The tutorial page is a child of the menu object; it is given three image paths and
            // left inactive.
            menu.tutorialPageRef = Child<TutorialPage>(menu, "TutorialPage");
            menu.tutorialPageRef.tutorialPagePaths = new[] { "Images/Tutorial/Tutorial_1", "Images/Tutorial/Tutorial_2", "Images/Tutorial/Tutorial_3" };
            menu.tutorialPageRef.gameObject.SetActive(false);
            StartingPage startingPage = Root("StartingPage").AddComponent<StartingPage>();
            // The menu reference is set before Fill, and the start button is made non-interactable
            // after it.
            startingPage.menuControllerRef = menu;
            Player.Fill(startingPage);
            startingPage.buttonRef.interactable = false;
            menu.iapStoreHandlerRef = Root("IAPStoreHandler").AddComponent<IAPStoreHandler>();
            // MainMenu and GameScene each build their own EventSystem root.
            Root("EventSystem").AddComponent<EventSystem>();
        });
        Loading("LoadingToGameScene", "GameScene");
        Player.RegisterScene("GameScene", () =>
        {
            GameManager game = Root("GameManager").AddComponent<GameManager>();
            Root("GameUiManager").AddComponent<GameUiManager>();
            Root("InputManager").AddComponent<InputManager>();
            CameraController cameraController = Root("CameraController").AddComponent<CameraController>();
            // The camera is a child of the controller and carries CameraShake and the MainCamera
            // tag; the controller's move speed rate is 0.02.
            cameraController.cameraRef = Child<Camera>(cameraController, "Main Camera");
            cameraController.cameraShakeRef = cameraController.cameraRef.gameObject.AddComponent<CameraShake>();
            cameraController.cameraRef.gameObject.tag = "MainCamera";
            cameraController.moveSpeedRate = 0.02f;
            game.gameViewCameraRef = cameraController;
            Root("EventSystem").AddComponent<EventSystem>();
        });
        // LoadingToMainMenu leads back to MainMenu.
        Loading("LoadingToMainMenu", "MainMenu");
    }

    /// <summary>
    /// Root objects have no parent. Child places the new object under the owner's transform and
    /// returns the added component.
    /// </summary>
    static GameObject Root(string name) => Player.Placeholder(name);

    static T Child<T>(Component owner, string name) where T : Component => Player.Placeholder(name, owner.transform).AddComponent<T>();

    /// <summary>
    /// Every loading scene gets the same builder: one ChangeScene root whose sceneName is the next
    /// scene.
    /// </summary>
    static void Loading(string scene, string next) =>
        Player.RegisterScene(scene, () => Root("ChangeScene").AddComponent<ChangeScene>().sceneName = next);
}
