/*
 * Builds a whole game scene in code for mode 1 or mode 2: house colliders and walkable areas,
 * lights and named routes, weapon and food templates, the household, the player with its camera
 * rig, and the HUD panels. It then wires them into GameManager and the UI scripts. Templates are
 * made as children of the inactive prefabs object, and Live copies them into play. Build fixes the
 * order: prefabs must exist before any Prefab call, and Weapons must fill the three static weapon
 * fields before Household hands them to each Bag. Private serialized fields are written by
 * reflection through Set, and Strike makes a trigger weapon lunge at the player in short repeating
 * cycles.
 */
using System.Reflection;
using Cinemachine;
using RootMotion.Demos;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes GameMode1 (the cockroach) and GameMode2 (the mosquito): a small house and its household, the player,
/// the HUD and its panels, made from the project's classes and wired as the scene files wire them, each object named
/// after the field or the name the scripts find it by. Mode 2's own parts are in GameScene2.cs.
/// The house, in metres with the floor's top at y 0: the hall round the origin with the table (its top at 0.45 over
/// x -0.6..0.6, z 0.6..1.4), the parents' bedroom east of x 2.5 behind BedroomDoor, the child room west of x -2.5,
/// the kitchen north of z 2.5, the way out at z -3.5.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// Parent of every template made by Prefab; it is kept inactive from Build on, so the templates
    /// under it stay out of play until Live copies them.
    /// </summary>
    static GameObject prefabs;
    /// <summary>
    /// Filled by Weapons and read by Bag; if Household ran first, each bag's placements would hold
    /// nulls.
    /// </summary>
    static GameObject slipperPre, insecticidePre, broomPre;

    /// <summary>
    /// mode must be 1 or 2: Hud reads Assets.Tips[mode - 1], which throws for other values, while
    /// the other branches treat anything but 1 as mode 2.
    /// </summary>
    public static void Build(int mode)
    {
        // The AudioManager comes from the menu, kept across loads; a scene opened without the menu makes it as the menu does.
        if (AudioManager.instance == null)
        {
            var keep = new GameObject("AudioManager");
            keep.AddComponent<AudioManager>();
            keep.AddComponent<DontDestroyObject>();
        }
        RenderSettings.skybox = new Material { name = "Skybox" };
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // Created before any template, since Prefab parents each one to this object.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // The player and the HUD update before GameManager: on the frame GameManager lets the player move, they must
        // still see the controller off, as its Start has not run yet.
        var player = mode == 1 ? Cockroach() : Mosquito();
        // Made before Hud, whose ad buttons capture it in their click listeners.
        var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        Hud(mode, ads);
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.hour = 8;
        gm.player = player.gameObject;
        // House and Household fill gm's lights, skyboxes, exit point and humans, so gm must exist
        // first; Weapons sits between them because Household's bags read the weapon templates.
        House(gm);
        Weapons();
        Household(gm);

        var tip = new GameObject("newPlayerTip");
        var guide = tip.AddComponent<NewPlayerTips>();
        tip.AddComponent<NavMeshAgent>();
        tip.AddComponent<LineRenderer>();
        // The guide object follows the player; its NavMeshAgent and LineRenderer are there for
        // NewPlayerTips, whose target is set below.
        tip.AddComponent<Follow>().targrt = player.gameObject;
        gm.newPlayerTip = tip;
        // Mode 1 aims the guide at the apple on the table, the object Mode1Things returns; mode 2
        // aims it at a bare point inside the bedroom area and adds the inactive expert.
        if (mode == 1) guide.target = Mode1Things(gm).transform;
        else
        {
            guide.target = Point("Bedroom", null, new Vector3(4.2f, 0, 0.5f));
            gm.expert = Expert();
        }
    }

    // ---- the house ----

    static void House(GameManager gm)
    {
        // A box with centre y -0.1 and height 0.2 spans y -0.2..0, so the floor's top is y 0; 13 m
        // square round x 0 and z 1, it reaches x -6.5..6.5 and z -5.5..7.5.
        Box("Floor", null, new Vector3(0, -0.1f, 1), new Vector3(13, 0.2f, 13));
        // The table top is 0.05 thick round y 0.45, so its upper face is at 0.475, the height the
        // apple is placed at in Mode1Things.
        Box("Table", null, new Vector3(0, 0.45f, 1), new Vector3(1.2f, 0.05f, 0.8f));
        // Each bed box's top matches the bedHeight its sleepers get in Household: 0.25 + 0.5 / 2 =
        // 0.5 for the parents, 0.2 + 0.4 / 2 = 0.4 for the girl.
        Box("ParentsBed", null, new Vector3(5.2f, 0.25f, -0.4f), new Vector3(1.4f, 0.5f, 2));
        Box("GirlBed", null, new Vector3(-5.2f, 0.2f, -1), new Vector3(1, 0.4f, 1.8f));
        // The bedroom area, 3.5 wide round x 4.25, spans x 2.5..6 and z -2..2; the child room
        // mirrors it at x -6..-2.5, and the kitchen spans z 2.5..6.
        NavMesh.AddArea("WalkableBedRoom", new Vector3(4.25f, 0, 0), new Vector3(3.5f, 0.2f, 4));
        NavMesh.AddArea("WalkableChildRoom", new Vector3(-4.25f, 0, 0), new Vector3(3.5f, 0.2f, 4));
        NavMesh.AddArea("WalkableKitchenRoom", new Vector3(0, 0, 4.25f), new Vector3(4, 0.2f, 3.5f));
        // Placed on the bedroom area's west edge, x 2.5.
        Door("BedroomDoor", new Vector3(2.5f, 0, 0));

        gm.sunLight = new GameObject("sunLight").AddComponent<Light>();
        gm.sunLight.type = LightType.Directional;
        // One lamp in the hall and one in the parents' bedroom, both 2.4 m up.
        gm.houseLight = new[] { Lamp("houseLight1", new Vector3(0, 2.4f, 0)), Lamp("houseLight2", new Vector3(4, 2.4f, 0)) };
        gm.sunSkybox = new Texture2D { name = "sunSkybox" };
        gm.duskSkybox = new Texture2D { name = "duskSkybox" };
        gm.nightSkybox = new Texture2D { name = "nightSkybox" };

        // The routes GameManager finds by name: each a parent of its waypoints.
        Path("ManPath", new Vector3(1.5f, 0, -0.6f), new Vector3(1.8f, 0, -1.8f), new Vector3(1.5f, 0, 0.2f), new Vector3(4.2f, 0, 0.3f));
        // Each household route starts at its human's spawn point in Household: ManPath0 at (1.5,
        // 0, -0.6), WomanPath0 at (-1.5, 0, -1.2), GirlPath0 at (-4, 0, 0.5).
        Path("WomanPath", new Vector3(-1.5f, 0, -1.2f), new Vector3(-1.8f, 0, 0), new Vector3(-3.6f, 0, 0.4f));
        Path("GirlPath", new Vector3(-4, 0, 0.5f), new Vector3(-3.4f, 0, 1.4f), new Vector3(-3.4f, 0, -1.4f));
        Path("ExpertPath1", new Vector3(1, 0, -1.5f), new Vector3(-1, 0, -1.5f));
        Path("ExpertPath2", new Vector3(1.5f, 0, -0.5f), new Vector3(-1.5f, 0, -0.5f));
        Path("BedroomPath", new Vector3(3.5f, 0, 1.4f), new Vector3(5.2f, 0, 1.4f));
        Path("MouseBedroomPath", new Vector3(3.2f, 0, 1.6f), new Vector3(5.5f, 0, 1.6f), new Vector3(3.2f, 0, -1.7f));
        Path("MouseChildroomPath", new Vector3(-3, 0, 1.7f), new Vector3(-5.5f, 0, 1.7f), new Vector3(-3, 0, -1.7f));
        // The mouse is spawned at (0, 0.01, 4.6), midway between this route's first two points.
        Path("MouseKitchenroomPath", new Vector3(-1.2f, 0, 4.6f), new Vector3(1.2f, 0, 4.6f), new Vector3(0, 0, 5.5f));
        // Tagged as well as named, both on the bedroom side of the door: a point just past it at x
        // 3.1 and one beside the parents' bed.
        Point("ToBedroomPath", null, new Vector3(3.1f, 0, 0)).tag = "ToBedroomPath";
        Point("BedroomBed", null, new Vector3(4.3f, 0, -0.4f)).tag = "BedroomBed";
        // The way out at z -3.5, the same spot the expert starts from in Expert.
        gm.goOutHousePath = Point("goOutHousePath", null, new Vector3(0, 0, -3.5f));
    }

    /// <summary>A door: Door with its Animator (Open) and trigger, and the leaf's collider, off while open.</summary>
    static void Door(string name, Vector3 at)
    {
        var door = new GameObject(name);
        door.transform.position = at;
        // The trigger, centred 1 m up and 2 m tall, covers the doorway from the floor to 2 m, 1.2
        // by 1.4 m across.
        var trigger = door.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        trigger.size = new Vector3(1.2f, 2, 1.4f);
        // The door's controller starts in Closed; its Open clip lasts 0.5 s.
        door.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Closed") { lengths = { ["Open"] = 0.5f } };
        // The leaf is a solid 5 cm slab, 2 m tall and 0.9 m wide, parented to the door and handed
        // to Door as doorCollider.
        door.AddComponent<Door>().doorCollider = Box("DoorLeaf", door, new Vector3(0, 1, 0), new Vector3(0.05f, 2, 0.9f));
    }

    static Light Lamp(string name, Vector3 at)
    {
        var lamp = new GameObject(name).AddComponent<Light>();
        lamp.transform.position = at;
        return lamp;
    }

    // ---- the household ----

    /// <summary>The bag's three weapons, as prefabs: a slipper, the insecticide (index 1) and a broom.</summary>
    static void Weapons()
    {
        // The slipper strikes for 2 and the broom for 4; both get WeaponPre's trigger box,
        // HumanWeapon and Strike.
        slipperPre = WeaponPre("Slipper", new Vector3(0.12f, 0.04f, 0.28f), 2);
        broomPre = WeaponPre("Broom", new Vector3(0.3f, 0.05f, 0.5f), 4);

        // The spray puff template: a trigger sphere on a gravity-free Rigidbody at 0.05 scale,
        // made before the can so it can become the can's sprayPre.
        var spray = Prefab("Spray");
        spray.transform.localScale = Vector3.one * 0.05f;
        var cloud = spray.AddComponent<SphereCollider>();
        cloud.isTrigger = true;
        spray.AddComponent<Rigidbody>().useGravity = false;
        spray.AddComponent<HumanWeapon>();
        spray.AddComponent<Spray>();

        // The can carries no collider; its spray template and its spout point, 10 cm up and 3 cm
        // forward, are set on Insecticide.
        insecticidePre = Prefab("Insecticide");
        var can = insecticidePre.AddComponent<Insecticide>();
        insecticidePre.AddComponent<AudioSource>();
        can.sprayPre = spray;
        can.spoutPos = Child("spoutPos", insecticidePre, new Vector3(0, 0.1f, 0.03f)).transform;
        can.spoutPos.gameObject.AddComponent<LookTarget>();
    }

    /// <summary>
    /// A trigger box of the given size with HumanWeapon's attack, plus Strike, which only moves the
    /// weapon while its collider is a trigger.
    /// </summary>
    static GameObject WeaponPre(string name, Vector3 size, int attack)
    {
        var weapon = Prefab(name);
        var hit = weapon.AddComponent<BoxCollider>();
        hit.size = size;
        hit.isTrigger = true;
        weapon.AddComponent<HumanWeapon>().attack = attack;
        weapon.AddComponent<Strike>();
        return weapon;
    }

    static void Household(GameManager gm)
    {
        // The top of ParentsBed on the man's side; the woman's sleep point lies on the same bed at
        // z 0.1.
        var parentsBed = new Vector3(5.2f, 0.5f, -0.9f);
        // The parents lie on a bed 0.5 high with the arm hanging at x -0.75; the girl's bed is 0.4
        // high and her arm hangs at x 0.55.
        var man = Human<Man>("Man", new Vector3(1.5f, 0, -0.6f), BloodType.Man, 0.5f, -0.75f);
        // Human<T> knows T only as a Component, so the role's own fields are wired here from the
        // returned Body.
        man.role.human = HumanData("ManData");
        man.role.eye = man.eye;
        man.role.bedPos = Point("manBedPos", null, new Vector3(4.2f, 0, -0.9f));
        man.role.sleepPos = Point("manSleepPos", null, parentsBed);
        man.role.handWeapon = man.hand;
        man.role.sleepHandWeapon = man.sleepHand;
        man.role.weaponTransform = man.weaponTransform;
        Bag(man.role.gameObject);

        var woman = Human<Woman>("Woman", new Vector3(-1.5f, 0, -1.2f), BloodType.Woman, 0.5f, -0.75f);
        woman.role.human = HumanData("WomanData");
        woman.role.eye = woman.eye;
        woman.role.bedPos = Point("womanBedPos", null, new Vector3(4.2f, 0, 0.1f));
        woman.role.sleepPos = Point("womanSleepPos", null, new Vector3(5.2f, 0.5f, 0.1f));
        woman.role.handWeapon = woman.hand;
        woman.role.sleepHandWeapon = woman.sleepHand;
        woman.role.weaponTransform = woman.weaponTransform;
        Bag(woman.role.gameObject);

        var girl = Human<Girl>("Girl", new Vector3(-4, 0, 0.5f), BloodType.Girl, 0.4f, 0.55f);
        girl.role.human = HumanData("GirlData");
        girl.role.eye = girl.eye;
        girl.role.bedPos = Point("girlBedPos", null, new Vector3(-4.4f, 0, -1));
        girl.role.sleepPos = Point("girlSleepPos", null, new Vector3(-5.2f, 0.4f, -1));
        // The girl gets only a sleeping hand: no standing weapon, no weapon point and no bag.
        girl.role.sleepHandWeapon = girl.sleepHand;

        gm.man = man.role.gameObject;
        gm.woman = woman.role.gameObject;
        gm.girl = girl.role.gameObject;
    }

    /// <summary>
    /// Writes the private placements field with the templates in the order slipper, insecticide,
    /// broom.
    /// </summary>
    static void Bag(GameObject human) =>
        Set(human.AddComponent<Bag>(), "placements", new[] { slipperPre, insecticidePre, broomPre });

    /// <summary>
    /// Each call makes a separate data asset, so no two humans share one; fixationRange is private
    /// and written through Set.
    /// </summary>
    static Human HumanData(string name)
    {
        var data = ScriptableObject.CreateInstance<Human>();
        data.name = name;
        Set(data, "fixationRange", 2f);
        return data;
    }

    /// <summary>
    /// Carries the role component together with the parts Human&lt;T&gt; makes, because a T bound
    /// only to Component exposes none of the role's fields.
    /// </summary>
    class Body<T> { public T role; public GameObject eye, hand, sleepHand; public Transform weaponTransform; }

    /// <summary>
    /// A member of the household: child 0 the standing model (Animator that goes back to Move after a hit, LookAtIK,
    /// AimIK, FBIKBoxing), child 1 the sleeping model that lies at sleepPos on a bed bedHeight high with an arm hanging
    /// to the floor at armX; skin tagged Human on both, down to the floor where the cockroach reaches it; the hands'
    /// weapons; NavMeshAgent, NavMeshAI, AudioSource and a kinematic Rigidbody, so that its skin meets the doors' triggers.
    /// </summary>
    static Body<T> Human<T>(string name, Vector3 at, BloodType blood, float bedHeight, float armX) where T : Component
    {
        var root = new GameObject(name);
        root.transform.position = at;
        var body = new Body<T> { role = root.AddComponent<T>() };

        // The standing model, child 0, active from the start.
        var stand = Child("Stand", root, Vector3.zero);
        // Each hit clip lasts 0.6 s.
        stand.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Move")
        {
            lengths = { ["BeAttackLeft"] = 0.6f, ["BeAttackRight"] = 0.6f, ["BeAttackBed"] = 0.6f },
            next = { ["BeAttackLeft"] = "Move", ["BeAttackRight"] = "Move", ["BeAttackBed"] = "Move" },
        };
        stand.AddComponent<LookAtIK>();
        stand.AddComponent<AimIK>();
        stand.AddComponent<FBIKBoxing>();
        var skin = Skin("Skin", stand, Vector3.zero, blood).AddComponent<CapsuleCollider>();
        // Centre 0.87 and height 1.68 give a body from y 0.03 to 1.71, 0.3 m wide.
        skin.center = new Vector3(0, 0.87f, 0);
        skin.radius = 0.15f;
        skin.height = 1.68f;
        var feet = Skin("Feet", stand, Vector3.zero, blood).AddComponent<BoxCollider>();
        // The feet box spans y 0.005..0.065, low enough for a two-centimetre player on the floor
        // to touch skin.
        feet.center = new Vector3(0, 0.035f, 0);
        feet.size = new Vector3(0.3f, 0.06f, 0.3f);
        feet.isTrigger = true;   // walking feet do not shove the cockroach along
        // The hand, 0.9 m up and to the right, is itself a weapon, with a 10 cm box and Strike.
        body.hand = Child("Hand", stand, new Vector3(0.25f, 0.9f, 0.1f));
        body.hand.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        body.hand.AddComponent<HumanWeapon>();
        body.hand.AddComponent<Strike>();
        // The point handed to the role as weaponTransform, 5 cm above and 10 cm ahead of the hand.
        body.weaponTransform = Child("weaponTransform", stand, new Vector3(0.25f, 0.95f, 0.2f)).transform;

        var sleep = Child("Sleep", root, Vector3.zero);
        // The sleeping model, child 1, starts off.
        sleep.SetActive(false);
        sleep.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Sleep");
        var lying = Skin("Skin", sleep, Vector3.zero, blood).AddComponent<CapsuleCollider>();
        lying.center = new Vector3(0, 0.12f, 0);
        lying.radius = 0.12f;
        lying.height = 1.6f;
        // Direction 2 lays the 1.6 m capsule along z, the length of the bed.
        lying.direction = 2;
        // For a 0.5 m bed down is 0.495, so the arm box, centred at -0.2475 and 0.495 tall, runs
        // from the model's origin on the bed top to 5 mm above the floor.
        float down = bedHeight - 0.005f;
        Skin("Arm", sleep, new Vector3(armX, -down / 2, 0), blood).AddComponent<BoxCollider>().size = new Vector3(0.08f, down, 0.1f);
        // At 0.025 - 0.5 = -0.475 with a 4 cm box, the parents' sleeping hand spans 5 to 45 mm
        // above the floor.
        body.sleepHand = Child("SleepHand", sleep, new Vector3(armX, 0.025f - bedHeight, 0.12f));
        body.sleepHand.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.04f, 0.1f);
        body.sleepHand.AddComponent<HumanWeapon>();
        body.sleepHand.AddComponent<Strike>();

        // Eye 1.6 m up and 0.2 m ahead, on the root so it serves both models.
        body.eye = Child("Eye", root, new Vector3(0, 1.6f, 0.2f));
        root.AddComponent<NavMeshAgent>();
        root.AddComponent<NavMeshAI>().loopPath = true;
        root.AddComponent<AudioSource>();
        root.AddComponent<Rigidbody>().isKinematic = true;
        return body;
    }

    static GameObject Skin(string name, GameObject model, Vector3 at, BloodType blood)
    {
        var skin = Child(name, model, at);
        // Human is one of the tags the player's head checks in Player.
        skin.tag = "Human";
        skin.AddComponent<HumanSkin>().bloodType = blood;
        return skin;
    }

    // ---- the player ----

    /// <summary>
    /// The player (tag Player): its models first, in level order, since PlayerController takes child 0's Animator and
    /// ChangeFBX child level's; the head with its trigger and ContactTargetByTarget, the body, the attack and poison
    /// effects; Rigidbody, CapsuleCollider along its length, AudioSource; the FreeLook rig and the main camera.
    /// </summary>
    static PlayerManager Player(Vector3 at, float scale, params string[] models)
    {
        var go = new GameObject("Player") { tag = "Player" };
        go.transform.position = at;
        // Everything under the root scales with it, so local sizes below are multiplied by scale:
        // the head's reach of 1.5 becomes 3 cm for the cockroach.
        go.transform.localScale = Vector3.one * scale;
        var fbx = new GameObject[models.Length];
        for (int i = 0; i < models.Length; i++)
        {
            fbx[i] = Child(models[i], go, Vector3.zero);
            // Only model 0 starts active; the later forms start off.
            fbx[i].SetActive(i == 0);
            // Each form's Attack and BeAttack clips last 0.5 s and hand back to Move.
            fbx[i].AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Move")
            {
                lengths = { ["Attack"] = 0.5f, ["BeAttack"] = 0.5f },
                next = { ["Attack"] = "Move", ["BeAttack"] = "Move" },
            };
        }
        // The head sits 0.9 units ahead, just past the front of the 1.5-unit capsule, which spans
        // z -0.75..0.75.
        var head = Child("Head", go, new Vector3(0, 0, 0.9f));
        head.tag = "Player";
        var reach = head.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 1.5f;
        // These match the tags set in this file: food models Foods, human skin Human, the snack
        // pack FoodsPack, spider and mouse Biology.
        head.AddComponent<ContactTargetByTarget>().checkTag = new[] { "Foods", "Human", "FoodsPack", "Biology" };
        var body = Child("Body", go, Vector3.zero);
        var effect = Child("AttackEffect", go, new Vector3(0, 0, 1));
        effect.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Idle");
        var toxic = Child("ToxicEffect", go, Vector3.zero);
        // The poison effect loops, starts off and is handed over as toxicEffectPre.
        toxic.AddComponent<ParticleSystem>().loop = true;
        toxic.SetActive(false);

        var rb = go.AddComponent<Rigidbody>();
        var shape = go.AddComponent<CapsuleCollider>();
        shape.height = 1.5f;
        // Along z, the player's facing, 1.5 units long: 3 cm for the cockroach.
        shape.direction = 2;
        var pm = go.AddComponent<PlayerManager>();
        var pc = go.AddComponent<PlayerController>();
        go.AddComponent<AudioSource>();
        pm.head = head;
        pm.body = body;
        pm.toxicEffectPre = toxic;
        // Private fields, written by reflection.
        Set(pm, "attackEffectAnima", effect.GetComponent<Animator>());
        Set(pm, "FBX", fbx);
        pc.playerRigidbody = rb;
        pc.head = head;

        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        var rig = new GameObject("FreeLook");
        var freeLook = rig.AddComponent<CinemachineFreeLook>();
        freeLook.Follow = freeLook.LookAt = go.transform;
        // Each orbit is height, then radius, scaled with the player; with the cockroach's 0.02 the
        // top is 0.24 high at 0.12, the middle 0.12 at 0.2, and the bottom 0.02 at 0.16.
        freeLook.m_Orbits = new[] { new CinemachineFreeLook.Orbit(scale * 12, scale * 6), new CinemachineFreeLook.Orbit(scale * 6, scale * 10), new CinemachineFreeLook.Orbit(scale, scale * 8) };
        // MobileVisionInput and PlayerManager get the same rig.
        rig.AddComponent<MobileVisionInput>().cinemachineFreeLook = freeLook;
        pm.cinemachineFreeLook = freeLook;
        return pm;
    }

    /// <summary>The cockroach, two centimetres long, under the table facing north (+z).</summary>
    static PlayerManager Cockroach()
    {
        // y 0.01 sets it just above the floor's top at 0; z 0.75 lies inside the table's span of z
        // 0.6..1.4.
        var pm = Player(new Vector3(0, 0.01f, 0.75f), 0.02f, "Cockroach");
        var pc = pm.GetComponent<PlayerController>();
        pc.grip = 2;
        pc.jumpForwardF = 5;
        pc.jumpUpF = 20;
        pc.checkDis = 0.03f;
        return pm;
    }

    // ---- mode 1's food and creatures ----

    /// <summary>
    /// Round the player: bread ahead, cheese ahead-left, a poisoned cake on the right, a food pack behind on the left,
    /// a spider further under the table, a mouse in the kitchen; the apple on the table is returned (the guide's target).
    /// </summary>
    static GameObject Mode1Things(GameManager gm)
    {
        // Made before the bread so it can be passed in as the half model; bread gets no finish
        // model.
        var half = ModelPre("BreadHalf", 0.03f, "Foods");
        var breadPre = FoodPre("Bread", 0.04f, 2, 4, 2, half, null);
        var bread = Live(breadPre, "Bread", new Vector3(0, 0, 0.85f));
        // The apple stands on the table's upper face, y 0.475, and is the object returned.
        var apple = Live(FoodPre("Apple", 0.05f, 4, 10, 5, ModelPre("AppleHalf", 0.04f, "Foods"), ModelPre("AppleCore", 0.02f, "Untagged")),
                         "Apple", new Vector3(0.25f, 0.475f, 1.2f));

        Live(FoodPre("Cheese", 0.04f, 3, 6, 3, ModelPre("CheeseHalf", 0.03f, "Foods"), ModelPre("CheeseRind", 0.02f, "Untagged")),
             "Cheese", new Vector3(-0.15f, 0, 0.9f));
        var cake = Live(FoodPre("Cake", 0.04f, 2, 2, 1, ModelPre("CakeHalf", 0.03f, "Foods"), null), "Cake", new Vector3(0.2f, 0, 0.75f));
        // The poison goes on the live cake only, not on its template, so later copies of that
        // template would not carry Toxic.
        var toxic = cake.AddComponent<Toxic>();
        toxic.hpAttack = 2;
        toxic.toxicTime = 10;

        var pack = new GameObject("Snack") { tag = "FoodsPack" };
        pack.transform.position = new Vector3(-0.2f, 0, 0.6f);
        var box = pack.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.025f, 0);
        // 8 by 5 by 6 cm, resting on the floor since its centre is half its height up.
        box.size = new Vector3(0.08f, 0.05f, 0.06f);
        // _hp is private and set to 4 through Set.
        Set(pack.AddComponent<DestructibleGoods>(), "_hp", 4);
        var chipsPre = FoodPre("Chips", 0.02f, 1, 2, 1, null, null);
        var chips = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Chips at x -0.215 and -0.185, both inside the pack's box, which spans x
            // -0.24..-0.16.
            var c = Live(chipsPre, "Chips" + (i + 1), new Vector3(-0.215f + 0.03f * i, 0.005f, 0.6f));
            c.transform.parent = pack.transform;
            // Child 0 of each chip is its Model, the first child FoodPre adds, so the pack holds
            // the Foods-tagged models rather than the roots.
            chips[i] = c.transform.GetChild(0).gameObject;
        }
        pack.AddComponent<FoodsPack>().food = chips;

        var spiderPre = Prefab("Spider");
        spiderPre.tag = "Biology";
        // A 5 mm ball with a Rigidbody; its eye is a child at its centre, set through Set.
        spiderPre.AddComponent<SphereCollider>().radius = 0.005f;
        spiderPre.AddComponent<Rigidbody>();
        Set(spiderPre.AddComponent<Spider>(), "eye", Child("Eye", spiderPre, Vector3.zero));
        spiderPre.AddComponent<Animator>().runtimeAnimatorController = CreatureClips();
        spiderPre.AddComponent<LookAtIK>();
        spiderPre.AddComponent<AudioSource>();
        // Spawned at z 1.3, under the table and further from the player.
        var spider = Live(spiderPre, "Spider", new Vector3(-0.4f, 0.005f, 1.3f));

        var mousePre = Prefab("Mouse");
        mousePre.tag = "Biology";
        var fur = mousePre.AddComponent<SphereCollider>();
        // Unlike the spider's, the mouse's sphere is a trigger, 3 cm in radius and raised 1.5 cm.
        fur.isTrigger = true;
        fur.center = new Vector3(0, 0.015f, 0);
        fur.radius = 0.03f;
        Set(mousePre.AddComponent<Mouse>(), "eye", Child("Eye", mousePre, new Vector3(0, 0.015f, 0.02f)));
        mousePre.AddComponent<Animator>().runtimeAnimatorController = CreatureClips();
        mousePre.AddComponent<NavMeshAgent>();
        mousePre.AddComponent<NavMeshAI>().loopPath = true;
        mousePre.AddComponent<LookAtIK>();
        mousePre.AddComponent<AudioSource>();
        var mouse = Live(mousePre, "Mouse", new Vector3(0, 0.01f, 4.6f));

        // Each rebirth list holds one entry, with times of 10, 30 and 20 for bread, mouse and
        // spider.
        gm.foodRebirths = new[] { Rebirth("Bread", bread, breadPre, 10) };
        gm.mouseRebirths = new[] { Rebirth("Mouse", mouse, mousePre, 30) };
        gm.spiderRebirths = new[] { Rebirth("Spider", spider, spiderPre, 20) };
        return apple;
    }

    /// <summary>
    /// A new controller on each call, so spider and mouse never share one.
    /// </summary>
    static RuntimeAnimatorController CreatureClips() => new RuntimeAnimatorController("Move")
    {
        lengths = { ["Attack"] = 0.6f, ["BeAttack"] = 0.4f },
        next = { ["Attack"] = "Move", ["BeAttack"] = "Move" },
    };

    /// <summary>A food prefab: Foods, child 0 the model with its collider tagged Foods, and the eat effect.</summary>
    static GameObject FoodPre(string name, float size, float eatTime, int responseVal, int addHpUpperLimit, GameObject half, GameObject finish)
    {
        var food = Prefab(name);
        var foods = food.AddComponent<Foods>();
        foods.eatTime = eatTime;
        foods.responseVal = responseVal;
        foods.addHpUpperLimit = addHpUpperLimit;
        foods.beenEatenPre = half;
        foods.finishPre = finish;
        var model = Child("Model", food, Vector3.zero);
        model.tag = "Foods";
        var shape = model.AddComponent<BoxCollider>();
        // A box size wide and size / 2 tall, centred at size / 4, sits on the object's origin: for
        // the 0.04 bread it spans y 0..0.02.
        shape.center = new Vector3(0, size / 4, 0);
        shape.size = new Vector3(size, size / 2, size);
        // EatEffect is added after Model, so Model stays child 0.
        foods.eatEffect = Child("EatEffect", food, Vector3.zero);
        foods.eatEffect.AddComponent<ParticleSystem>();
        return food;
    }

    static GameObject ModelPre(string name, float size, string tag)
    {
        var model = Prefab(name);
        model.tag = tag;
        var shape = model.AddComponent<BoxCollider>();
        shape.center = new Vector3(0, size / 4, 0);
        shape.size = new Vector3(size, size / 2, size);
        return model;
    }

    /// <summary>
    /// Records the live copy, its template and a new point named name + Rebirth at the copy's
    /// current position.
    /// </summary>
    static GameManager.FoodRebirth Rebirth(string name, GameObject live, GameObject pre, float time) => new GameManager.FoodRebirth
    {
        name = name,
        foodsPos = new[] { new GameManager.FoodsPos { transform = Point(name + "Rebirth", null, live.transform.position), foodsPre = pre, foods = live, time = time } },
    };

    // ---- the HUD and its panels ----

    static void Hud(int mode, AdsManager ads)
    {
        // The RectTransform is given at creation, as it is for every UI child below.
        var canvas = new GameObject("GamePlayUIManager", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<AudioSource>();
        var ui = canvas.AddComponent<GamePlayUIManager>();

        var play = ui.gamePlayUI = UI("gamePlayUI", canvas);
        var hud = play.AddComponent<GamePlayUI>();
        play.AddComponent<AudioSource>();
        UI("Joystick", play).AddComponent<Image>();
        hud.pauseButton = Button("pauseButton", play);
        var hp = UI("hpAnima", play);
        // hpAnima rests in Idle; its hit and found clips last 0.5 s and 1 s and return to Idle.
        hud.hpAnima = Clips(hp, "Idle", ("UIHpBeAttack", 0.5f, "Idle"), ("UIHpBeFind", 1, "Idle"));
        hud.hpImg = UI("hpImg", hp).AddComponent<Image>();
        hud.hpNumText = Label("hpNumText", hp, "");
        hud.eatSlider = UI("eatSlider", play);
        hud.eatSlider.AddComponent<Slider>();
        // The pursued overlay starts hidden.
        hud.pursuedPlane = UI("pursuedPlane", play, false);
        hud.pursuedPlane.AddComponent<Image>();
        var tips = UI("tipsAnima", play);
        // No next state is recorded for UIShowTips, nor for UIShowTimer below.
        hud.tipsAnima = Clips(tips, "UIShowTips", ("UIShowTips", 1.5f, null));
        hud.tipsText = Label("tipsText", tips, "");
        hud.showTimerButton = Button("showTimerButton", play);
        var clock = UI("timer", play);
        hud.timer = Clips(clock, "UIShowTimer", ("UIShowTimer", 3, null));
        clock.AddComponent<Timer>();
        UI("minuteHand", clock).AddComponent<Image>();
        UI("hourHand", clock).AddComponent<Image>();
        // Mode 1 gets the eat, attack, jump and retry controls and two find images; mode 2's
        // controls come from Mode2Hud.
        if (mode == 1)
        {
            hud.eatButton = Button("eatButton", play);
            hud.eatButton.gameObject.AddComponent<OnButtonPressed>();
            hud.attackButton = Button("attackButton", play);
            hud.jumpButton = Button("jumpButton", play);
            hud.restryButton = Button("restryButton", play);
            // The lock button is a child of the retry button; tapping it asks AdsManager for the
            // UnlockRestoyButton reward.
            hud.lockRestoyButton = Button("lockRestoyButton", hud.restryButton.gameObject);
            hud.lockRestoyButton.onClick.AddListener(() => ads.WatchVideoAdGetProp("UnlockRestoyButton"));
            hud.findValueImg = new[] { UI("findValueImg0", play).AddComponent<Image>(), UI("findValueImg1", play).AddComponent<Image>() };
        }
        else Mode2Hud(hud, play);

        // The pause, win, lose and loading panels start hidden.
        var pause = ui.gamePauseUI = UI("gamePauseUI", canvas, false);
        var pauseUI = pause.AddComponent<GamePauseUI>();
        Clips(pause, "UIPauseButton", ("UIPauseButton", 0.5f, null));
        pauseUI.resumeButton = Button("resumeButton", pause, "Resume");
        pauseUI.saveGameButton = Button("saveGameButton", pause, "Save");
        pauseUI.mainMenuButton = Button("mainMenuButton", pause, "Main menu");
        // The pause panel gets both modes' tips; the loading screen below gets only this mode's.
        pauseUI.tipsAsset = Assets.Tips;

        ui.gameWinUI = UI("gameWinUI", canvas, false);
        Label("gameWinText", ui.gameWinUI, "You win!");
        Button("GameWinContinue", ui.gameWinUI, "Continue").onClick.AddListener(ui.GameWinContinue);
        ui.gameLoseUI = UI("gameLoseUI", canvas, false);
        Label("gameLoseText", ui.gameLoseUI, "You lose");
        Button("GameLoseContinue", ui.gameLoseUI, "Continue").onClick.AddListener(ui.GameLoseContinue);

        // The loading screen back to the menu, as the menu's: its tips, the wait and loadOk to confirm.
        var load = ui.loadSceneUI = UI("loadSceneUI", canvas, false);
        var loadUI = load.AddComponent<LoadSceneUI>();
        loadUI.tipsText = Label("tipsText", load, "");
        // Mode 1 reads entry 0, mode 2 entry 1.
        loadUI.asset = Assets.Tips[mode - 1];
        var async = load.AddComponent<AsyncLoadScene>();
        var ok = Button("loadOk", load, "Tap to continue");
        ok.onClick.AddListener(async.Confirm);
        // The loading label, the confirm button and a 2 s delay go into AsyncLoadScene's private
        // fields.
        Set(async, "loading", Label("loading", load, "Loading...").gameObject);
        Set(async, "loadOk", ok.gameObject);
        Set(async, "delayTime", 2f);

        // Only mode 2 has the evolution panel, and it is built active.
        if (mode == 2) ui.upLevelUI = UpLevelPanel(canvas, ads);
    }

    /// <summary>An Animator playing first the given state; each clip (name, length, state it hands back to).</summary>
    static Animator Clips(GameObject go, string first, params (string name, float length, string next)[] clips)
    {
        // Clips whose next is null get a length but no next state.
        var controller = new RuntimeAnimatorController(first);
        foreach (var (name, length, next) in clips)
        {
            controller.lengths[name] = length;
            if (next != null) controller.next[name] = next;
        }
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    // ---- making objects ----

    static GameObject Child(string name, GameObject parent, Vector3 local)
    {
        var go = new GameObject(name);
        // With no parent the object is a root, so local is its world position; SetParent with
        // false keeps the local values relative to the new parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        return go;
    }

    static Transform Point(string name, GameObject parent, Vector3 at) => Child(name, parent, at).transform;

    static BoxCollider Box(string name, GameObject parent, Vector3 at, Vector3 size)
    {
        var box = Child(name, parent, at).AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static void Path(string name, params Vector3[] points)
    {
        var path = new GameObject(name);
        // Waypoints are named name plus an index from 0, such as ManPath0..ManPath3, in the order
        // given; no points leave an empty parent.
        for (int i = 0; i < points.Length; i++) Point(name + i, path, points[i]);
    }

    static GameObject Prefab(string name) => Child(name, prefabs, Vector3.zero);

    /// <summary>A live copy of a prefab in the scene.</summary>
    static GameObject Live(GameObject prefab, string name, Vector3 at)
    {
        // Copies at a world position with no rotation, then renames the copy so the live object
        // carries the given name.
        var go = Object.Instantiate(prefab, at, Quaternion.identity);
        go.name = name;
        return go;
    }

    /// <summary>
    /// parent must not be null here, unlike in Child.
    /// </summary>
    internal static GameObject UI(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    internal static Button Button(string name, GameObject parent, string label = null)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        // The caption child is named name + Text and is added before the Button component.
        if (label != null) Label(name + "Text", go, label);
        return go.AddComponent<Button>();
    }

    internal static Text Label(string name, GameObject parent, string text)
    {
        var label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A private [SerializeField] field, as the scene file sets it.</summary>
    internal static void Set(object target, string field, object value)
    {
        // GetField on a derived type does not return a base class's private fields, so each type
        // in the chain is searched with DeclaredOnly until the field is found; Set(pm, "FBX", fbx)
        // works this way.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // Reached only when no type in the chain declares the field; a value of the wrong type
        // fails in SetValue instead.
        throw new System.MissingFieldException(target.GetType().Name, field);
    }
}

/// <summary>
/// The engine's part for a human's weapon: the attack clip with its IK (FBIKBoxing) that carries the weapon to the
/// target, since no model moves here. While the weapon is in use as a trigger, it reaches for the player within reach
/// of its human every second and draws back, so each blow enters the player's collider anew.
/// </summary>
public class Strike : MonoBehaviour
{
    /// <summary>
    /// The distance in metres from the weapon's topmost parent to the player within which it
    /// lunges.
    /// </summary>
    public float reach = 1.2f;
    /// <summary>
    /// The local position before the lunge, restored afterwards so the weapon returns relative to
    /// its parent even if the holder moved.
    /// </summary>
    Vector3 rest;
    bool striking;
    float timer;

    void Update()
    {
        // One timer serves both phases, 0.8 s of waiting and 0.2 s at the player, so blows come at
        // most once per second.
        timer += Time.deltaTime;
        if (striking)
        {
            if (timer < 0.2f) return;
            transform.localPosition = rest;
            striking = false;
            timer = 0;
            return;
        }
        var player = PlayerManager.instance;
        // The wait keeps counting while any check fails, so a weapon that has idled strikes as
        // soon as all of them hold: 0.8 s waited, in use, a trigger, and a player present.
        if (timer < 0.8f || !GetComponent<IHumanWeapon>().use || !GetComponent<Collider>().isTrigger || player == null) return;
        // For a hand, transform.root is the human's root object, so the 1.2 m is measured from the
        // human.
        if ((player.transform.position - transform.root.position).magnitude > reach) return;
        rest = transform.localPosition;
        transform.position = player.transform.position;
        striking = true;
        timer = 0;
    }
}
