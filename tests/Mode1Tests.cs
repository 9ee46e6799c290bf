/*
 * Plays the cockroach in GameMode1 through the GameTest helpers. Each fact opens the mode with
 * Open(1), which fixes the random seed and marks the mode as played before, so no tips block the
 * joystick. It then moves the player with joystick axes, CrawlTo, Stalk or Beat, taps HUD buttons,
 * and checks the player, the household, the mouse, the spider and a door. Several facts set fields
 * directly, such as hp, maxHp, attack, the clock or positions, to reach a situation quickly. The
 * helpers then play frames until a condition holds or the time limit passes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17 to 24: the cockroach in GameMode1.</summary>
public class Mode1Tests : GameTest
{
    static GameObject Find(string name) => GameObject.Find(name);

    /// <summary>
    /// Reads only layer 0 of the Animator on the object passed in, so the facts pass the child
    /// model (standing or lying) that carries the animation.
    /// </summary>
    static bool Playing(GameObject model, string state) => model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void Job17_TheJoystickCrawlsAndTurnsAndJumpButtonJumps()
    {
        Open(1);
        var me = Me.transform;
        var start = me.position;
        Player.Axis("Vertical", 1);
        Player.Wait(0.5f);
        Player.Axis("Vertical", 0);
        // Half a second at a metre a second gives 0.5 m; the range around it is 0.3 to 0.6.
        Assert.InRange(me.position.z - start.z, 0.3f, 0.6f);   // forward, at a metre a second
        Assert.InRange(me.position.y, 0.005f, 0.04f);          // on the floor

        Player.Axis("Horizontal", 1);
        Player.Wait(0.2f);
        Player.Axis("Horizontal", 0);
        // Starting at a yaw of 0, 0.2 s of full right stick must leave the yaw between 20 and 90
        // degrees.
        Assert.InRange(me.eulerAngles.y, 20, 90);               // turned right

        Player.Wait(0.5f);
        float ground = me.position.y, top = ground;
        Player.Tap("jumpButton");
        // The callback always returns false, so WaitFor plays the whole second and top ends as the
        // highest y reached; its result is ignored.
        WaitFor(() => { top = Mathf.Max(top, me.position.y); return false; }, 1);
        Assert.True(top > ground + 0.01f);
        Assert.InRange(me.position.y, ground - 0.005f, ground + 0.005f);   // and back on the ground

        // Set down facing the snack pack's side and pushed straight at it, the cockroach tilts up onto it.
        var pack = Find("Snack").transform.position;
        // The player is placed 0.06 m on the minus-z side of the pack's centre with identity
        // rotation, facing +z, so Vertical 1 pushes straight at it.
        me.SetPositionAndRotation(new Vector3(pack.x, me.position.y, pack.z - 0.06f), Quaternion.identity);
        Player.Wait(1.1f);                                    // the head has it in reach
        Player.Axis("Vertical", 1);
        // Unity reports an upward pitch as 360 minus the angle, so an x between 270 and 350 means
        // tilted up by 10 to 90 degrees.
        Assert.True(WaitFor(() => me.eulerAngles.x is > 270 and < 350, 1));
        Player.Axis("Vertical", 0);
    }

    [Fact]
    public void Job18_EatingFillsTheSliderGrowsAndPoisons()
    {
        Open(1);
        var cheese = Find("Cheese").GetComponent<Foods>();
        CrawlTo(cheese.transform, 0.02f);
        Player.Hold("eatButton");
        Player.Wait(1.2f);
        Assert.True(Shown("eatSlider"));
        // After 1.2 s of eating, the slider is under half and the cheese is still Whole; it turns
        // BeenEaten within the next 2 s.
        Assert.InRange(Hud.eatSlider.GetComponent<Slider>().value, 0.1f, 0.49f);
        Assert.Equal(FoodState.Whole, cheese.foodState);
        Assert.True(WaitFor(() => cheese.foodState == FoodState.BeenEaten, 2));
        float size = Me.transform.localScale.x;
        // !cheese uses Unity's destroyed-object check on the Foods component; the Cheese object
        // itself stays and gets CheeseRind(Clone) as its last child.
        Assert.True(WaitFor(() => !cheese, 4));                // finished: Foods leaves, the rind stays
        Assert.Equal("CheeseRind(Clone)", Find("Cheese").transform.GetChild(Find("Cheese").transform.childCount - 1).name);
        Assert.Equal((13, 13), (Me.hp, Me.maxHp));             // 10 + 3 more hp of max, the last half eaten
        Assert.True(Me.transform.localScale.x > size);
        Player.Release("eatButton");

        CrawlTo(Find("Cake").transform, 0.02f);
        Player.Hold("eatButton");
        Assert.True(WaitFor(() => Me.toxicEffectPre.activeSelf, 5));   // poisoned at the first half
        Player.Release("eatButton");
        int hp = Me.hp, max = Me.maxHp;
        Player.Wait(2.5f);
        // In 2.5 s two whole ticks pass, so hp drops by 4 and maxHp by 2 from the values read
        // after eating stopped.
        Assert.Equal((hp - 4, max - 2), (Me.hp, Me.maxHp));   // 2 hp and 1 of max each second
    }

    [Fact]
    public void Job19_AttackHitsPacksSpidersAndHumans()
    {
        Open(1);
        var pack = Find("Snack").GetComponent<DestructibleGoods>();
        // Each tap comes a second after the last: two taps turn the pack Bad, two more destroy it.
        CrawlTo(pack.transform, 0.05f);
        Player.Wait(1);
        Player.Tap("attackButton");
        Player.Wait(1);
        Player.Tap("attackButton");
        Player.Wait(0.1f);
        Assert.Equal(GoodsState.Bad, pack.goodsState);
        Player.Wait(1);
        Player.Tap("attackButton");
        Player.Wait(1);
        Player.Tap("attackButton");
        Player.Wait(0.1f);
        Assert.False(pack);                                     // destroyed: its foods drop, eatable
        // The dropped chips are the first child of Chips1, tagged Foods and given a Rigidbody.
        var chips = Find("Chips1").transform.GetChild(0);
        Assert.Equal("Foods", chips.tag);
        Assert.NotNull(chips.GetComponent<Rigidbody>());

        var spider = Find("Spider").GetComponent<Spider>();
        Assert.True(Beat(spider.transform, 0.02f, () => spider.hp <= 0));
        Assert.True(Playing(spider.gameObject, "Dead"));
        Assert.Equal(6, Me.attack);                             // 1 and the spider's 5

        Me.attack = 40;                                         // grown strong
        Me.maxHp = Me.hp = 100;
        var girl = Game.girl.GetComponent<Girl>();
        // Beat stops at the first hit; with attack 40 from 100 hp, one blow leaves 60.
        Assert.True(Beat(girl.transform, 0.12f, () => girl.hp < 100));
        var stand = girl.transform.GetChild(0).gameObject;
        Assert.True(Playing(stand, "BeAttackLeft") || Playing(stand, "BeAttackRight"));
        Assert.Equal(60, girl.hp);

        Game.hour = 23;                                         // asleep, she is killed in her bed
        Assert.True(WaitFor(() => girl.human.sleep, 5));
        // Asleep, the girl is the lying model, child 1, so the Arm under it is the target, reached
        // within 0.03 m.
        Assert.True(Beat(girl.transform.GetChild(1).Find("Arm"), 0.03f, () => girl.state == Girl.State.Dead));
        Assert.True(Playing(girl.transform.GetChild(1).gameObject, "Dead"));
    }

    [Fact]
    public void Job20_ASeeingHumanFillsTheMeterUntilFoundAndItFallsUnseen()
    {
        Open(1);
        Me.maxHp = Me.hp = 100;
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.beFindValue > 0, 10));
        // The first Stalk waits for the meter to start filling, the second for it to be full.
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.beFind, 15));  // full: found
        Assert.True(WaitFor(() => Tip == "你被发现了！躲起来！", 2));
        Assert.True(WaitFor(() => Me.pursued && Man.GetComponent<Man>().state == global::Man.State.GoPlayer, 2));

        // seen holds the last time any human looked at the player. unseen is set once, to the time
        // since that look, when the meter first drops below 1.
        float seen = Time.time, unseen = -1;                    // how long unseen when the meter began to fall
        bool Watch()
        {
            if (new[] { Game.man.GetComponent<Man>().human, Game.woman.GetComponent<Woman>().human, Game.girl.GetComponent<Girl>().human }
                .Any(h => h.lookPlayer)) seen = Time.time;
            // Once unseen is set, later calls keep its value and return true.
            if (unseen < 0 && Me.beFindValue < 1) unseen = Time.time - seen;
            return unseen >= 0;
        }
        var apple = Find("Apple").transform.position;           // hides deep under the table
        // Watch runs every frame of the crawl, so a drop in the meter that starts during the crawl
        // is still caught.
        Stalk(() => apple, 0.05f, () => { Watch(); return Near(apple, 0.05f); }, 10);
        Assert.True(WaitFor(Watch, 10));
        // The 0.05 s of slack covers the frame steps between looks.
        Assert.True(unseen >= Me.fleeTime - 0.05f);
        Assert.True(WaitFor(() => !Me.beFind && !Me.pursued, 10));
        Assert.Equal(0, Me.beFindValue);
    }

    [Fact]
    public void Job21_TheHouseholdSleepsAtNightAndChasesWithTheBagsWeapon()
    {
        Open(1);
        var woman = Game.woman.GetComponent<Woman>();
        var legs = woman.human.meshAgent;
        // Warp moves the agent straight to the spot, with no path walked.
        legs.Warp(new Vector3(-3.4f, 0, 0.4f));                 // by the child's room
        Player.Wait(0.1f);
        Me.transform.position = Game.woman.transform.position + Game.woman.transform.forward * 0.4f;
        Me.BeenFind(1);
        Assert.True(WaitFor(() => woman.state == Woman.State.InFear, 2));   // she cowers
        Player.Wait(1);
        Me.Fill();                                              // the player gets away
        Assert.True(WaitFor(() => woman.state == Woman.State.Normal, 1));
        // The tuple checks that she is fully back to normal: her agent is moving, the InFear flag
        // is off, the base offset is 0 and the animator speed is 1.
        Assert.Equal((false, false, 0f, 1f), (legs.isStopped, woman.human.animator.GetBool("InFear"), legs.baseOffset, woman.human.animator.speed));

        Man.GetComponent<NavMeshAgent>().stoppingDistance = 0.2f;   // he stops short of his bed
        Game.hour = 0;                                          // midnight: each walks to bed and lies down
        var household = new[] { Game.man, Game.woman, Game.girl };
        // Child 1 is the lying model; once it is active for all three, everyone is in bed.
        Assert.True(WaitFor(() => household.All(h => h.transform.GetChild(1).gameObject.activeSelf), 15));
        // The man must stand exactly on his sleep position.
        Assert.Equal(Man.GetComponent<Man>().sleepPos.position, Man.transform.position);
        Game.hour = 5;
        Game.minute = 59;                                       // the girl is up at 6, the others later
        // From 5:59, a 1.1 s wait crosses into 6:00, when only the girl's standing model (child 0)
        // comes back.
        Player.Wait(1.1f);
        Assert.True(Game.girl.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Man.GetComponent<Man>().human.sleep);
        Game.hour = 8;                                          // the man too
        Assert.True(WaitFor(() => Man.transform.GetChild(0).gameObject.activeSelf, 1));

        Me.maxHp = Me.hp = 3000;                                // big enough for the insecticide
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.pursued, 20));
        var held = Man.GetComponent<Man>().weaponTransform;
        // The weapon appears as the single child of weaponTransform and must carry an Insecticide.
        Assert.True(WaitFor(() => held.childCount == 1, 1));
        Assert.NotNull(held.GetChild(0).GetComponent<Insecticide>());
        Assert.True(Stalk(BeforeMan, 0.15f, () => Me.hp < 3000, 10));   // its spray reached the player
        // AllObjects is searched, instead of Find, for the spray clone.
        Assert.Contains(Engine.AllObjects, g => g.name == "Spray(Clone)");
    }

    [Fact]
    public void Job22_MiceChaseBiteForgetAndFlee()
    {
        Open(1);
        var mouse = Find("Mouse");
        var legs = mouse.GetComponent<NavMeshAgent>();
        var start = mouse.transform.position;
        Player.Wait(3);
        Assert.NotEqual(start, mouse.transform.position);       // on its rounds
        // Speed tells the mouse's mode: 0.2 on its rounds, 0.4 while chasing or fleeing.
        Assert.Equal(0.2f, legs.speed);
        var spider = Find("Spider").GetComponent<Spider>();
        var at = spider.transform.position;
        mouse.GetComponent<Mouse>().BeAttack(1);                // hit out of their sight, both give chase
        spider.BeAttack(1);
        Player.Wait(1);
        Assert.Equal(0.4f, legs.speed);
        Assert.True((spider.transform.position - at).magnitude > 0.1f);
        spider.BeAttack(4);                                     // killed before it bites
        Assert.True(WaitFor(() => legs.speed == 0.2f, 5));      // the mouse forgets

        CrawlTo(mouse.transform, 0.3f);
        Assert.True(WaitFor(() => Tip == "有什么东西正盯着你", 2));
        Assert.True(WaitFor(() => Me.hp < 10, 3));              // one bite
        // From 10 hp, one bite leaves 5.
        Assert.Equal(5, Me.hp);
        Assert.Equal(0.4f, legs.speed);

        // Three seconds of backing away takes the player out of the mouse's sight; hp must stay at
        // 5.
        Player.Axis("Vertical", -1);                            // backs away out of its sight
        Player.Wait(3);
        Player.Axis("Vertical", 0);
        Assert.True(WaitFor(() => legs.speed == 0.2f, 5));     // forgotten: back on its rounds
        Assert.Equal(5, Me.hp);

        var woman = Game.woman.transform;
        woman.position = mouse.transform.position + new Vector3(1, 0, 0);   // the woman comes into the kitchen
        Player.Wait(0.5f);
        Assert.Equal(0.4f, legs.speed);                         // and it runs off, far from her
        // The mouse's new destination must be more than a metre farther from the woman than the
        // mouse is now.
        Assert.True((legs.destination - woman.position).magnitude > (mouse.transform.position - woman.position).magnitude + 1);
    }

    [Fact]
    public void Job23_RetryIsUnlockedByTheRewardedAdAndSetsThePlayerUpright()
    {
        Open(1);
        // Pitch 170 leaves the cockroach on its back, so the retry must restore the identity
        // rotation.
        Me.transform.rotation = Quaternion.Euler(170, 30, 0);   // fallen on its back
        Player.Tap("restryButton");                             // the lock takes the tap
        Assert.Contains("GameVideo1(1)", AndroidJavaObject.calls);
        Assert.True(Shown("lockRestoyButton"));
        // While locked, the tap only asks for the video and leaves the rotation as it was.
        Assert.NotEqual(Quaternion.identity, Me.transform.rotation);

        Find("AndroidObj").SendMessage("AdSuccessCallBack", "1");
        Assert.False(Shown("lockRestoyButton"));
        Player.Tap("restryButton");
        // Once unlocked, the tap sets the rotation exactly back to identity.
        Assert.Equal(Quaternion.identity, Me.transform.rotation);

        Open(1);                                                // stays unlocked
        Assert.False(Shown("lockRestoyButton"));
    }

    [Fact]
    public void Job24_ADoorOpensWhileAHumanPassesAndClosesAfter()
    {
        Open(1);
        var door = Find("BedroomDoor").GetComponent<Door>();
        Assert.True(door.doorCollider.enabled);
        // Up to 40 s are allowed for the man to reach the door.
        Assert.True(WaitFor(() => door.open, 40));              // the man walks into the bedroom
        Player.Wait(0.1f);
        // The door's collider is off while it stands open and back on after it closes.
        Assert.False(door.doorCollider.enabled);
        Assert.True(Playing(door.gameObject, "Open"));
        Assert.True(WaitFor(() => !door.open, 5));
        Player.Wait(0.1f);
        Assert.True(door.doorCollider.enabled);
    }
}
