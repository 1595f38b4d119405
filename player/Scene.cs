/*
 * The host's part of the game: what the engine's scene loader and input system do in Unity.
 * It builds the scene in code from the game's own classes, on a 640 x 1136 screen, fills the
 * fields that the scene sets, binds the panel and box buttons, runs the frames, hands taps to the
 * buttons and prints what is on screen. The art is blank placeholder sprites named for what they
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's whole scene from the game's own components and drives it. Run and Screen share
/// the meanwhile map: Run fills it after every frame, and Screen reads it and then empties it.
/// </summary>
public class Scene
{
    /// <summary>
    /// Run turns seconds into whole frames at this rate, and Seconds turns the frame count back.
    /// For example, wait 0.5 runs 30 frames of 1/60 s each.
    /// </summary>
    public const int FramesPerSecond = 60;

    public readonly GameMgr game;
    /// <summary>
    /// Root of every UI object. Children place themselves by localPosition, measured from the
    /// screen centre, and Run copies game.scaleValue onto its scale every frame.
    /// </summary>
    readonly Transform canvas;
    /// <summary>
    /// Every object made through Make, in creation order. Visible and Screen look only at these, so
    /// objects made with new GameObject directly are never printed.
    /// </summary>
    readonly List<GameObject> ui = new List<GameObject>();
    /// <summary>
    /// Filled by MakeButton. Button(name) returns the first entry whose btnName matches.
    /// </summary>
    readonly List<BtnMgr> buttons = new List<BtnMgr>();
    /// <summary>
    /// Box and panel buttons are pressed through this map rather than through a BtnMgr: box i calls
    /// game.pushActive(i) and panel i calls game.pushBtn(i).
    /// </summary>
    readonly Dictionary<Button, Action> clicks = new Dictionary<Button, Action>();
    /// <summary>
    /// The latest description of each object seen visible during Run. Screen lists the ones that
    /// are no longer visible, then clears the map.
    /// </summary>
    readonly Dictionary<GameObject, string> meanwhile = new Dictionary<GameObject, string>();
    /// <summary>
    /// Total frames run since this scene was built. Seconds is derived from it.
    /// </summary>
    int frames;

    public Scene()
    {
        // Clears objects, coroutines and tweens left by an earlier Scene, so they don't run in
        // this scene's frames.
        Engine.Reset();
        canvas = new GameObject("canvas", typeof(RectTransform)).transform;
        // Puts the canvas's origin at the screen centre, so a child at local (0, 500) sits 500
        // units (times the canvas scale) above the centre.
        canvas.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        // The game's Start runs only on the first Engine.Step, so every field assigned below is in
        // place before the game reads it.
        game = new GameObject("game").AddComponent<GameMgr>();

        // Each sprite is blank and carries only a name, which is what Describe prints for an image
        // showing it.
        game.boxSps = Sprites("box_num", "box_operator", "box_equal", "box_fixed", "box_setting_operator", "box_setting_sound");
        game.targetBoxSps = Sprites("box_target_off", "box_target_on");
        game.soundSps = Sprites("sound_on", "sound_off");
        game.titleLogoSps = Sprites("logo_ja", "logo_en");
        string[] descs = { "max", "level", "operators", "howto", "first_game", "first_setting" };
        // Builds the Japanese and English description arrays from the same list, so index k names
        // the same page in both.
        game.descSpsJp = Sprites(descs.Select(d => "desc_" + d + "_ja").ToArray());
        game.descSpsElse = Sprites(descs.Select(d => "desc_" + d + "_en").ToArray());
        game.descBgSpJp = Sprites("desc_bg_ja")[0];
        game.descBgSpEn = Sprites("desc_bg_en")[0];
        game.tweetMessSps = Sprites("tweet_message_ja", "tweet_message_en");
        game.tweetIconSps = Sprites("tweet_icon_ja", "tweet_icon_en");

        // Four digit texts at x = -90, -30, 30 and 90 from the centre, all at y = 500.
        game.stageNoTexts = Enumerable.Range(0, 4).Select(i => MakeText("clear_digit" + i, canvas, -90 + 60 * i, 500, "0")).ToArray();
        game.laneUpImg1 = MakeImage("lane_up1", canvas, 0, Const.LANE_UP_HEIGHT, "lane");
        game.laneUpImg2 = MakeImage("lane_up2", canvas, 0, Const.LANE_UP_HEIGHT, "lane");
        game.laneUpImg3 = MakeImage("lane_up3", canvas, 0, Const.LANE_UP_HEIGHT, "lane");
        game.laneDownImg1 = MakeImage("lane_down1", canvas, 0, Const.LANE_DOWN_HEIGHT, "lane");
        game.laneDownImg2 = MakeImage("lane_down2", canvas, 0, Const.LANE_DOWN_HEIGHT, "lane");
        game.laneDownImg3 = MakeImage("lane_down3", canvas, 0, Const.LANE_DOWN_HEIGHT, "lane");
        game.laneDownImg1Sub = MakeImage("lane_message", canvas, 0, Const.LANE_DOWN_HEIGHT, "lane");
        // Made a child of the message lane, so hiding that lane on the next line hides this text
        // too, through activeInHierarchy.
        game.incorrectText = MakeText("incorrect", game.laneDownImg1Sub.transform, 0, 0, "");
        game.laneDownImg1Sub.gameObject.SetActive(false);

        // Parent of START, HOWTO and PRIVACY. When the game deactivates initObj, all three fail
        // Reachable and taps on them print "not on screen".
        Transform title = Make("title", canvas, 0, 0).transform;
        game.initObj = title.gameObject;
        game.logoImg = MakeImage("logo", title, 0, 250, "logo_en");
        MakeButton("START", title, 0, 0);
        MakeButton("HOWTO", title, 0, -150);
        MakeButton("PRIVACY", title, 0, -300);

        // Boxes and their arms; a panel in a box sits at the box's local place in the panel layer.
        Transform arms = Make("arms", canvas, 0, 0).transform;
        game.armParentObj = arms.gameObject;
        game.boxImgs = new Image[10];
        game.boxBtns = new Button[10];
        game.boxHintTexts = new Text[10];
        game.boxHintFrameImgs = new Image[10];
        game.armMgrArray = new ArmMgr[10];
        for (int i = 0; i < 10; i++)
        {
            // A copy is made per iteration because the lambdas below would otherwise all share i
            // and see its final value, 10.
            int index = i;
            // Spaces the boxes 60 apart: box 0 at x = -270 and box 9 at x = 270.
            float x = -270 + 60 * i;
            game.boxImgs[i] = MakeImage("box" + i, arms, x, 60, "box_target_off");
            // The button is a child at the box's centre, so it moves and hides with the box.
            game.boxBtns[i] = Make("box" + i + "_button", game.boxImgs[i].transform, 0, 0).AddComponent<Button>();
            clicks[game.boxBtns[i]] = () => game.pushActive(index);
            game.boxHintFrameImgs[i] = MakeImage("box" + i + "_hint_frame", game.boxImgs[i].transform, 0, 0, "hint_frame");
            game.boxHintTexts[i] = MakeText("box" + i + "_hint", game.boxImgs[i].transform, 0, 0, "");

            Image armImg = MakeImage("arm" + i, arms, x, 235, "arm");
            ArmMgr arm = armImg.gameObject.AddComponent<ArmMgr>();
            arm.gameMgr = game;
            arm.armImg = armImg;
            arm.line = MakeImage("arm" + i + "_line", armImg.transform, 0, 0, "arm_line").gameObject.transform as RectTransform;
            // The line, cup and lamp are children of the arm image, so they follow it. The cup
            // hangs ARM_HEIGHT + 105 below the arm's origin.
            arm.kyubanImg = MakeImage("arm" + i + "_cup", armImg.transform, 0, -(Const.ARM_HEIGHT + 105f), "arm_cup");
            arm.lumpImg = MakeImage("arm" + i + "_lamp", armImg.transform, 0, 40, "arm_lamp");
            arm.armLength = 415;
            game.armMgrArray[i] = arm;
        }
        game.hintBtnMgr = MakeButton("HINT", arms, -200, -480);
        game.hintBtnMgr.btnOnSp = Sprites("hint_on")[0];
        game.hintBtnMgr.btnOffSp = Sprites("hint_off")[0];
        // The hint button starts on its off sprite, the same Sprite object as btnOffSp.
        game.hintBtnMgr.btnImg.sprite = game.hintBtnMgr.btnOffSp;
        MakeButton("SKIP", arms, 0, -480);
        MakeButton("SETTING", arms, 200, -480);

        Transform panels = Make("panels", canvas, 0, 0).transform;
        game.panelParentObj = panels.gameObject;
        game.panelMgrArray = new PanelMgr[10];
        game.backArmImgs = new Image[10];
        for (int i = 0; i < 10; i++)
        {
            int index = i;
            // Every panel starts at the layer's origin with the box_num sprite, and the back arms
            // start hidden.
            Image panelImg = MakeImage("panel" + i, panels, 0, 0, "box_num");
            PanelMgr panel = panelImg.gameObject.AddComponent<PanelMgr>();
            panel.panelImg = panelImg;
            panel.panelBtn = Make("panel" + i + "_button", panelImg.transform, 0, 0).AddComponent<Button>();
            clicks[panel.panelBtn] = () => game.pushBtn(index);
            panel.panelText = MakeText("panel" + i + "_text", panelImg.transform, 0, 0, "");
            game.panelMgrArray[i] = panel;
            game.backArmImgs[i] = MakeImage("back_arm" + i, panels, 0, 0, "back_arm");
            game.backArmImgs[i].gameObject.SetActive(false);
        }

        Transform setting = Make("settings", canvas, 0, 0).transform;
        game.settingLayer = setting.gameObject;
        game.sMaxDescText = MakeText("max_label", setting, -150, 330, "");
        MakeButton("SETTING_MAX_DESC", setting, 200, 330);
        // Passing a label gives the button a child text, and that text becomes the game's value
        // display.
        game.sMaxText = MakeButton("SETTING_MAX", setting, 0, 260, "max_value").subText;
        game.sStageLevelDescText = MakeText("level_label", setting, -150, 170, "");
        MakeButton("SETTING_STAGE_DESC", setting, 200, 170);
        game.sStageLevelText = MakeButton("SETTING_STAGE", setting, 0, 100, "level_value").subText;
        game.sKigoDescText = MakeText("operator_label", setting, -150, 10, "");
        MakeButton("SETTING_KIGO_DESC", setting, 200, 10);
        // The four operator buttons sit at x = -180, -60, 60 and 180.
        game.sKigoImgs = new[] { "PLUS", "MINUS", "MULTI", "DIV" }
            .Select((k, i) => MakeButton("SETTING_KIGO_" + k, setting, -180 + 120 * i, -60).btnImg).ToArray();
        game.sBgmImg = MakeButton("SETTING_BGM", setting, -120, -200).btnImg;
        game.sBgmIconImg = MakeImage("bgm_icon", game.sBgmImg.transform, 0, 0, "sound_on");
        game.sSeImg = MakeButton("SETTING_SE", setting, 120, -200).btnImg;
        game.sSeIconImg = MakeImage("se_icon", game.sSeImg.transform, 0, 0, "sound_on");
        MakeButton("SETTING_APP", setting, -200, -340);
        MakeButton("SETTING_REFRESH", setting, 0, -340);
        MakeButton("SETTING_BACK", setting, 200, -340);

        game.resBgImg = MakeImage("result", canvas, 0, -400, "result_bg");
        MakeButton("RES_NEXT", game.resBgImg.transform, -200, 0);
        MakeButton("RES_TWEET", game.resBgImg.transform, 0, 0);
        MakeButton("RES_REVIEW", game.resBgImg.transform, 200, 0);
        game.correctImg = MakeImage("correct", canvas, 0, 300, "correct");

        game.descObj = Make("desc", canvas, 0, 0);
        game.descBgImg = MakeImage("desc_bg", game.descObj.transform, 0, 0, "desc_bg_en");
        game.descImg = MakeImage("desc_picture", game.descBgImg.transform, 0, 50, "desc_howto_en");
        BtnMgr close = MakeButton("DESC_CLOSE", game.descBgImg.transform, 0, -350);
        // DESC_CLOSE carries both a BtnMgr and a Button. Tap lets this one name through while the
        // description is open.
        game.descBtn = close.gameObject.AddComponent<Button>();
        game.descObj.SetActive(false);

        game.blockImg = MakeImage("block", canvas, 0, 0, "block");
        // Alpha 0 keeps the block out of Describe. Reachable still refuses every tap whenever its
        // object is active, whatever its colour.
        game.blockImg.color = new Color(0, 0, 0, 0);
        game.touchEffectObj = MakeImage("touch_ring", canvas, 0, 0, "touch_ring");
        // The touch ring starts fully transparent and at zero scale.
        game.touchEffectObj.color = new Color(1, 1, 1, 0);
        game.touchEffectObj.transform.localScale = Vector3.zero;

        // The picture for sharing lies outside the canvas, in front of its own camera.
        game.twCam = new GameObject("tweet_camera").AddComponent<Camera>();
        game.twCapMgr = game.twCam.gameObject.AddComponent<testCaptcha>();
        // Sets testCaptcha's non-public instance field "cam" by reflection. If no such field
        // exists, GetField returns null and this line throws.
        typeof(testCaptcha).GetField("cam", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game.twCapMgr, game.twCam);
        game.twMessSR = new GameObject("tweet_message").AddComponent<SpriteRenderer>();
        game.twIconSR = new GameObject("tweet_icon").AddComponent<SpriteRenderer>();
        game.twSpriteRenderers = new SpriteRenderer[10];
        game.twTextMeshs = new TextMesh[10];
        for (int i = 0; i < 10; i++)
        {
            game.twSpriteRenderers[i] = new GameObject("tweet_panel" + i).AddComponent<SpriteRenderer>();
            GameObject text = new GameObject("tweet_panel" + i + "_text");
            // Each text is attached under its panel renderer after creation. Its localPosition
            // stays at zero.
            text.transform.parent = game.twSpriteRenderers[i].transform;
            game.twTextMeshs[i] = text.AddComponent<TextMesh>();
        }

        // The sources stand in SoundMgr's index order, each with the clip of its sound.
        GameObject sound = new GameObject("sound");
        game.soundMgr = sound.AddComponent<SoundMgr>();
        string[] clips = { "bgm", "click", "button", "arm_move", "arm_catch", "back", "correct", "lane", "hint", "active", "incorrect" };
        game.soundMgr.acList = clips.Select(c => new AudioClip { name = c }).ToArray();
        foreach (AudioClip clip in game.soundMgr.acList)
        {
            // One AudioSource is added per clip, in acList order, so source k holds acList[k].
            sound.AddComponent<AudioSource>().clip = clip;
        }
    }

    public float Seconds => (float)frames / FramesPerSecond;

    public void Run(float seconds)
    {
        // Rounds to whole frames using Math.Round's round-half-to-even. For example, 0.01 s gives
        // 0.6, which rounds to 1 frame; 1/120 s gives 0.5, which rounds to 0. A negative time runs
        // nothing.
        for (int i = (int)Math.Round(seconds * FramesPerSecond); i > 0; i--)
        {
            Engine.Step(1f / FramesPerSecond);
            frames++;
            // Applied after the step, so positions checked by OnScreen and Screen reflect the
            // scale the game set during this frame.
            canvas.localScale = Vector3.one * game.scaleValue;
            foreach ((GameObject o, string value) in Visible())
            {
                // Overwrites the entry, so an object whose value changed several times keeps only
                // its last one.
                meanwhile[o] = value;
            }
        }
    }

    /// <summary>Presses and releases the button of that name, as a finger would.</summary>
    public void Tap(string name)
    {
        BtnMgr button = Button(name);
        if (button == null)
        {
            Console.WriteLine("tap " + name + ": no such button");
        }
        else if (Reachable(button.gameObject, "tap " + name, name == "DESC_CLOSE"))
        {
            // Down and up are sent back to back, with no frame run between them.
            button.OnPointerDown(new PointerEventData());
            button.OnPointerUp(new PointerEventData());
        }
    }

    public BtnMgr Button(string name)
    {
        return buttons.FirstOrDefault(b => b.btnName == name);
    }

    public void Panel(int n)
    {
        // An index outside the array becomes null, which Click reports as "no such button".
        Click(n < 0 || n >= game.panelMgrArray.Length ? null : game.panelMgrArray[n].panelBtn, "panel " + n);
    }

    public void Box(int n)
    {
        Click(n < 0 || n >= game.boxBtns.Length ? null : game.boxBtns[n], "box " + n);
    }

    public void Key(KeyCode key)
    {
        // The game sees the key during the frames of the next Run. Each Engine.Step ends with
        // Input.Clear.
        Input.PressKey(key);
    }

    void Click(Button button, string label)
    {
        if (button == null)
        {
            Console.WriteLine(label + ": no such button");
        }
        else if (Reachable(button.gameObject, label, false))
        {
            // Calls the game method directly, bypassing the Button component.
            clicks[button]();
        }
    }

    bool Reachable(GameObject target, string label, bool closesDescription)
    {
        // Checks the object's world position (its origin only) against the screen rectangle, edges
        // included.
        if (!target.activeInHierarchy || !OnScreen(target.transform.position))
        {
            Console.WriteLine(label + ": not on screen");
            return false;
        }
        // The block stops everything. An open description stops everything except a closing tap.
        if (game.blockImg.gameObject.activeInHierarchy || (game.descObj.activeSelf && !closesDescription))
        {
            Console.WriteLine(label + ": blocked");
            return false;
        }
        // Registers the press point with Input before the click or pointer events are sent.
        Input.Press(target.transform.position);
        return true;
    }

    /// <summary>
    /// The visible images and texts on screen, a line each, from top to bottom, after those that
    /// were shown since the last screen and are gone, such as a message or an effect.
    /// </summary>
    public string Screen()
    {
        // y grows upward, so descending y reads top to bottom. Rounding y lets objects at nearly
        // the same height fall back to left-to-right order.
        List<(GameObject o, string value)> now = Visible()
            .OrderByDescending(r => Math.Round(r.o.transform.position.y))
            .ThenBy(r => r.o.transform.position.x).ToList();
        // Objects recorded during Run that are not visible now. An object still visible is listed
        // only with its current value.
        List<string> gone = meanwhile.Where(m => !now.Any(n => n.o == m.Key)).Select(m => Row(m.Key, m.Value)).ToList();
        // Emptied here so the next screen lists only what appears after this one.
        meanwhile.Clear();
        string screen = $"--- screen at {Seconds:0.0} s ---\n" + string.Join("\n", now.Select(r => Row(r.o, r.value)));
        return gone.Count == 0 ? screen : "--- shown meanwhile ---\n" + string.Join("\n", gone) + "\n" + screen;
    }

    IEnumerable<(GameObject o, string value)> Visible()
    {
        // An object is listed when it is active in the hierarchy, its origin is on screen, and it
        // shows a visible image or text.
        return ui.Where(o => o.activeInHierarchy && OnScreen(o.transform.position))
            .Select(o => (o, value: Describe(o)))
            .Where(r => r.value != null);
    }

    static string Row(GameObject o, string value)
    {
        // Pads names to 22 columns so the values line up.
        return o.name.PadRight(22) + value;
    }

    static string Describe(GameObject o)
    {
        Image image = o.GetComponent<Image>();
        Text text = o.GetComponent<Text>();
        // An image takes precedence over a text on the same object. An image with no sprite gives
        // null, and Visible drops it.
        if (image != null && image.color.a > 0) return image.sprite?.name;
        if (text != null && text.color.a > 0) return "\"" + text.text + "\"";
        return null;
    }

    static bool OnScreen(Vector3 p)
    {
        return p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height;
    }

    static Sprite[] Sprites(params string[] names)
    {
        // Each call makes new Sprite objects, so two sprites with the same name are still
        // different objects.
        return names.Select(n => new Sprite { name = n }).ToArray();
    }

    GameObject Make(string name, Transform parent, float x, float y)
    {
        GameObject o = new GameObject(name, typeof(RectTransform));
        o.transform.parent = parent;
        // Set after the parent, because here the position is taken as local to that parent.
        o.transform.localPosition = new Vector2(x, y);
        ui.Add(o);
        return o;
    }

    Image MakeImage(string name, Transform parent, float x, float y, string sprite)
    {
        Image image = Make(name, parent, x, y).AddComponent<Image>();
        image.sprite = Sprites(sprite)[0];
        return image;
    }

    Text MakeText(string name, Transform parent, float x, float y, string value)
    {
        Text text = Make(name, parent, x, y).AddComponent<Text>();
        text.text = value;
        return text;
    }

    BtnMgr MakeButton(string name, Transform parent, float x, float y, string label = null)
    {
        // The sprite name is derived from the button name, for example SETTING_BACK →
        // button_setting_back.
        Image image = MakeImage(name, parent, x, y, "button_" + name.ToLowerInvariant());
        BtnMgr button = image.gameObject.AddComponent<BtnMgr>();
        button.gameMgr = game;
        button.btnName = name;
        button.btnImg = image;
        button.isEnable = true;
        // The label text sits at the button's centre and starts empty.
        if (label != null) button.subText = MakeText(label, image.transform, 0, 0, "");
        buttons.Add(button);
        return button;
    }
}
