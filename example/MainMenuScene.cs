using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameScene;

/// <summary>The MainMenu scene: the menu's objects made from the project's classes and wired as the scene file wires them.</summary>
public static class MainMenuScene
{
    public static void Build()
    {
        // The scene holds its AudioManager, kept across loads by DontDestroyObject; each menu load brings a new one,
        // whose Awake takes over the instance with both switches on.
        var keep = new GameObject("AudioManager");
        keep.AddComponent<AudioManager>();
        keep.AddComponent<DontDestroyObject>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var manager = new GameObject("MainMenuUIManager").AddComponent<MainMenuUIManager>();
        manager.gameObject.AddComponent<AudioSource>();

        // The main menu.
        var main = manager.mainMenuUI = UI("mainMenuUI", canvas);
        var menu = main.AddComponent<MainMenuUI>();
        menu.startGameButton = Button("startGameButton", main, "Start");
        menu.soundClickButton = Button("soundClickButton", main, null);
        menu.musicClickButton = Button("musicClickButton", main, null);
        menu.soundImg = new[] { Sprite.Blank("SoundOff"), Sprite.Blank("SoundOn") };
        menu.musicImg = new[] { Sprite.Blank("MusicOff"), Sprite.Blank("MusicOn") };
        menu.soundClickButton.image.sprite = menu.soundImg[1];   // saved with the "on" sprites
        menu.musicClickButton.image.sprite = menu.musicImg[1];
        Button("MoreInfo", main, "More").gameObject.AddComponent<MoreInfo>();

        // The mode select, with the mode 2 lock drawn over its button and the confirm panel for a saved game.
        var select = manager.selectModeMenuUI = UI("selectModeMenuUI", canvas, false);
        var modes = select.AddComponent<ModeSelectUI>();
        modes.mode1Button = Button("mode1Button", select, "Cockroach");
        modes.mode2Button = Button("mode2Button", select, "Mosquito");
        modes.lockMode2 = Button("lockMode2", modes.mode2Button.gameObject, "Watch a video to unlock");
        modes.tipsAsset = Assets.Tips;
        modes.confirmTipUI = UI("confirmTipUI", select, false);
        modes.continueGameButton = Button("continueGameButton", modes.confirmTipUI, "Continue");
        modes.newGameButton = Button("newGameButton", modes.confirmTipUI, "New game");
        var back = Button("backButton", select, "Back");
        back.onClick.AddListener(manager.GameMainMenu);

        // The loading screen.
        var load = manager.loadSceneUI = UI("loadSceneUI", canvas, false);
        load.AddComponent<LoadSceneUI>().tipsText = Label("tipsText", load, "");
        var async = load.AddComponent<AsyncLoadScene>();
        var loading = Label("loading", load, "Loading...").gameObject;
        var ok = Button("loadOk", load, "Tap to start");
        ok.onClick.AddListener(async.Confirm);
        Set(async, "loading", loading);
        Set(async, "loadOk", ok.gameObject);
        Set(async, "delayTime", 2f);

        // The transition, drawn over everything while its clip plays.
        var transition = manager.transitionUI = UI("transitionUI", canvas, false);
        transition.AddComponent<Image>();
        transition.AddComponent<Animator>().runtimeAnimatorController =
            new RuntimeAnimatorController("Transition") { lengths = { ["Transition"] = 0.5f } };

        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        modes.lockMode2.onClick.AddListener(() => ads.WatchVideoAdGetProp("UnlockMode2"));
        ads.showAdButton = new[] { back };
        ads.showAdOnActivation = new[] { select };
    }
}
