using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A game scene opened as the menu opens it, the HUD, and the player's crawl toward a target.</summary>
public abstract class GameTest : Play
{
    protected static PlayerManager Me => PlayerManager.instance;
    protected static GameManager Game => GameManager.instance;
    protected static GamePlayUI Hud => GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>();
    protected static GameObject Man => Game.man;
    protected static string Tip => Hud.tipsText.text;
    /// <summary>The dice of the household's rounds, the same each run.</summary>
    protected const int Seed = 7;

    /// <summary>Opens GameMode1 or 2; a returning player (the default) has played the mode before and gets no tips.</summary>
    protected static void Open(int mode, bool firstPlay = false)
    {
        GameEvent.Close();
        GameLoad.loadGame = false;
        Random.InitState(Seed);
        if (!firstPlay) PlayerPrefs.SetInt("GamePlayCount" + mode, 1);
        GameModeState.gameMode = mode;
        Engine.LoadScene("GameMode" + mode);
        Engine.Step(Engine.FrameTime);
    }

    /// <summary>Steers the joystick toward target until the head is within the distance of it, then lets go.</summary>
    protected static void CrawlTo(Transform target, float within, float seconds = 10) =>
        Stalk(() => target.position, within, () => Near(target.position, within), seconds);

    /// <summary>Holds the joystick at stick.</summary>
    protected static void Stick(Vector2 stick)
    {
        Player.Axis("Horizontal", stick.x);
        Player.Axis("Vertical", stick.y);
    }

    /// <summary>Keeps the head within the distance of a (moving) spot, crawling after it, until done holds or time is up.</summary>
    protected static bool Stalk(System.Func<Vector3> spot, float within, System.Func<bool> done, float seconds)
    {
        var me = Me.transform;
        bool ok = WaitFor(() =>
        {
            if (done()) return true;
            var way = me.InverseTransformDirection(spot() - me.position);
            var stick = Near(spot(), within) ? Vector2.zero : new Vector2(way.x, way.z).normalized;
            Stick(stick);
            return false;
        }, seconds);
        Stick(Vector2.zero);
        Player.Wait(0.1f);
        return ok;
    }

    /// <summary>
    /// Steers the joystick, which moves the mosquito relative to the camera, toward a (moving) spot until done holds
    /// or time is up (Stalk steers in the cockroach's own frame).
    /// </summary>
    protected static bool FlyTo(System.Func<Vector3> spot, System.Func<bool> done, float seconds)
    {
        bool ok = WaitFor(() =>
        {
            if (done()) return true;
            var cam = Camera.main.transform;
            var way = spot() - Me.transform.position;
            var ahead = Vector3.Scale(cam.forward, new Vector3(1, 0, 1)).normalized;
            var stick = new Vector2(Vector3.Dot(way, cam.right), Vector3.Dot(way, ahead)).normalized;
            Stick(stick);
            return false;
        }, seconds);
        Stick(Vector2.zero);
        return ok;
    }

    /// <summary>Crawls up to target and taps attackButton about once a second while standing there, until done.</summary>
    protected static bool Beat(Transform target, float within, System.Func<bool> done, float seconds = 15) =>
        Stalk(() => target.position, within, () =>
        {
            if (Time.frameCount % 31 == 0 && Near(target.position, within)) Player.Tap("attackButton");
            return done();
        }, seconds);

    /// <summary>In front of the man, where he sees the player on the floor.</summary>
    protected static Vector3 BeforeMan() => Man.transform.position + Man.transform.forward * 0.5f;

    protected static bool Near(Vector3 spot, float within)
    {
        var gap = spot - Me.head.transform.position;
        return new Vector2(gap.x, gap.z).magnitude <= within;
    }

    /// <summary>Plays frames until the condition holds; false if it did not within the time.</summary>
    protected static bool WaitFor(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            if (done()) return true;
            Engine.Step(Engine.FrameTime);
        }
        return done();
    }

    protected static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>The loading screen has waited; loadOk confirms and the scene (the menu unless named) opens.</summary>
    protected static void Confirm(string scene = "MainMenu")
    {
        Assert.True(WaitFor(() => Shown("loadOk"), 5));
        Player.Tap("loadOk");
        Assert.True(WaitFor(() => SceneManager.GetActiveScene().name == scene, 1));
        Player.Wait(0.2f);
    }
}

