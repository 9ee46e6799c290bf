/*
 * Drives the main menu through its buttons. Each fact loads the MainMenu scene, taps named UI
 * objects through Player, plays frames through Engine, and then asserts on scene objects,
 * AudioManager's sound and music values, button sprites, PlayerPrefs saves and unlocks, and the
 * platform calls collected in AndroidJavaObject.calls. The helpers chain together: Menu loads the
 * scene and plays a tenth of a second, ToModes adds the start tap and the one-second transition,
 * and UntilLoaded plays frames until another scene is active. Between steps, what carries over is
 * the scene, PlayerPrefs and static fields such as GameModeState.gameMode and GameLoad.loadGame.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 8: the main menu, played from its buttons.</summary>
public class MainMenuTests : Play
{
    /// <summary>
    /// Plays a tenth of a second after loading, so the scene has run a few frames before any lookup
    /// by name.
    /// </summary>
    static void Menu() { Engine.LoadScene("MainMenu"); Player.Wait(0.1f); }
    /// <summary>
    /// The one-second wait covers the transition, which Job4 shows is gone within a second, so the
    /// mode select panel is up when ToModes returns.
    /// </summary>
    static void ToModes() { Menu(); Player.Tap("startGameButton"); Player.Wait(1); }
    /// <summary>
    /// GameObject.Find only returns active objects, so an inactive panel counts as not shown.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Music looks the source up on each access, so after Menu reloads the scene it reads the new
    /// scene's manager and not a destroyed one.
    /// </summary>
    static AudioSource Music => GameObject.Find("MainMenuUIManager").GetComponent<AudioSource>();
    static string Sprite(string button) => GameObject.Find(button).GetComponent<Image>().sprite.name;

    /// <summary>Frames until the scene changes (the game scene gets no Update before the assertions).</summary>
    static void UntilLoaded(string scene)
    {
        // The condition is checked before each step and the loop stops after 300 frames; if the
        // scene never changed, the assertion reports the scene that is active instead.
        for (int i = 0; i < 300 && Scene != scene; i++) Engine.Step(Engine.FrameTime);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void Job1_MenuPlaysItsMusicOnALoop()
    {
        Menu();
        // Two seconds is four times the clip's length, so isPlaying can only still be true here if
        // the clip loops.
        Player.Wait(2); // the clip is 0.5 s long
        Assert.True(Music.isPlaying);
        Assert.True(Music.loop);
        Assert.Equal("BGM", Music.clip.name);
    }

    [Fact]
    public void Job2_SoundSwitchFlipsSoundAndSpriteAndSilencesEffects()
    {
        Menu();
        // A fresh source outside the menu counts one-shots. With sound off, PlaySound must leave
        // oneShots at 0; with sound on, the last one-shot must be the Eat clip.
        var effects = new GameObject("Effects").AddComponent<AudioSource>();
        Player.Tap("soundClickButton");
        Assert.Equal(0, AudioManager.instance.sound);
        Assert.Equal("SoundOff", Sprite("soundClickButton"));
        AudioManager.instance.PlaySound(effects, "Eat");
        Assert.Equal(0, effects.oneShots);

        Player.Tap("soundClickButton");
        Assert.Equal(1, AudioManager.instance.sound);
        Assert.Equal("SoundOn", Sprite("soundClickButton"));
        AudioManager.instance.PlaySound(effects, "Eat");
        Assert.Equal("Eat", effects.lastOneShot.name);

        // The third tap turns sound off again before the reload, so the next assertion shows the
        // new menu starts at sound 1 instead of keeping the off state.
        Player.Tap("soundClickButton");
        Menu(); // the next menu comes with sound on
        Assert.Equal((1, "SoundOn"), (AudioManager.instance.sound, Sprite("soundClickButton")));
    }

    [Fact]
    public void Job3_MusicSwitchPausesAndResumesAndTheNextMenuComesWithMusicOn()
    {
        Menu();
        Player.Tap("musicClickButton");
        Assert.False(Music.isPlaying);
        Assert.Equal("MusicOff", Sprite("musicClickButton"));
        Player.Tap("musicClickButton");
        Assert.True(Music.isPlaying);
        Assert.Equal("MusicOn", Sprite("musicClickButton"));

        // Music is switched off before the reload for the same reason: the reloaded menu must
        // start with music 1 and playing.
        Player.Tap("musicClickButton");
        Menu(); // back from a game: the scene's own AudioManager, music on
        Assert.Equal(1, AudioManager.instance.music);
        Assert.Equal("MusicOn", Sprite("musicClickButton"));
        Assert.True(Music.isPlaying);
        // Off and on again on the reloaded menu must leave its own source playing.
        Player.Tap("musicClickButton");
        Player.Tap("musicClickButton");
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void Job4_StartShowsTheTransitionThenModeSelectAndBackReturns()
    {
        Menu();
        Player.Tap("startGameButton");
        // Right after the tap, the transition and the main menu are both active; one second later
        // only selectModeMenuUI remains.
        Assert.True(Active("transitionUI"));
        Assert.True(Active("mainMenuUI"));
        Player.Wait(1);
        Assert.False(Active("transitionUI"));
        Assert.False(Active("mainMenuUI"));
        Assert.True(Active("selectModeMenuUI"));

        Player.Tap("backButton");
        Assert.True(Active("mainMenuUI"));
        Assert.False(Active("selectModeMenuUI"));
    }

    [Fact]
    public void Job5_ModeLoadsThroughTipsAndConfirm()
    {
        // The loading screen shows tip startIndex first and, three seconds later, the next one,
        // wrapping with the modulo; for example, a startIndex on the last entry is followed by
        // text[0].
        var tips = Assets.Tips[0];
        int first = tips.startIndex;
        ToModes();
        Player.Tap("mode1Button");
        Player.Wait(1);
        Assert.Equal(1, GameModeState.gameMode);
        Assert.Equal(tips.text[first], GameObject.Find("tipsText").GetComponent<Text>().text);
        Assert.True(Active("loading"));
        Assert.False(Active("loadOk"));

        Player.Wait(3);
        Assert.Equal(tips.text[(first + 1) % tips.text.Length], GameObject.Find("tipsText").GetComponent<Text>().text);
        Assert.True(Active("loadOk"));
        Assert.False(Active("loading"));
        // The ready button is up, but the scene only changes after loadOk is tapped.
        Assert.Equal("MainMenu", Scene);

        Player.Tap("loadOk");
        UntilLoaded("GameMode1");
    }

    [Fact]
    public void Job6_ContinueLoadsTheSaveAndNewGameDeletesIt()
    {
        // Saves exist for both modes and mode 2 is unlocked. loadGame is cleared so that the later
        // assertion shows the continue button set it.
        PlayerPrefs.SetInt("_Save_1", 1);
        PlayerPrefs.SetInt("_Save_2", 1);
        PlayerPrefs.SetInt("UnlockMode2", 1);
        GameLoad.loadGame = false;
        ToModes();
        Player.Tap("mode1Button");
        // With a save present, the mode button opens the continue-or-new choice instead of loading
        // straight away.
        Assert.True(Active("confirmTipUI"));
        Assert.False(Active("loadSceneUI"));
        Player.Tap("continueGameButton");
        Player.Wait(3);
        Player.Tap("loadOk");
        UntilLoaded("GameMode1");
        Assert.True(GameLoad.loadGame);

        ToModes();
        Player.Tap("mode2Button");
        Player.Tap("newGameButton");
        // New game removes only mode 2's save; mode 1's save stays.
        Assert.False(SaveGame.HasGameSave(2));
        Assert.True(SaveGame.HasGameSave(1));
        Player.Wait(3);
        Player.Tap("loadOk");
        UntilLoaded("GameMode2");
    }

    [Fact]
    public void Job7_LockAsksForTheVideoAndUnlocksOnlyOnSuccess()
    {
        // The mode is preset to 1, so the later check that it is still 1 shows that tapping the
        // locked mode 2 changed nothing and started no load.
        GameModeState.gameMode = 1; // back from mode 1, where the retry button was bought
        PlayerPrefs.SetInt("UnlockRestoyButton", 1);
        ToModes();
        Player.Tap("mode2Button");
        Player.Wait(1);
        Assert.Contains("GameVideo1(1)", AndroidJavaObject.calls);
        Assert.Equal(1, GameModeState.gameMode);
        Assert.False(Active("loadSceneUI"));
        Assert.True(Active("lockMode2"));

        // Sending the success callback to AndroidObj, as the platform side would, removes the lock
        // within the same call.
        GameObject.Find("AndroidObj").SendMessage("AdSuccessCallBack", "1");
        Assert.False(Active("lockMode2"));

        // Reset and Reload start a fresh run that sees only what was written to PlayerPrefs.
        Engine.Reset(); // a new run: the unlock comes from the saved preferences
        PlayerPrefs.Reload();
        ToModes();
        Player.Tap("backButton"); // an interstitial: the activity's bridge starts in this run
        ToModes();
        Assert.False(Active("lockMode2"));
        Player.Tap("mode2Button");
        Assert.Equal(2, GameModeState.gameMode);
    }

    [Fact]
    public void Job8_PlatformCallsReachTheActivity()
    {
        Menu();
        Player.Tap("MoreInfo");
        AndroidTool.single.KeFu();
        AndroidTool.single.MoreGame();
        // Assert.Equal compares the whole list, so the calls collected must be exactly these
        // three, in this order.
        Assert.Equal(new[] { "watchMoreInfo()", "KeFu()", "MoreGame()" }, AndroidJavaObject.calls);

        Player.Tap("startGameButton");
        Player.Wait(1);
        Player.Tap("backButton");
        // Leaving the mode select with back adds a call whose name starts with ChaPing; the main
        // menu is shown again.
        Assert.Contains(AndroidJavaObject.calls, c => c.StartsWith("ChaPing"));
        Assert.True(Active("mainMenuUI"));
    }
}
