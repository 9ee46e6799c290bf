/*
 * Checks the rules the mode tests rely on: the event queue, the ad callback registry, NavMeshAI
 * paths, foods, destructible goods, the signed angle helper, missing saves, upgrade tracks, poison
 * and detection. Some tests build bare objects inside Engine.Build and step frames themselves with
 * Engine.Step; others open a mode through GameTest's Open and act through Player. Logged captures
 * Debug output for the length of one action. Prefab hangs templates under an inactive holder, so
 * only their clones take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// The old sink is restored in finally, so an action that throws still leaves logging as it
    /// was; its exception then propagates instead of returning a list.
    /// </summary>
    static List<string> Logged(Action act)
    {
        var log = new List<string>();
        var keep = Debug.Sink;
        Debug.Sink = log.Add;
        try { act(); } finally { Debug.Sink = keep; }
        return log;
    }

    static GameObject Prefab(string name)
    {
        var holder = GameObject.Find("Prefabs") ?? new GameObject("Prefabs");
        // The holder is set inactive, so a template never runs itself; only the clones the tested
        // code makes are active.
        holder.SetActive(false);
        var go = new GameObject(name);
        go.transform.parent = holder.transform;
        return go;
    }

    /// <summary>
    /// Comma-joined names of the direct children in order, such as "Cake,Torn(Clone)".
    /// </summary>
    static string Children(Transform t) => string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name));

    [Fact]
    public void GameEventQueuePopsInOrderReturnsThePopAndCloses()
    {
        GameEvent.Close();
        foreach (var tip in new[] { "a", "b", "c" }) GameEvent.PushEvent("tips", tip);
        Assert.Equal("a", GameEvent.PopEvent().context);
        // count is the number still queued: 3 pushed, 1 popped, 2 left.
        Assert.Equal(2, GameEvent.count);

        GameEvent.ReturnEvent();   // the popped event goes back in front
        Assert.Equal(3, GameEvent.count);
        // The returned a comes out before b, so three pops give a b c.
        Assert.Equal("a b c", string.Join(" ", new[] { 0, 1, 2 }.Select(_ => GameEvent.PopEvent().context)));
        // Popping an empty queue gives null and leaves count at 0.
        Assert.Null(GameEvent.PopEvent());
        Assert.Equal(0, GameEvent.count);

        GameEvent.PushEvent("tips", "left over");   // closed on the way to the menu
        GameEvent.Close();
        Assert.Null(GameEvent.PopEvent());
        Assert.Equal(0, GameEvent.count);           // else the HUD waits for tips that never come
    }

    [Fact]
    public void AndroidToolSuccessNeedsARegisteredCallback()
    {
        int paid = 0;
        AndroidTool.AdCallBack pay = () => paid++;
        var tool = AndroidTool.single;
        var activity = GameObject.Find("AndroidObj");
        // Refused holds when the captured log is exactly the single AllVideo exception line,
        // meaning no callback ran and nothing was paid.
        bool Refused() => Logged(() => activity.SendMessage("AdSuccessCallBack", "1"))
            .SequenceEqual(new[] { "Exception: 此委托没有数据AllVideo (at AndroidTool.AdSuccessCallBack)" });   // logged, no reward
        Assert.True(Refused());

        // Registering and then removing the same callback leaves nothing to run.
        tool.CallAdEvent(AndroidToolEnum.AllVideo, pay);
        tool.RemoveEvent(AndroidToolEnum.AllVideo, pay);
        Assert.True(Refused());
        Assert.Equal(0, paid);

        tool.CallAdEvent(AndroidToolEnum.AllVideo, pay);
        tool.CallAdEvent(AndroidToolEnum.AllVideo, pay);   // replaces, does not add
        // One success pays exactly once, because the second registration replaced the first.
        activity.SendMessage("AdSuccessCallBack", "1");
        Assert.Equal(1, paid);
    }

    [Fact]
    public void NavMeshAIWalksItsPathToTheEndBouncesOrPicksAtRandom()
    {
        // Points P0.. sit at x = 0, 4, 8 and the agent starts at x = -4. After each of 9 frames x
        // / 4 is rounded, so "012" means it stood on points 0, 1, 2.
        string Walk(int points, bool loop, bool random, float stop = 0)
        {
            NavMeshAI ai = null; NavMeshAgent agent = null;
            Engine.Build(() =>
            {
                var path = Enumerable.Range(0, points).Select(i => new NavMeshAI.Path { transform = new GameObject("P" + i).transform }).ToArray();
                for (int i = 0; i < points; i++) path[i].transform.position = new Vector3(4 * i, 0, 0);
                agent = new GameObject("Walker").AddComponent<NavMeshAgent>();
                agent.speed = 1000;   // a leg a frame; intervalTime 0: the next leg the frame after
                agent.stoppingDistance = stop;
                agent.transform.position = new Vector3(-4, 0, 0);
                ai = agent.gameObject.AddComponent<NavMeshAI>();
                ai.SetFixedPath(path);
                ai.loopPath = loop;
                ai.randomFixed = random;
            });
            // One frame runs the Starts before the path begins at index 0.
            Engine.Step(Engine.FrameTime);
            ai.ExecutionPath(0);
            var s = "";
            for (int k = 0; k < 9; k++) { Engine.Step(Engine.FrameTime); s += (int)Math.Round(agent.transform.position.x / 4); }
            return s;
        }
        // Without looping the agent ends on the last point and stays there.
        Assert.Equal("012222222", Walk(3, false, false));
        Assert.Equal("012222222", Walk(3, false, false, 1));   // stops a metre short of each point
        // Looping bounces at both ends: 0 1 2 1 0 1 2 1 0.
        Assert.Equal("012101210", Walk(3, true, false));
        // With one point the agent stays on it, with or without random picking.
        Assert.Equal(("000000000", "000000000"), (Walk(1, false, false), Walk(1, false, true)));
        var randomWalk = Walk(3, false, true);
        // Random picking never chooses the point the agent already stands on, checked on all eight
        // neighbouring pairs.
        Assert.True(Enumerable.Range(1, 8).All(i => randomWalk[i] != randomWalk[i - 1]), randomWalk);

        // Builds a 40 by 40 floor and an agent at the origin roaming between the corners (-area,
        // -area) and (area, area) with the given maxDistance.
        NavMeshAI Roam(float area, float maxDistance)   // over one large floor, from the origin
        {
            NavMeshAI ai = null;
            Engine.Build(() =>
            {
                new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(40, 0.1f, 40);
                var agent = new GameObject("Roamer").AddComponent<NavMeshAgent>();
                agent.speed = 1000;
                ai = agent.gameObject.AddComponent<NavMeshAI>();
                (ai.randomPath.use, ai.randomPath.maxDistance) = (true, maxDistance);
                (ai.randomPath.staArea, ai.randomPath.endArea) = (new GameObject("A").transform, new GameObject("B").transform);
                ai.randomPath.staArea.position = new Vector3(-area, 0, -area);
                ai.randomPath.endArea.position = new Vector3(area, 0, area);
            });
            // The first frame runs on a task with a 5 s limit, so a search that never finds a
            // point fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Step(Engine.FrameTime)).Wait(5000));   // no point far enough: it stays
            return ai;
        }
        var legs = Roam(10, 1).GetComponent<NavMeshAgent>();
        // Five frames must give five distinct destinations, none of them the origin.
        var spots = Enumerable.Range(0, 5).Select(_ => { Engine.Step(Engine.FrameTime); return legs.destination; }).Distinct().ToList();
        Assert.True(spots.Count == 5 && !spots.Contains(Vector3.zero), string.Join(" ", spots));   // the points hit, not the floor's pivot
        // No point in a ±0.5 square is 5 away from the origin, so the destination stays at zero.
        Assert.Equal(Vector3.zero, Roam(0.5f, 5).GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void FoodsGoWholeHalfEatenFinishedAndPayTheirRewards()
    {
        Foods apple = null, bread = null, crust = null, crumb = null;
        Foods Food(string name, int reward, FoodState state)
        {
            var food = new GameObject(name);
            new GameObject(name + "Model").transform.parent = food.transform;
            var f = food.AddComponent<Foods>();
            (f.eatTime, f.responseVal, f.foodState) = (2, reward, state);
            return f;
        }
        Engine.Build(() =>
        {
            apple = Food("Apple", 10, FoodState.Whole);
            apple.beenEatenPre = Prefab("Half");
            apple.finishPre = Prefab("Core");
            bread = Food("Bread", 6, FoodState.Whole);
            crust = Food("Crust", 5, FoodState.BeenEaten);   // starts half eaten: 1 s, half the reward
            crumb = Food("Crumb", 10, FoodState.BeenEaten);
            crumb.beenEatenPre = Prefab("Half");
        });
        // Collects each food's nonzero BeenEat returns as text, in order.
        var paid = new Dictionary<Foods, string> { [apple] = "", [bread] = "", [crust] = "", [crumb] = "" };
        void Eat(float seconds)
        {
            for (float t = 0; t < seconds; t += Engine.FrameTime)
            {
                Engine.Step(Engine.FrameTime);
                // BeenEat runs each frame for every food not yet destroyed; a nonzero return is a
                // reward paid on that frame.
                foreach (var f in paid.Keys.ToArray()) if (f) { int r = f.BeenEat(); if (r != 0) paid[f] += r + " "; }
            }
        }
        // At 1.2 s the apple is half eaten: it paid 10 / 2 = 5 and the Half clone replaced its
        // model. Bread is half eaten but paid nothing yet. Crust paid 5 / 2 = 2 in whole numbers
        // and is gone, and crumb paid 5.
        Eat(1.2f);
        Assert.Equal((FoodState.BeenEaten, "5 ", "Half(Clone)"), (apple.foodState, paid[apple], Children(apple.transform)));
        Assert.Equal((FoodState.BeenEaten, ""), (bread.foodState, paid[bread]));
        Assert.Equal(("2 ", "5 "), (paid[crust], paid[crumb]));
        Assert.Null(GameObject.Find("Crust"));

        Eat(1);
        // At 2.2 s the apple is finished with Core swapped in, 5 and 5 in all. Bread paid its
        // whole 6 at once and was destroyed, and a finished food's BeenEat returns 0.
        Assert.Equal((FoodState.Finish, "5 5 ", "Core(Clone)"), (apple.foodState, paid[apple], Children(apple.transform)));
        Assert.Equal("6 ", paid[bread]);
        Assert.Null(GameObject.Find("Bread"));
        Assert.Equal(0, apple.BeenEat());
    }

    [Fact]
    public void DestructibleGoodsTurnBadAtHalfAndBreakAtZeroDroppingTheirFoods()
    {
        DestructibleGoods pack = null, crate = null; GameObject cake = null;
        Engine.Build(() =>
        {
            pack = new GameObject("Pack").AddComponent<DestructibleGoods>();
            pack.hp = 10;
            cake = new GameObject("Cake");
            cake.transform.parent = pack.transform;
            pack.gameObject.AddComponent<FoodsPack>().food = new[] { cake };
            crate = new GameObject("Crate").AddComponent<DestructibleGoods>();
            (crate.hp, crate.goodsState) = (8, GoodsState.Bad);
            pack.damagedPre = crate.damagedPre = Prefab("Torn");
        });
        // On the first frame the crate, set up Bad with hp 8, has its hp halved to 4 and gains the
        // Torn clone. The pack's cake is tagged InPackFoods.
        Engine.Step(Engine.FrameTime);
        Assert.Equal((4, GoodsState.Bad, "Torn(Clone)"), (crate.hp, crate.goodsState, Children(crate.transform)));
        Assert.Equal("InPackFoods", cake.tag);

        // The pack, hp 10, stays Good at 6 and turns Bad at 5, half its starting hp, adding Torn
        // after the cake.
        pack.BeAttack(4);
        Engine.Step(Engine.FrameTime);
        Assert.Equal(GoodsState.Good, pack.goodsState);
        pack.BeAttack(1);
        Engine.Step(Engine.FrameTime);
        Assert.Equal(GoodsState.Bad, pack.goodsState);
        Assert.Equal("Cake,Torn(Clone)", Children(pack.transform));   // shown damaged

        // At hp 0 the pack is destroyed and its cake is released with no parent, tagged Foods and
        // given a Rigidbody.
        pack.BeAttack(5);
        Engine.Step(Engine.FrameTime);
        Assert.Null(GameObject.Find("Pack"));
        Assert.Equal(1, Engine.AllObjects.Count(g => g.name == "Torn(Clone)"));   // the crate's
        Assert.True(cake && cake.transform.parent == null);
        Assert.Equal("Foods", cake.tag);
        Assert.NotNull(cake.GetComponent<Rigidbody>());
    }

    [Fact]
    public void LMathAngleIsSignedAroundTheAxisAndTurnsOntoTheTarget()
    {
        Vector3 f = Vector3.forward, up = Vector3.up;
        float Angle(Vector3 to, Vector3 axis) => LMath.GetToTargetRotateAngle(f, to, axis);
        // Right is +90 around up but -90 around down; back gives 180.
        Assert.Equal(new[] { 90f, -90f, -90f, 0f, 180f },
            new[] { Angle(Vector3.right, up), Angle(Vector3.left, up), Angle(Vector3.right, Vector3.down), Angle(f, up), Angle(Vector3.back, up) }
            .Select(a => MathF.Round(a, 3)));
        var target = new Vector3(-1, 0, 3).normalized;
        // Rotating forward about up by the returned angle must land on the target within 1e-4,
        // which checks the sign as well as the size.
        var turned = Quaternion.AngleAxis(Angle(target, up), up) * f;
        Assert.True((turned - target).magnitude < 1e-4f, $"{turned}");
    }

    [Fact]
    public void AMissingOrDeletedSaveLoadsNothing()
    {
        Assert.False(SaveGame.HasGameSave(1));
        Assert.Contains("不存在该存档", Logged(() => SaveGame.GameLoad(1)));   // nothing read: no player here

        // A save is made, then the position and hour change; after the delete, a load logs the
        // same message and leaves the moved position and hour 20.
        Open(1);
        var start = Me.transform.position;
        SaveGame.GameSave(1);
        Me.transform.position = start + Vector3.right;
        Game.hour = 20;
        SaveGame.DeleteGameSave(1);
        Assert.False(SaveGame.HasGameSave(1));
        Assert.Contains("不存在该存档", Logged(() => SaveGame.GameLoad(1)));
        Assert.Equal((start + Vector3.right, 20), (Me.transform.position, Game.hour));
    }

    [Fact]
    public void UpLevelUICountsStagesPerTrackAndOffersTheHighestSharedLevel()
    {
        Open(2);
        (Me.smokingGirlCount, Me.smokingWomanCount, Me.smokingManCount) = (120, 61, 60);
        // Spend taps one blood button repeatedly, Targets steps a frame before reading the three
        // texts, and Offered tests whether upLevelButton can be found.
        void Spend(int item, int times) { for (int i = 0; i < times; i++) EventSystem.current.Tap(GameObject.Find("itmeButton" + item)); }
        string Targets() { Engine.Step(Engine.FrameTime); return string.Join(" ", new[] { 0, 1, 2 }.Select(i => GameObject.Find("upLocalLevelTipsText" + i).GetComponent<Text>().text)); }
        bool Offered() => GameObject.Find("upLevelButton") != null;

        Spend(1, 19);                     // woman's blood: track 0, shown last; what its stage still needs
        // Track 0 needs 20; after 19 taps 1 is left. The 20th tap completes the stage, and the
        // next needs 40.
        Assert.Equal("20 20 1", Targets());
        Spend(1, 1);
        Assert.Equal("20 20 40", Targets());
        Assert.False(Offered());          // one track at a stage is not enough
        Spend(0, 120);                    // girl: track 2, shown first, to its end
        Spend(2, 60);                     // man: track 1, two stages
        // The man's 60 finish stages of 20 and 40, so track 1 shows the 60 its third stage needs.
        Assert.Equal("??? 60 40", Targets());
        Assert.True(Offered());           // all at stage 1 or more
        Assert.Equal((0, 0, 0), (Me.smokingGirlCount, Me.smokingManCount, Me.level));
        // 40 more of the woman's blood finishes track 0's second stage, so it now needs 60.
        Spend(1, 40);
        Assert.Equal("??? 60 60", Targets());
        EventSystem.current.Tap(GameObject.Find("upLevelButton"));
        // Every track is at stage 2 or more, so evolving gives level 2, hp 400 and smokingTime 15.
        Assert.Equal((2, 400, 400, 15f), (Me.level, Me.hp, Me.maxHp, Me.smokingTime));
        Spend(1, 2);                      // one blood left: the second tap spends nothing
        Assert.Equal((0, "??? 60 59"), (Me.smokingWomanCount, Targets()));
        Assert.False(Offered());
    }

    [Fact]
    public void PoisonFromASecondToxicMealAddsUpAndWearsOff()
    {
        Open(1);
        Me.maxHp = Me.hp = 100;
        // The mosquito crawls onto the cake and holds eat until the cake is gone.
        CrawlTo(GameObject.Find("Cake").transform, 0.02f);
        Player.Hold("eatButton");
        Assert.True(WaitFor(() => !GameObject.Find("Cake"), 4));   // half eaten, then finished: poisoned twice
        Player.Release("eatButton");
        int hp = Me.hp, max = Me.maxHp;
        Player.Wait(1.5f);
        Assert.Equal((hp - 4, max - 2), (Me.hp, Me.maxHp));            // 2 + 2 hp and 1 + 1 of max a second
        Player.Wait(9);                                                // toxicTime 10 from the second meal
        // Once the poison wears off its effect object is hidden and health stops falling.
        Assert.False(Me.toxicEffectPre.activeSelf);
        hp = Me.hp;
        Player.Wait(2);
        Assert.Equal(hp, Me.hp);
    }

    [Fact]
    public void DetectionIsFoundOnlyAtFullAndStaysFoundUntilTheMeterIsEmpty()
    {
        Open(1);
        // The meter adds up: 0.6 alone does not count as found, and a second 0.6 is capped at 1
        // and sets found.
        Me.BeenFind(0.6f);
        Assert.Equal((0.6f, false), (Me.beFindValue, Me.beFind));
        Me.BeenFind(0.6f);
        Assert.Equal((1f, true), (Me.beFindValue, Me.beFind));        // held at 1
        Assert.True(WaitFor(() => Tip == "你被发现了！躲起来！", 1));
        // Lowering the meter to 0.5 keeps found. The meter then drains by itself, and found clears
        // only when it reaches 0.
        Me.BeenFind(-0.5f);
        Player.Wait(2);
        Assert.Equal((0.5f, true), (Me.beFindValue, Me.beFind));      // below full, still found
        Assert.True(WaitFor(() => Me.beFindValue < 0.5f, 2));
        Assert.True(Me.beFind);
        Assert.True(WaitFor(() => !Me.beFind, 8));
        Assert.Equal(0, Me.beFindValue);
    }
}
