/*
 * Drives the mosquito mode through simulated input and checks its flying, blood sucking,
 * evolution, the humans leaving, and the rewarded ads. Each test opens scene GameMode2 through
 * GameTest helpers and acts with Player taps, holds, drags and axes. It advances time with
 * Player.Wait, then asserts on Me's fields, HUD texts and which objects are shown. Suck is a
 * polled retry loop, so a test survives being knocked off or a human walking away. AdPays delivers
 * the ad-success message by hand, so a test decides when an ad counts as paid.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>Jobs 25 to 29: the mosquito in GameMode2.</summary>
public class Mode2Tests : GameTest
{
    /// <summary>
    /// Only the animator's base layer, index 0, is checked.
    /// </summary>
    static bool Playing(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Rewards tied to an ad stay pending until this runs; Job29 checks that nothing is granted
    /// before it.
    /// </summary>
    static void AdPays() => GameObject.Find("AndroidObj").SendMessage("AdSuccessCallBack", "1");

    /// <summary>Flies to the human's skin, clings and sucks, and does it again whenever dropped, until done.</summary>
    static bool Suck(Transform human, Func<bool> done, float seconds) => WaitFor(() =>
    {
        // The done check comes first on every poll, so the loop stops as soon as it holds, even in
        // the middle of sucking.
        if (done()) return true;
        // The branches follow the stages in order: fly to 1 unit above the human until findHuman
        // is set, then cling, then suck. Being dropped at any stage re-enters the matching branch
        // on a later poll.
        if (!Me.findHuman && !Me.inSkin) FlyTo(() => human.position + Vector3.up, () => Me.findHuman, 15);
        else if (!Me.inSkin) Player.Tap("adsorbentButton");
        else if (!Me.inSmoking) Player.Tap("smokingButton");
        // Returning false keeps WaitFor polling until done holds or the seconds run out.
        return false;
    }, seconds);

    /// <summary>
    /// The stick must move along the camera's flattened heading without changing height, and the up
    /// and down buttons must move at about the same speed.
    /// </summary>
    [Fact]
    public void Job25_TheJoystickFliesByTheCameraAndTheFlyButtonsClimbAndDescendAlike()
    {
        Open(2);
        var me = Me.transform;
        var start = me.position;
        Player.Drag(300, 0);                                  // the camera turned: the stick follows it
        // The camera's forward with y removed and renormalized is the heading the stick should
        // follow. The next assert proves the drag turned it more than 20 degrees, so the test
        // cannot pass with camera forward equal to world forward.
        var ahead = Vector3.Scale(Camera.main.transform.forward, new Vector3(1, 0, 1)).normalized;
        Assert.True(Vector3.Angle(ahead, Vector3.forward) > 20);
        Player.Axis("Vertical", 1);
        Player.Wait(2);
        Player.Axis("Vertical", 0);
        // Only the horizontal displacement is compared with the heading; height may drift by at
        // most 0.05.
        var flown = Vector3.Scale(me.position - start, new Vector3(1, 0, 1));
        Assert.True(flown.magnitude > 0.3f);
        Assert.InRange(Vector3.Angle(flown, ahead), 0, 10);
        Assert.InRange(me.position.y, start.y - 0.05f, start.y + 0.05f);

        // The mode is reopened for each button so both measurements start alike; the result is the
        // signed height change over 2 s of holding.
        float Fly(string button)
        {
            Open(2);
            float y = Me.transform.position.y;
            Player.Hold(button);
            Player.Wait(2);
            Player.Release(button);
            return Me.transform.position.y - y;
        }
        // Negating down makes both distances positive: up 0.5 and down 0.48 give a ratio of about
        // 1.04, inside 0.9 to 1.1.
        float up = Fly("flyUpButton"), down = -Fly("flyDownButton");
        Assert.True(down > 0.2f);
        Assert.InRange(up / down, 0.9f, 1.1f);               // climbing holds its speed as descending does
    }

    [Fact]
    public void Job26_SuckingBloodRaisesTheHeartRateTheCountAndABump()
    {
        // Blood counts held as the HUD starts (set after the Awakes, before the Starts): shown girl, woman, man.
        GameEvent.Close();
        // The scene is loaded by hand instead of through Open, so the blood counts can be written
        // after the Awakes and before the first step runs the Starts.
        GameLoad.loadGame = false;
        Random.InitState(Seed);
        PlayerPrefs.SetInt("GamePlayCount2", 1);
        GameModeState.gameMode = 2;
        Engine.LoadScene("GameMode2");
        (Me.smokingGirlCount, Me.smokingWomanCount, Me.smokingManCount) = (1, 2, 3);
        Engine.Step(Engine.FrameTime);
        // Reads slot i's counter, the first child Text. With counts 1, 2, 3, the slots show girl,
        // woman, man in that order.
        string Count(int i) => Hud.beckoningItme[i].transform.GetChild(0).GetComponent<Text>().text;
        Assert.Equal(("1", "2", "3"), (Count(0), Count(1), Count(2)));

        var man = Man.transform;
        Assert.True(FlyTo(() => man.position + Vector3.up, () => Me.findHuman, 30));   // from the kitchen
        Assert.Equal("Human", Me.findHuman.tag);
        Player.Tap("adsorbentButton");
        Assert.True(Me.inSkin);
        // On the skin the cling button shows outSkinImg; the knock check below looks for
        // adsorbentSkinImg to tell the mosquito was thrown off.
        Assert.Equal(Hud.outSkinImg, Hud.adsorbentButton.image.sprite);
        Player.Tap("smokingButton");
        Player.Wait(1);
        Assert.True(Shown("eatSlider"));
        Assert.InRange(Hud.eatSlider.GetComponent<Slider>().value, 0.02f, 0.05f);   // 1 s of smokingTime 30
        Assert.True(Suck(man, () => Shown("heartRateImg1"), 60));   // the heart rate's first step

        // Sucking on, clinging again whenever he walks off: at heart rate 2 he finds and chases the mosquito and his
        // blow knocks it off; after smokingTime (30 s) on his skin the man's blood is won and it lets go.
        bool chased = false, knocked = false, letGo = false;
        // hp keeps the last polled value, so any drop between polls counts as a hit. won starts at
        // the man's count of 3, so only a rise above it counts as a new meal.
        int hp = Me.hp, won = 3;
        Assert.True(Suck(man, () =>
        {
            // The flags latch with |=, so a state seen on a single poll is kept after it passes.
            // chased needs both pursued and the man in GoPlayer.
            chased |= Me.pursued && Man.GetComponent<Man>().state == global::Man.State.GoPlayer;
            // A knock needs a prior chase, health lower than on the last poll, being off the skin,
            // and the button back to the cling sprite.
            knocked |= chased && Me.hp < hp && !Me.inSkin && Hud.adsorbentButton.image.sprite == Hud.adsorbentSkinImg;
            hp = Me.hp;
            // When the count rises, letGo records whether sucking had stopped on that same poll: 3
            // to 4 with inSmoking false sets it true.
            if (Me.smokingManCount > won) (won, letGo) = (Me.smokingManCount, !Me.inSmoking);
            return knocked && Me.smokingManCount >= 4;
        }, 300));
        Assert.True(letGo);
        Assert.Equal(Me.smokingManCount.ToString(), Count(2));
        // The bump is given time to reach maxLocalScale on x and must sit under a HumanSkin.
        Player.Wait(1.2f);
        var bump = man.GetComponentsInChildren<Bumps>().First();
        Assert.True(bump.transform.localScale.x >= bump.maxLocalScale);   // grown on his skin
        Assert.NotNull(bump.transform.parent.GetComponent<HumanSkin>());
    }

    [Fact]
    public void Job27_SpentBloodFillsTheTracksAndUpLevelButtonEvolves()
    {
        Open(2);
        (Me.smokingGirlCount, Me.smokingWomanCount, Me.smokingManCount, Me.smokingExpertCount) = (20, 20, 20, 1);
        // The panel opens by playing UIShowUpLevel forwards and closes by running it at negative
        // speed, so the asserts read speed's sign.
        var panel = GamePlayUIManager.instance.upLevelUI.GetComponent<Animator>();
        Player.Tap("openeUpLevelUIButton");
        Assert.False(Shown("gamePlayUI"));
        Assert.True(Playing(panel, "UIShowUpLevel") && panel.speed > 0);
        Player.Tap("closeButton");
        Assert.True(Shown("gamePlayUI"));
        Assert.True(panel.speed < 0);                          // the clip runs back

        Player.Tap("openeUpLevelUIButton");
        // Each track text shows what its next stage still needs: 20 on all three while 20 of each
        // blood is held.
        Assert.Equal(("20", "20", "20"), (Text("upLocalLevelTipsText0"), Text("upLocalLevelTipsText1"), Text("upLocalLevelTipsText2")));
        // Each tap spends one blood of its kind, so 20 rounds empty all three counts and move
        // every target to 40.
        for (int i = 0; i < 20; i++)
            foreach (var item in new[] { "itmeButton0", "itmeButton1", "itmeButton2" }) Player.Tap(item);
        Assert.Equal(("40", "40", "40"), (Text("upLocalLevelTipsText0"), Text("upLocalLevelTipsText1"), Text("upLocalLevelTipsText2")));
        Assert.Equal(("0", "0", "0"), (Text("itmes0"), Text("itmes1"), Text("itmes2")));
        Player.Tap("upLevelButton");
        // Evolving to level 1 sets hp and maxHp 200, smokingTime 20 and forwardSpeed 0.02. It
        // swaps the model from Mosquito0 to Mosquito1.
        Assert.Equal((1, 200, 200, 20f, 0.02f), (Me.level, Me.hp, Me.maxHp, Me.smokingTime, PlayerController.instance.forwardSpeed));
        Assert.True(Shown("Mosquito1") && !Shown("Mosquito0"));
        Assert.True(Shown("gamePlayUI"));                      // the panel closed
        Player.Wait(0.1f);
        Assert.Equal("进化成功！能力大幅提升！", Tip);

        Player.Tap("openeUpLevelUIButton");
        // With the common blood spent, no further evolution is offered until the expert's blood is
        // used.
        Assert.False(Shown("upLevelButton"));
        Player.Tap("itmeButton3");                             // the expert's blood: the special form
        Assert.Equal("??? ??? ???", string.Join(" ", Text("upLocalLevelTipsText0"), Text("upLocalLevelTipsText1"), Text("upLocalLevelTipsText2")));
        Player.Tap("upLevelButton");
        // The special form jumps straight to level 4 with hp 1200, smokingTime 15 and speed 0.08.
        Assert.Equal((4, 1200, 1200, 15f, 0.08f), (Me.level, Me.hp, Me.maxHp, Me.smokingTime, PlayerController.instance.forwardSpeed));
        Assert.True(Shown("Mosquito4") && !Shown("Mosquito1"));
        Player.Tap("openeUpLevelUIButton");
        Assert.False(Shown("upLevelButton"));
    }

    [Fact]
    public void Job28_AtLevel3TheHumansNearWalkOutTheExpertComesOnDay3AndAllGoneWins()
    {
        Open(2);
        var hall = new Vector3(-1.2f, 1, -0.6f);                // where the woman and the man pass
        Assert.True(FlyTo(() => hall, () => (hall - Me.transform.position).magnitude < 0.2f, 30));
        foreach (int day in new[] { 2, 3 })
        {
            (Game.day, Game.hour, Game.minute) = (day, 11, 59.5f);
            Player.Wait(1);
            Assert.Equal(day == 3, Game.expert.activeSelf);    // every third day from 12
        }
        Assert.True(WaitFor(() => Tip == "拥有特殊血型的人出现了", 2));
        Assert.True(Game.woman.activeSelf && Game.man.activeSelf);   // below level 3 the woman near stays

        // From level 3 the woman and man walk out. While each is active, Gone keeps overwriting
        // its position, so left ends up holding where it vanished.
        Me.level = 3;
        var exit = Game.goOutHousePath.position;
        var left = new System.Collections.Generic.Dictionary<string, Vector3>();
        bool Gone(GameObject human)
        {
            if (human.activeSelf) left[human.name] = human.transform.position;
            return !human.activeSelf;
        }
        // A single & rather than && makes both Gone calls run on every poll, so both positions
        // keep updating.
        Assert.True(WaitFor(() => Gone(Game.woman) & Gone(Game.man), 15));
        Assert.True(Game.girl.activeSelf && !Shown("gameWinUI"));   // the girl is out of reach
        // Reaching the girl and the expert must make each of them inactive, since Gone is FlyTo's
        // stop condition.
        foreach (var human in new[] { Game.girl, Game.expert })
            Assert.True(FlyTo(() => human.transform.position + Vector3.up, () => Gone(human), 30));
        Player.Wait(0.1f);
        Assert.True(Shown("gameWinUI"));

        // Every recorded last position, including those written while flying to the girl and
        // expert, must lie within 0.3 of goOutHousePath.
        Assert.All(left, at => Assert.True((at.Value - exit).magnitude < 0.3f, $"{at.Key} vanished at {at.Value}, not at the way out"));
    }

    [Fact]
    public void Job29_TheRewardedAdsFillHpAndAddBloodOnlyOnceTheyPay()
    {
        Open(2);
        // hp starts well below maxHp so the fill is visible.
        Me.hp = 30;
        Player.Tap("openeUpLevelUIButton");
        Player.Tap("AddHp");
        // The ad request is seen as a recorded AndroidJavaObject call.
        Assert.Contains("GameVideo1(1)", AndroidJavaObject.calls);
        Player.Wait(1);
        Assert.InRange(Me.hp, 30, 32);                         // only the mosquito's own healing
        AdPays();
        Assert.Equal(Me.maxHp, Me.hp);

        // Before payment the blood ad shows no prop panel and adds nothing.
        Player.Tap("AddBlood");
        Player.Wait(1);
        Assert.False(Shown("watchAdGetPropPlane"));
        Assert.Equal((0, 0, 0), (Me.smokingGirlCount, Me.smokingManCount, Me.smokingWomanCount));
        AdPays();
        Assert.True(Shown("watchAdGetPropPlane"));
        // After payment each of the three gains is 1 to 3. They are added to girl, man and woman
        // in that order, and itmes0 shows the girl's new count a moment later.
        var got = new[] { "addBlood0", "addBlood1", "addBlood2" }.Select(t => int.Parse(Text(t))).ToArray();
        Assert.All(got, n => Assert.InRange(n, 1, 3));
        Assert.Equal((got[0], got[1], got[2]), (Me.smokingGirlCount, Me.smokingManCount, Me.smokingWomanCount));
        Player.Wait(0.1f);
        Assert.Equal(got[0].ToString(), Text("itmes0"));
    }
}