/// <summary>Jobs 9 to 16: what both game modes share (played here as the cockroach).</summary>
public class GameTests : GameTest
{
    [Fact]
    public void Job09_TheDayClockTurnsLightsSkyAndHands()
    {
        Open(1);
        var minuteHand = Hud.timer.transform.GetChild(0);
        Assert.False(Shown("showTimerButton"));              // the clock panel is still playing
        Player.Wait(5);
        Assert.Equal(8, Game.hour);
        Assert.InRange(Game.minute, 4.9f, 5.2f);              // a game minute a second
        Assert.InRange(minuteHand.localEulerAngles.z, 328, 331);
        Assert.True(Game.sunLight.enabled);
        Assert.Equal(Game.sunSkybox, RenderSettings.skybox.GetTexture("_Tex"));
        var music = GamePlayUIManager.instance.audioSource;
        Assert.Null(music.clip);                              // no night music by day

        Game.hour = 17;
        Game.minute = 59;
        Player.Wait(0.1f);
        Assert.Equal(Game.duskSkybox, RenderSettings.skybox.GetTexture("_Tex"));
        Player.Wait(1);
        Assert.Equal(18, Game.hour);
        Assert.False(Game.sunLight.enabled);
        Assert.All(Game.houseLight, l => Assert.True(l.enabled));
        Assert.Equal("NightBGM", music.clip.name);
        Assert.Equal(Game.nightSkybox, RenderSettings.skybox.GetTexture("_Tex"));

        Game.hour = 23;
        Game.minute = 59;
        Player.Wait(1.1f);
        Assert.Equal((0, 2), (Game.hour, Game.day));
        Assert.All(Game.houseLight, l => Assert.False(l.enabled));

        Player.Tap("showTimerButton");                        // it replays the clock panel
        Assert.False(Shown("showTimerButton"));
        Assert.InRange(Hud.timer.GetCurrentAnimatorStateInfo(0).normalizedTime, 0, 0.1f);
    }

    [Fact]
    public void Job10_FirstPlayShowsTheTipsAndTheGuideLine()
    {
        // Opens the mode's first play and holds the joystick, which does nothing while tips are queued, until the
        // player can move; the tips shown on the way.
        List<string> TipsUntilFree(int mode)
        {
            Open(mode, firstPlay: true);
            var start = Me.transform.position;
            var shown = new List<string> { Tip };
            Player.Axis("Vertical", 1);
            Assert.True(WaitFor(() =>
            {
                if (shown.Last() != Tip) shown.Add(Tip);
                return Me.GetComponent<PlayerController>().enabled;
            }, 15));
            Player.Axis("Vertical", 0);
            Assert.Equal(start, Me.transform.position);
            return shown;
        }
        LineRenderer Guide() => GameObject.Find("newPlayerTip").GetComponent<LineRenderer>();

        Assert.Equal(new[] { "你是一只蟑螂。", "你需要击败所有的人类。", "你很饿，先去找点吃的吧。", "跟随红线移动" }, TipsUntilFree(1));
        var guide = Guide();
        var apple = GameObject.Find("Apple").transform;
        Assert.Equal(2, guide.positionCount);
        Assert.Equal(apple.position, guide.GetPosition(1));
        CrawlTo(apple, 0.02f);
        Assert.False(Shown("newPlayerTip"));                  // near its target the guide hides
        Assert.Equal(0, guide.positionCount);
        Assert.True(WaitFor(() => Tip == "桌上好像有水果可以吃", 3));
        Assert.True(WaitFor(() => Tip == "爬上去看看", 3));

        // The mosquito starts away from the people; its guide leads to the bedroom and hides once a human is within 3 m.
        var tips = TipsUntilFree(2);
        Assert.Equal((7, "根据屏幕标记找到卧室"), (tips.Count, tips.Last()));
        Assert.Equal(GameObject.Find("Bedroom").transform.position, Guide().GetPosition(1));
        Assert.True(FlyTo(() => Man.transform.position, () => !Shown("newPlayerTip"), 20));
        Assert.Contains(new[] { Game.woman, Game.man, Game.girl }, h => (h.transform.position - Me.transform.position).magnitude <= 3);
        Assert.True(WaitFor(() => Tip == "靠近皮肤或轻薄衣物", 3));
        Assert.True(WaitFor(() => Tip == "点击最右下角的皮肤开始吸血", 3));
    }

    [Fact]
    public void Job11_AnEatenFoodComesBackAtItsRebirthPoint()
    {
        Open(1);
        var rebirth = Game.foodRebirths[0].foodsPos[0];
        var bread = rebirth.foods;
        Player.Axis("Vertical", 1);
        Player.Wait(0.1f);
        Player.Axis("Vertical", 0);
        Player.Hold("eatButton");
        Assert.True(WaitFor(() => !bread, 5));               // eaten to the last crumb
        Player.Release("eatButton");
        Player.Wait(9);
        Assert.False(rebirth.foods);                          // not before its time (10 s)
        Player.Wait(1.5f);
        var again = rebirth.foods;
        Assert.True(again && again.activeInHierarchy);
        Assert.Equal(rebirth.transform.position, again.transform.position);
        Assert.Equal(FoodState.Whole, again.GetComponent<Foods>().foodState);
    }

    [Fact]
    public void Job12_PauseStopsTimeAndLeadsBackToTheMenu()
    {
        Open(1);
        Player.Tap("pauseButton");
        Assert.True(Shown("gamePauseUI"));
        Assert.False(Shown("gamePlayUI"));
        Player.Wait(1);                                       // the panel's clip has played
        Assert.Equal(0, Time.timeScale);
        float minute = Game.minute;
        Player.Wait(2);
        Assert.Equal(minute, Game.minute);

        Player.Tap("resumeButton");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("gamePlayUI"));

