using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GameMode2's own parts: the mosquito with its five forms, the expert who calls on every third day, the HUD's
/// blood-sucking and flying controls and the evolution panel with its rewarded ads.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// The mosquito, a centimetre long, flying in the kitchen's doorway, more than 3 m from the household's routes, so
    /// that a first play's guide leads it to the bedroom; its forms in FBX order.
    /// </summary>
    static PlayerManager Mosquito()
    {
        var pm = Player(new Vector3(0, 1, 3.5f), 0.01f, "Mosquito0", "Mosquito1", "Mosquito2", "Mosquito3", "Mosquito4");
        pm.GetComponent<Rigidbody>().useGravity = false;
        pm.hp = pm.maxHp = 100;
        pm.smokingTime = 30;
        var bump = Prefab("Bump");
        bump.AddComponent<Bumps>();
        Set(pm, "smokingBumpsPre", bump);
        var pc = pm.GetComponent<PlayerController>();
        pc.forwardSpeed = 0.01f;
        pc.grip = 0.05f;
        Set(pc, "flySpeed", 0.01f);
        return pm;
    }

    /// <summary>The expert, out of the house (inactive) until GameManager calls it in; its weapon is the hand.</summary>
    static GameObject Expert()
    {
        var expert = Human<Expert>("Expert", new Vector3(0, 0, -3.5f), BloodType.Expert, 0.5f, -0.75f);
        expert.role.human = HumanData("ExpertData");
        expert.role.eye = expert.eye;
        expert.role.weapon = expert.hand;
        expert.hand.GetComponent<Collider>().isTrigger = true;
        expert.role.gameObject.SetActive(false);
        return expert.role.gameObject;
    }

    static void Mode2Hud(GamePlayUI hud, GameObject play)
    {
        hud.smokingButton = Button("smokingButton", play);
        hud.flyUpButton = Button("flyUpButton", play);
        hud.flyUpButton.gameObject.AddComponent<OnButtonPressed>();
        hud.flyDownButton = Button("flyDownButton", play);
        hud.flyDownButton.gameObject.AddComponent<OnButtonPressed>();
        hud.adsorbentSkinImg = Sprite.Blank("adsorbentSkinImg");
        hud.outSkinImg = Sprite.Blank("outSkinImg");
        hud.adsorbentButton = Button("adsorbentButton", play);
        hud.adsorbentButton.image.sprite = hud.adsorbentSkinImg;
        hud.openeUpLevelUIButton = Button("openeUpLevelUIButton", play);
        hud.heartRateImg = new Image[3];
        for (int i = 0; i < 3; i++) hud.heartRateImg[i] = UI("heartRateImg" + i, play, i == 0).AddComponent<Image>();
        // The blood counters in UpLevelUI's item order (girl, woman, man), each with its count as child 0.
        hud.beckoningItme = new Animator[3];
        for (int i = 0; i < 3; i++)
        {
            var item = UI("beckoningItme" + i, play);
            Label("count" + i, item, "0");
            hud.beckoningItme[i] = Clips(item, "Idle", ("Show", 1, "Idle"));
        }
    }

    /// <summary>
    /// The evolution panel: items girl, woman, man and expert (itmeButton0..3 and their counts itmes0..3), the three
    /// tracks (localLevelImg0..2, upLocalLevelTipsText0..2), upLevelButton, closeButton, and the rewarded ads AddHp and
    /// AddBlood with watchAdGetPropPlane showing the blood won.
    /// </summary>
    static GameObject UpLevelPanel(GameObject canvas, AdsManager ads)
    {
        var panel = UI("upLevelUI", canvas);
        var up = panel.AddComponent<UpLevelUI>();
        Clips(panel, "UIShowUpLevel", ("UIShowUpLevel", 0.5f, null));
        up.closeButton = Button("closeButton", panel);
        up.upLevelButton = Button("upLevelButton", panel);
        up.itmeButton = new Button[4];
        up.itmes = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            up.itmeButton[i] = Button("itmeButton" + i, panel);
            up.itmes[i] = Label("itmes" + i, panel, "0");
        }
        up.localLevelImg = new Image[3];
        up.upLocalLevelTipsText = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            up.localLevelImg[i] = UI("localLevelImg" + i, panel).AddComponent<Image>();
            up.upLocalLevelTipsText[i] = Label("upLocalLevelTipsText" + i, panel, "");
        }
        up.upLevelTipsAnima = Clips(UI("upLevelTipsAnima", panel), "Idle", ("UIShowUpLevelTips", 1, "Idle"));
        var plane = up.watchAdGetPropPlane = UI("watchAdGetPropPlane", panel, false);
        Clips(plane, "Show", ("Show", 2, null));
        plane.AddComponent<GetAddBlood>().texts = new[] { Label("addBlood0", plane, ""), Label("addBlood1", plane, ""), Label("addBlood2", plane, "") };
        Button("AddHp", panel).onClick.AddListener(() => ads.WatchVideoAdGetProp("AddHp"));
        Button("AddBlood", panel).onClick.AddListener(() => ads.WatchVideoAdGetProp("AddBlood"));
        return panel;
    }
}
