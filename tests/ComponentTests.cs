/*
 * Each test builds a small scene of its own in Engine.Build, drives it with Engine.Step or
 * Engine.Run and input faked through Input or EventSystem.current, and then checks transforms, UI
 * text or spawned objects. Private fields of a component are set through the reflection helper
 * Set, and templates to copy are parented under an inactive "Prefabs" object so that only their
 * clones, named with "(Clone)", take part. Tests read the one-thirtieth-second frame the comments
 * rely on, so a change to Engine.FrameTime changes the numbers they expect.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Components of their own (jobs 30-32, 34-36), each in a small scene of the test's own.</summary>
public class ComponentTests : Play
{
    /// <summary>
    /// Compares by the length of the difference vector, so every axis shares one tolerance, and the
    /// failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tol, $"expected {expected}, got {actual}");

    /// <summary>
    /// Holds touch 0 at from for one frame, moves it by step once per frame for the given number of
    /// moves, then lifts it on a last frame. That makes moves + 2 frames in all, so a drag of 3
    /// moves takes 5 frames.
    /// </summary>
    static void Drag(Vector2 from, Vector2 step, int moves)
    {
        Input.TouchDown(0, from);
        Engine.Step(Engine.FrameTime);
        for (int i = 1; i <= moves; i++) { Input.TouchDown(0, from + step * i); Engine.Step(Engine.FrameTime); }
        Input.TouchUp(0);
        Engine.Step(Engine.FrameTime);
    }

    [Fact]
    public void CameraSliderTurnsTheTargetByDragAndClampsThePitch()
    {
        CameraSlider slider = null; Transform target = null;
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            target = new GameObject("Target").transform;
            slider = new GameObject("Pivot").AddComponent<CameraSlider>();
            slider.target = target;
            slider.damper = 30; // damper * deltaTime = 1: each frame reaches the angles
        });
        Drag(new Vector2(900, 500), new Vector2(20, 0), 3);   // three moves right: yaw 3 * 6
        Assert.Equal(18, target.eulerAngles.y, 2);
        Assert.Equal(0, slider.transform.eulerAngles.x, 2);

        Drag(new Vector2(900, 500), new Vector2(0, 20), 5);   // five moves up: pitch -30, held at -15
        // The pitch is held at -15 degrees, which eulerAngles reports in the 0 to 360 range as
        // 345. The yaw from the first drag is still 18 because a vertical drag leaves it alone.
        Assert.Equal(345, slider.transform.eulerAngles.x, 2);
        Assert.Equal(18, target.eulerAngles.y, 2);
    }

    [Fact]
    public void CameraColliderPullsTheCameraInFrontOfAWallAndBack()
    {
        Transform cam = null; GameObject wall = null;
        Engine.Build(() =>
        {
            var player = new GameObject("Player").transform;
            cam = new GameObject("Camera").transform;
            cam.position = new Vector3(0, 0, -10);
            cam.gameObject.AddComponent<CameraCollider>().player = player;
        });
        // The player is at the origin and the camera 10 units behind it with nothing between them,
        // so the first frame leaves the camera where it is.
        Engine.Step(Engine.FrameTime);
        Near(new Vector3(0, 0, -10), cam.position);

        // The wall is added after the build. Its box is 1 deep and centred at z -5, so it spans z
        // -5.5 to -4.5, and the face nearer the player is at -4.5, where the camera is expected
        // next.
        wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, -5);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        Engine.Step(Engine.FrameTime);
        Near(new Vector3(0, 0, -4.5f), cam.position);

        // With the wall inactive its collider no longer blocks, so the camera goes back to its own
        // distance at z -10.
        wall.SetActive(false);
        Engine.Step(Engine.FrameTime);
        Near(new Vector3(0, 0, -10), cam.position);
    }

    [Fact]
    public void AutoSizeUICameraFitsTheViewportToTheRect()
    {
        // h is 10 * tan(30°), about 5.774, and w is about 10.264. A rect of size w by h therefore
        // covers half the width and half the height of a view that spans -w..w and -h..h at
        // distance 10.
        float h = 10 * MathF.Tan(MathF.PI / 6), w = h * 16 / 9; // half the view at distance 10
        float[] Fit(float x, float y)
        {
            Camera ui = null;
            Engine.Build(() =>
            {
                ui = new GameObject("UICamera").AddComponent<Camera>();
                var root = (RectTransform)new GameObject("UIRoot", typeof(RectTransform)).transform;
                root.position = new Vector3(x, y, 10);
                root.sizeDelta = new Vector2(w, h);
                var fit = ui.gameObject.AddComponent<AutoSizeUICamera>();
                fit.uiCamera = ui;
                fit.uiRoot = root;
            });
            Engine.Step(Engine.FrameTime);
            var r = ui.rect;
            // Rounded to three places so that float error does not break the exact array
            // comparison.
            return new[] { r.x, r.y, r.width, r.height }.Select(v => MathF.Round(v, 3)).ToArray();
        }
        // Trace: the centre at x = w/2 puts the rect on x from 0 to w and y from -h/2 to h/2.
        // Normalized over the view that is x 0.5 to 1 and y 0.25 to 0.75, giving (0.5, 0.25, 0.5,
        // 0.5).
        Assert.Equal(new[] { 0.5f, 0.25f, 0.5f, 0.5f }, Fit(w / 2, 0));   // the right half, the middle half in height
        // Centred on (-w, -h) the rect spans -1.5w to -0.5w, and only -w to -0.5w lies in view.
        // That is 0 to 0.25 of the viewport on each axis, so the off-screen part is cut away.
        Assert.Equal(new[] { 0f, 0f, 0.25f, 0.25f }, Fit(-w, -h));        // a quarter over the bottom left corner: only what is in view
        Assert.Equal(new[] { 0.75f, 0.75f, 0.25f, 0.25f }, Fit(w, h));    // and over the top right corner
    }

    [Fact]
    public void CameraSwitchShowsOneObjectAtATimeAndNamesIt()
    {
        GameObject[] cams = null; Text label = null; GameObject button = null;
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            cams = new[] { "Front", "Side", "Top" }.Select(n => new GameObject(n)).ToArray();
            // Only Front starts active, and the label shows its name straight after the build.
            cams[1].SetActive(false); cams[2].SetActive(false);
            label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
            var sw = new GameObject("Switch").AddComponent<CameraSwitch>();
            sw.objects = cams;
            sw.text = label;
            button = new GameObject("Next", typeof(RectTransform));
            button.AddComponent<Image>();
            button.AddComponent<Button>().onClick.AddListener(sw.NextCamera);
        });
        Assert.Equal("Front", label.text);
        string Shown() => string.Join(",", cams.Where(c => c.activeSelf).Select(c => c.name));

        // The tap goes through the event system: the Image makes the button a raycast target, the
        // release clicks it, and the Button calls NextCamera. Three taps wrap from Side to Top and
        // back to Front.
        EventSystem.current.Tap(button);
        Assert.Equal(("Side", "Side"), (Shown(), label.text));
        EventSystem.current.Tap(button);
        EventSystem.current.Tap(button);
        Assert.Equal(("Front", "Front"), (Shown(), label.text));
    }

    [Fact]
    public void LookMainCameraLookTargetAndFollowTrackTheirTargets()
    {
        Transform looker = null, aimer = null, follower = null, cam = null, goal = null;
        Engine.Build(() =>
        {
            // The MainCamera tag lets LookMainCamera find this camera. Every forward check below
            // is a unit direction from the object to what it tracks.
            cam = new GameObject("Main Camera") { tag = "MainCamera" }.transform;
            cam.gameObject.AddComponent<Camera>();
            cam.position = new Vector3(0, 0, 10);
            looker = new GameObject("Billboard").transform;
            looker.gameObject.AddComponent<LookMainCamera>();
            goal = new GameObject("Goal").transform;
            goal.position = new Vector3(10, 5, 0);
            aimer = new GameObject("Aimer").transform;
            aimer.position = new Vector3(0, 5, 0);
            aimer.gameObject.AddComponent<LookTarget>().target = goal;
            follower = new GameObject("Follower").transform;
            follower.gameObject.AddComponent<Follow>().targrt = goal.gameObject;
        });
        Engine.Step(Engine.FrameTime);
        // The billboard is at the origin and the camera at z 10, so facing the camera means
        // forward is +z. The aimer at y 5 sees the goal straight along +x, and the follower has
        // reached the goal in one frame.
        Near(Vector3.forward, looker.forward);
        Near(Vector3.right, aimer.forward);
        Near(goal.position, follower.position);

        // Both targets move, and one more frame turns the looker to -x and the aimer to -z, and
        // moves the follower onto the goal.
        cam.position = new Vector3(-3, 0, 0);
        goal.position = new Vector3(0, 5, -7);
        Engine.Step(Engine.FrameTime);
        Near(Vector3.left, looker.forward);
        Near(Vector3.back, aimer.forward);
        Near(new Vector3(0, 5, -7), follower.position);
    }

    [Fact]
    public void AdjustTimeScaleStepsByTheWheelBetweenATenthAndOne()
    {
        TextMeshProUGUI text = null;
        Engine.Build(() =>
        {
            text = new GameObject("TimeScale", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            text.gameObject.AddComponent<AdjustTimeScale>();
        });
        // A scroll of -0.1 lowers the time scale by 0.1 each frame. After one frame the scale is
        // 0.9, and fixedDeltaTime 0.018 is 0.02 times it.
        Input.SetAxis("Mouse ScrollWheel", -0.1f);
        Engine.Step(Engine.FrameTime);
        Assert.Equal(("Time Scale : 0.9", 0.018f), (text.text, MathF.Round(Time.fixedDeltaTime, 4)));
        // Twelve more frames would go below zero, but the scale stops at 0.1.
        for (int i = 0; i < 12; i++) Engine.Step(Engine.FrameTime);
        Assert.Equal(("Time Scale : 0.1", 0.1f), (text.text, MathF.Round(Time.timeScale, 3)));

        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        // From 0.1, twelve steps of +0.1 would reach 1.3, but the scale is held at 1, which the
        // label prints as "1".
        for (int i = 0; i < 12; i++) Engine.Step(Engine.FrameTime);
        Assert.Equal(("Time Scale : 1", 1f), (text.text, MathF.Round(Time.timeScale, 3)));
    }

    /// <summary>
    /// Writes a private instance field by reflection. A misspelled name gives a null FieldInfo, and
    /// the SetValue call then throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    [Fact]
    public void LookTargetByTagFlagsTheTaggedObjectAtTheScreenCentre()
    {
        GameObject box = null;
        Engine.Build(() =>
        {
            var cam = new GameObject("Eye").AddComponent<Camera>();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var flag = new GameObject("Flag");
            flag.transform.parent = prefabs.transform;
            box = new GameObject("Box") { tag = "Food" };
            box.transform.position = new Vector3(0, 0, 5);
            box.AddComponent<BoxCollider>();
            var look = new GameObject("Looker").AddComponent<LookTargetByTag>();
            look.targetDis = 10;
            Set(look, "lookCamera", cam);
            Set(look, "targetTag", new[] { "Enemy", "Food" });
            Set(look, "flagPre", flag);
        });
        // Without a hit target the camera looks along +z from the origin. The box at z 5 with a
        // unit collider has its near face at z 4.5, and the flag clone is placed at that face.
        Engine.Step(Engine.FrameTime);
        LookTargetByTag.instance.TryFindTarget();
        var placed = GameObject.Find("Flag(Clone)");
        Assert.Same(box, LookTargetByTag.instance.lookObject);
        Near(new Vector3(0, 0, 4.5f), placed.transform.position);

        // Once the box's tag is in neither listed tag, the next search drops the target and
        // deactivates the flag clone it placed before.
        box.tag = "Wall";
        LookTargetByTag.instance.TryFindTarget();
        Assert.Null(LookTargetByTag.instance.lookObject);
        Assert.False(placed.activeSelf);
    }

    [Fact]
    public void SpawnInCircleSpawnsAmountCopiesWithinRadiusOnce()
    {
        SpawnInCircle spawner = null;
        Engine.Build(() =>
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var stone = new GameObject("Stone");
            stone.transform.parent = prefabs.transform;
            spawner = new GameObject("Spawner").AddComponent<SpawnInCircle>();
            spawner.transform.position = new Vector3(5, 1, 5);
            spawner.Prefab = stone;
            spawner.Radius = 3;
            spawner.Amount = 20;
        });
        // Nothing spawns before DoIt is set. Once set, one pass makes Amount clones at the
        // spawner's height, within Radius of it, and clears DoIt again.
        Engine.Run(0.2f);
        spawner.DoIt = true;
        Engine.Run(0.5f);
        var stones = Engine.AllObjects.Where(g => g.name == "Stone(Clone)").ToArray();
        Assert.Equal(20, stones.Length);
        // The 0.0001 margin lets a copy placed exactly on the radius pass despite float error.
        Assert.All(stones, s => Assert.True(s.activeInHierarchy && s.transform.position.y == 1 &&
            (s.transform.position - spawner.transform.position).magnitude <= 3.0001f));
        Assert.False(spawner.DoIt);

        spawner.Amount = 1000;                                // all round the circle, not on a few hundred rays
        spawner.DoIt = true;
        Engine.Run(0.1f);
        // Angles rounded to 0.01 radian give about 628 possible values round the circle (2π /
        // 0.01), so more than 400 distinct ones means the copies are spread round it.
        var rays = Engine.AllObjects.Where(g => g.name == "Stone(Clone)").Select(s => s.transform.position - spawner.transform.position)
            .Select(d => MathF.Round(MathF.Atan2(d.z, d.x), 2)).Distinct().Count();
        Assert.True(rays > 400, $"{rays} rays");
    }

    [Fact]
    public void ContactTargetByTargetWithNoTagsKeepsEveryCollider()
    {
        ContactTargetByTarget head = null;
        GameObject crumb = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Head");
            go.AddComponent<SphereCollider>().isTrigger = true;
            // The kinematic Rigidbody lets the head's trigger report contacts while it stays in
            // place. The crumb sits 0.2 from the head's centre, inside the trigger.
            go.AddComponent<Rigidbody>().isKinematic = true;
            head = go.AddComponent<ContactTargetByTarget>();   // no tags set: the array is empty
            crumb = new GameObject("Crumb");
            crumb.transform.position = new Vector3(0.2f, 0, 0);
            crumb.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        });
        Engine.Run(1.5f);
        Assert.Same(crumb, head.lookObject);
    }

    [Fact]
    public void PlayerMoveOnSphereKeepsTheMoverOnTheSurfaceAndUpright()
    {
        Transform mover = null;
        Engine.Build(() =>
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var planet = new GameObject("Planet").AddComponent<SphereCollider>();
            planet.radius = 5;
            mover = new GameObject("Mover").transform;
            mover.position = new Vector3(0, 6, 0);
            // A scale of 2 makes the mover two units tall. The height it keeps above the surface
            // is therefore 1, so it should stay 6 from the planet's centre.
            mover.localScale = new Vector3(2, 2, 2);
            var move = mover.gameObject.AddComponent<PlayerMoveOnSphere>();
            move.Sphere = planet;
        });
        // Holding Vertical at 1 for one second carries the mover from the top of the sphere toward
        // +z. It stays on x 0, with its up along the surface normal and its forward still mostly
        // +z.
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        var p = mover.position;
        Assert.Equal(6, p.magnitude, 3);            // radius 5 + half the height
        Assert.True(p.z > 3 && Math.Abs(p.x) < 1e-3f, $"moved forward over the top: {p}");
        Near(p.normalized, mover.up);
        Assert.True(Vector3.Dot(mover.forward, Vector3.forward) > 0.5f);
    }

    [Fact]
    public void BumpGrowsToItsMaximumAndSprayKeepsSpreading()
    {
        Bumps bump = null; Spray spray = null;
        Engine.Build(() =>
        {
            bump = new GameObject("Bump").AddComponent<Bumps>();
            spray = new GameObject("Spray").AddComponent<Spray>();
        });
        // A new bump starts at a scale of 0.000001. After 30 frames it is 0.00003, and the next
        // second leaves it there, its maximum.
        Assert.Equal(0.000001f, bump.transform.localScale.x);
        Engine.Run(1);   // 30 frames of 0.000001 steps
        Assert.Equal(0.00003f, bump.transform.localScale.x, 7);
        // The spray grows by 0.3 a second from 1, so it reads 1.3 after one second and 1.6 after
        // two, with no limit reached.
        Assert.Equal(1.3f, spray.transform.localScale.y, 4);
        Engine.Run(1);
        Assert.Equal(0.00003f, bump.transform.localScale.z, 7);
        Assert.Equal(1.6f, spray.transform.localScale.y, 4);
    }
}