        Player.Tap("pauseButton");
        Player.Wait(1);
        Player.Tap("saveGameButton");
        Assert.True(SaveGame.HasGameSave(1));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("gamePauseUI"));

        Player.Tap("pauseButton");
        Player.Wait(1);
        Player.Tap("mainMenuButton");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("loadSceneUI"));
        Confirm();
    }

    [Fact]
    public void Job13_ASavedGameContinuesFromTheMenu()
    {
        Open(1);
        Player.Axis("Horizontal", 1);
        Player.Wait(0.2f);
        Player.Axis("Horizontal", 0);
        Player.Wait(3);
        var at = Me.transform.position;
        var facing = Me.transform.rotation;
        Me.maxHp = Me.hp = 20;
        int hour = Game.hour = 21;
        Player.Tap("pauseButton");
        Player.Wait(1);
        float minute = Game.minute;
        var man = Man.transform.position;
        Player.Tap("saveGameButton");

        Player.Tap("pauseButton");
        Player.Wait(1);
        Player.Tap("mainMenuButton");
        Confirm();
        Player.Tap("startGameButton");
        Player.Wait(1);
        Player.Tap("mode1Button");
        Player.Tap("continueGameButton");
        Player.Wait(1);

        Confirm("GameMode1");

        Assert.True((Me.transform.position - at).magnitude < 0.01f);
        Assert.True(Quaternion.Angle(facing, Me.transform.rotation) < 1);
        Assert.Equal((20, 20, hour), (Me.maxHp, Me.hp, Game.hour));
        Assert.InRange(Game.minute, minute, minute + 0.5f);
        Assert.True((Man.transform.position - man).magnitude < 0.2f);
    }

    [Fact]
    public void Job14_TheHouseholdDeadWinsAndDeathLosesBothBackToTheMenu()
    {
        // Death on a first play, before the guide's target: GameManager's errors are logged and play goes on.
        Open(1, firstPlay: true);
        Assert.True(WaitFor(() => Me.GetComponent<PlayerController>().enabled, 10));
        CrawlTo(GameObject.Find("Cake").transform, 0.02f);
        Player.Hold("eatButton");
        Assert.True(WaitFor(() => Me.hp <= 0, 15));          // poisoned to death
        Player.Release("eatButton");
        Player.Wait(0.1f);
        Assert.True(PlayerController.instance.animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
        Assert.False(Shown("gameLoseUI"));                    // the death plays first
        Assert.True(WaitFor(() => Shown("gameLoseUI"), 2));
        Player.Tap("GameLoseContinue");
        Confirm();

        Open(1);
        Me.attack = 100;                                      // a cockroach grown strong
        Me.maxHp = Me.hp = 500;
        foreach (var human in new[] { Game.girl, Game.woman, Game.man })
            Assert.True(Beat(human.transform, 0.12f, () => human.GetComponent<IDestructibleObjects>().hp <= 0, 30));
        Assert.True(WaitFor(() => Shown("gameWinUI"), 1));
        Assert.False(Shown("gamePlayUI"));
        Player.Tap("GameWinContinue");
        Confirm();
    }

    [Fact]
    public void Job15_TheHudFollowsHpDetectionAndPursuit()
    {
        Open(1);
        Me.maxHp = Me.hp = 20;
        var meter = Hud.findValueImg[0];
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.beFindValue >= 0.5f, 10));
        Assert.True(meter.color.a > 0.5f);                    // the detection meter shows, filling
        Assert.InRange(meter.fillAmount, 0.1f, 0.5f);
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.pursued, 10));  // found and chased
        Player.Wait(1);
        Assert.True(meter.fillAmount > 0.7f);
        Player.Wait(0.1f);
        Assert.True(Shown("pursuedPlane"));
        Assert.Equal("BeFind", Hud.GetComponent<AudioSource>().lastOneShot.name);

        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.hp < 20, 10));   // the man's blow
        Assert.True(Hud.hpAnima.GetCurrentAnimatorStateInfo(0).IsName("UIHpBeAttack"));
        Player.Wait(0.1f);
        Assert.Equal(Me.hp.ToString(), Hud.hpNumText.text);
        Assert.Equal(Me.hp / 20f, Hud.hpImg.fillAmount, 3);
    }

    [Fact]
    public void Job16_DragsTurnTheFreeLookCamera()
    {
        Open(1);
        var look = Me.cinemachineFreeLook;
        float x = look.m_XAxis.Value;
        Player.Drag(300, 0);
        Assert.True(look.m_XAxis.Value > x);

        Player.Axis("Vertical", 1);                           // the first finger on the joystick
        x = look.m_XAxis.Value;
        Player.Drag(-300, 0);
        Assert.True(look.m_XAxis.Value < x);
        Player.Axis("Vertical", 0);
    }
}
