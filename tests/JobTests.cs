/*
 * One test for each thing a player can do, played through the player's scene.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game through Play's helpers, acts as a player would, then checks Game's
/// objects, the saved preferences and Output. Output is where lines printed by the stubs appear,
/// such as "sound: " from AudioSource.Play and "open url: " from Application.OpenURL.
/// </summary>
public class JobTests : Play
{
    /// <summary>
    /// The clear counter read as one string of its digit texts, for example "0042" after a saved
    /// count of 42.
    /// </summary>
    string Digits => string.Concat(Game.stageNoTexts.Select(t => t.text));

    [Fact]
    public void LaunchShowsTheTitleSavedCountAdsMusicSettingsAndTheHowTo()
    {
        Launch();
        Assert.Equal(0, Game.initObj.transform.localPosition.x);
        // With no preferences saved the counter reads 0001, so a missing clear count shows as 1,
        // and ATrueEquationCountsAClear expects 0002 after one solve.
        Assert.Equal("0001", Digits);
        Assert.Contains("ad: banner loaded", Output);
        Assert.Contains("ad: interstitial loaded", Output);
        Assert.Contains("sound: bgm", Output);
        Assert.Equal(new[] { "9", "Level 1" }, new[] { Game.sMaxText.text, Game.sStageLevelText.text });
        // With nothing saved, the first two operator boxes are on (box_setting_operator) and the
        // last two are off (box_fixed). The taps in SettingsCycleAndKeepOneOperatorOn show the
        // order is plus, minus, times, divide.
        Assert.Equal("box_setting_operator box_setting_operator box_fixed box_fixed", string.Join(" ", Game.sKigoImgs.Select(i => i.sprite.name)));
        Assert.True(Game.descObj.activeSelf);
        Assert.Equal("desc_howto_en", Game.descImg.sprite.name);
        Assert.Equal("logo_en", Game.logoImg.sprite.name);
    }

    [Fact]
    public void LaunchAgainShowsWhatWasSavedAndNoHowTo()
    {
        // Saved levels count from zero: max level 2 picks the third of 9, 99 and 999, and stage
        // level 3 shows Level 4. A 1 in DATA_BGM turns the music off, while a 1 in DATA_HUGO_LEVEL
        // turns that operator on.
        Launch(("DATA_INIT_TITLE", 1), ("DATA_CLEAR_COUNT", 42), ("DATA_MAX_LEVEL", 2), ("DATA_STAGE_LEVEL", 3),
            ("DATA_BGM", 1), ("DATA_HUGO_LEVEL", "0,0,1,1"));
        Assert.Equal("0042", Digits);
        Assert.Equal(new[] { "999", "Level 4" }, new[] { Game.sMaxText.text, Game.sStageLevelText.text });
        Assert.Equal("box_fixed box_fixed box_setting_operator box_setting_operator", string.Join(" ", Game.sKigoImgs.Select(i => i.sprite.name)));
        Assert.Equal("sound_off", Game.sBgmIconImg.sprite.name);
        Assert.DoesNotContain("sound: bgm", Output);
        Assert.False(Game.descObj.activeSelf);
        Assert.False(Game.blockImg.gameObject.activeSelf);
    }

    [Fact]
    public void LaunchInJapaneseUsesTheJapaneseTextsAndPictures()
    {
        // The stub's Application.systemLanguage reads the two-letter name of CurrentUICulture, so
        // ja-JP selects Japanese.
        CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
        Launch();
        Assert.Equal("logo_ja", Game.logoImg.sprite.name);
        Assert.Equal("最大値", Game.sMaxDescText.text);
        Assert.Equal(new[] { "desc_howto_ja", "desc_bg_ja", "tweet_message_ja" },
            new[] { Game.descImg.sprite.name, Game.descBgImg.sprite.name, Game.twMessSR.sprite.name });
        Tap("DESC_CLOSE");
        Tap("PRIVACY");
        // Carriage returns are dropped so that the trailing \n pins where the URL ends: the
        // Japanese page has no -en suffix, unlike the English page checked further down.
        Assert.Contains("open url: http://app-maker.example/room/privacypolicy\n", Output.Replace("\r", ""));
    }

    [Fact]
    public void StartMakesAPuzzleWithAPanelForEachBoxAndOpensTheFirstGameDescription()
    {
        Launch(("DATA_INIT_TITLE", 1));
        Tap("START");
        // Once play begins, the title layer slides out to x = 700.
        Assert.Equal(700, Game.initObj.transform.localPosition.x);
        Assert.Equal(Boxes, Game.panelMgrArray.Count(p => p.gameObject.activeSelf));
        // Compared as sorted lists, the panel texts are the same multiset as the answer's symbols,
        // with one active panel for each box.
        Assert.Equal(Answer.OrderBy(a => a), Game.panelMgrArray.Take(Boxes).Select(p => p.panelText.text).OrderBy(a => a));
        Assert.Equal(1, Answer.Count(a => a == "="));
        int equal = System.Array.IndexOf(Answer, "=");
        // The single '=' starts fixed (box_fixed), lined up with its own box in the answer.
        Assert.Contains(Game.panelMgrArray, p => p.panelText.text == "=" && p.panelImg.sprite.name == "box_fixed"
            && p.transform.position.x == Game.boxImgs[equal].transform.position.x);
        Assert.Equal("desc_first_game_en", Game.descImg.sprite.name);
        Tap("DESC_CLOSE");
        // SKIP after closing the description deals a new puzzle without bringing the description
        // back.
        Tap("SKIP");
        Assert.False(Game.descObj.activeSelf);
    }

    [Fact]
    public void PickingAPanelPutsItInTheLitBoxAndLightsTheNext()
    {
        StartPuzzle(4, "1,0,0,0");
        int panel = LanePanels.First();
        scene.Panel(panel);
        // Running the scene lets the move finish before positions are compared.
        scene.Run(2);
        Assert.Equal(Game.boxImgs[0].transform.position, Game.panelMgrArray[panel].transform.position);
        Assert.True(Game.panelMgrArray[panel].isSel);
        // Filling box 0 moves the light on to box 1 and leaves box 0 dark.
        Assert.Equal(new[] { "box_target_off", "box_target_on" }, Game.boxImgs.Take(2).Select(b => b.sprite.name));
    }

    [Fact]
    public void ChoosingABoxLightsItAndItTakesTheNextPanel()
    {
        StartPuzzle(4, "1,0,0,0");
        // Choosing a box out of order lights that box instead, and the next panel picked goes
        // there rather than to box 0.
        scene.Box(2);
        scene.Run(1);
        Assert.Equal(new[] { "box_target_off", "box_target_off", "box_target_on" }, Game.boxImgs.Take(3).Select(b => b.sprite.name));
        int panel = LanePanels.First();
        scene.Panel(panel);
        scene.Run(2);
        Assert.Equal(Game.boxImgs[2].transform.position, Game.panelMgrArray[panel].transform.position);
    }

    [Fact]
    public void APanelInABoxGoesBackToTheLanesAndItsBoxLightsAgain()
    {
        StartPuzzle(4, "1,0,0,0");
        int panel = LanePanels.First();
        scene.Panel(panel);
        scene.Run(2);
        scene.Panel(panel);
        scene.Run(3);
        PanelMgr back = Game.panelMgrArray[panel];
        Assert.False(back.isSel);
        Assert.True(back.panelBtn.gameObject.activeSelf);
        // A returned panel lands on one of the two lane heights. Its box button reopens, and the
        // light goes back to box 0.
        Assert.Contains(back.transform.localPosition.y, new[] { Const.PANEL_UP_HEIGHT, Const.PANEL_DOWN_HEIGHT });
        Assert.Equal("box_target_on", Game.boxImgs[0].sprite.name);
        Assert.True(Game.boxBtns[0].gameObject.activeSelf);
    }

    [Fact]
    public void ATrueEquationCountsAClear()
    {
        StartPuzzle();
        Solve();
        // The count read as 1 becomes 2, both on screen and in the saved DATA_CLEAR_COUNT.
        Assert.Equal("0002", Digits);
        Assert.Equal(2, PlayerPrefs.GetInt("DATA_CLEAR_COUNT", 0));
        Assert.Contains("sound: correct", Output);
        // Under its "--- shown meanwhile ---" heading, the printed screen must hold a line of two
        // "correct" words separated by spaces.
        Assert.Matches("--- shown meanwhile ---(\n.*)*\ncorrect +correct\n", scene.Screen());
        Assert.True(Game.resBgImg.gameObject.activeSelf);
        Assert.Equal(0, Game.laneUpImg2.transform.localPosition.x);
    }

    [Fact]
    public void HintShowsTheNextBoxesUntilNoneIsLeft()
    {
        StartPuzzle();
        // open counts the boxes whose button is active, the ones the player fills; each HINT tap
        // reveals the hint of one of them.
        int open = Game.boxBtns.Take(Boxes).Count(b => b.gameObject.activeSelf);
        Tap("HINT");
        Assert.True(Game.boxHintTexts[0].gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
        for (int i = 1; i < open; i++) Tap("HINT");
        // After as many hints as open boxes, the button is disabled and keeps its hint_on picture.
        // The hint texts shown then match the open boxes exactly.
        Assert.False(Game.hintBtnMgr.isEnable);
        Assert.Equal("hint_on", Game.hintBtnMgr.btnImg.sprite.name);
        Assert.Equal(Enumerable.Range(0, Boxes).Select(b => Game.boxBtns[b].gameObject.activeSelf),
            Game.boxHintTexts.Take(Boxes).Select(t => t.gameObject.activeSelf));
        // One more tap on the disabled button leaves the play count at twice the number of open
        // boxes.
        Tap("HINT");
        Assert.Equal(2 * open, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
    }

    [Fact]
    public void SkipAndNextMakeANewPuzzle()
    {
        StartPuzzle(4, "1,0,0,0");
        scene.Panel(LanePanels.First());
        scene.Run(2);
        // SKIP with a panel already placed still deals a full new set, one lane panel for each
        // box.
        Tap("SKIP");
        Assert.Equal(Boxes, LanePanels.Count());
        Assert.Equal(5, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
        Solve();
        Tap("RES_NEXT");
        Assert.False(Game.resBgImg.gameObject.activeSelf);
        Assert.Equal(Boxes, LanePanels.Count());
        Assert.Equal(10, PlayerPrefs.GetInt("DATA_PLAY_COUNT", 0));
    }

    [Fact]
    public void DescriptionsOpenAndClose()
    {
        Launch(("DATA_INIT_TITLE", 1), ("DATA_INIT_GAME", 1), ("DATA_INIT_SETTING", 1));
        Tap("HOWTO");
        Assert.Equal("desc_howto_en", Game.descImg.sprite.name);
        Tap("START");
        // While a description is open, START does nothing and the helper reports the tap as
        // blocked.
        Assert.Contains("tap START: blocked", Output);
        Tap("DESC_CLOSE");
        Assert.False(Game.descObj.activeSelf);
        // The saved DATA_INIT_GAME and DATA_INIT_SETTING flags stop the first-game and
        // first-setting pictures, so each description button opens only the picture named after
        // it.
        Tap("START");
        Tap("SETTING");
        foreach ((string button, string picture) in new[] { ("MAX", "max"), ("STAGE", "level"), ("KIGO", "operators") })
        {
            Tap("SETTING_" + button + "_DESC");
            Assert.True(Game.descObj.activeSelf);
            Assert.Equal("desc_" + picture + "_en", Game.descImg.sprite.name);
            Tap("DESC_CLOSE");
            Assert.False(Game.descObj.activeSelf);
        }
    }

    [Fact]
    public void SettingsSlideInAndBackOut()
    {
        Launch(("DATA_INIT_TITLE", 1), ("DATA_INIT_GAME", 1));
        Tap("START");
        Tap("SETTING");
        // Settings slide in from x = -700 to 0 while the puzzle panels slide out to 700, and
        // SETTING_BACK swaps them back.
        Assert.Equal(0, Game.settingLayer.transform.localPosition.x);
        Assert.Equal(700, Game.panelParentObj.transform.localPosition.x);
        Assert.Equal("desc_first_setting_en", Game.descImg.sprite.name);
        Tap("DESC_CLOSE");
        Tap("SETTING_BACK");
        Assert.Equal(-700, Game.settingLayer.transform.localPosition.x);
        Assert.Equal(0, Game.panelParentObj.transform.localPosition.x);
        Tap("SETTING");
        // The first-setting picture shows only once, so opening settings again leaves the
        // description closed.
        Assert.False(Game.descObj.activeSelf);
    }

    [Fact]
    public void MusicAndSoundEffectsTurnOffAndOn()
    {
        StartPuzzle();
        Tap("SETTING");
        AudioSource music = Game.soundMgr.audioSources[SoundMgr.GAME_BGM];
        Tap("SETTING_SE");
        // For both sounds, 1 means off and 0 means on.
        Assert.Equal(1, PlayerPrefs.GetInt("DATA_SE", 0));
        Assert.Equal("sound_off", Game.sSeIconImg.sprite.name);
        Tap("SETTING_BGM");
        Assert.Equal(1, PlayerPrefs.GetInt("DATA_BGM", 0));
        Assert.False(music.isPlaying);
        Tap("SETTING_BGM");
        // The default passed differs from the value expected, so the check fails unless the key
        // was really written.
        Assert.Equal(0, PlayerPrefs.GetInt("DATA_BGM", 1));
        Assert.True(music.isPlaying);
        Tap("SETTING_SE");
        Assert.Equal(0, PlayerPrefs.GetInt("DATA_SE", 1));
    }

    [Fact]
    public void SettingsCycleAndKeepOneOperatorOn()
    {
        StartPuzzle();
        Tap("SETTING");
        string[] max = new[] { 1, 2, 3 }.Select(_ => { Tap("SETTING_MAX", 0); return Game.sMaxText.text; }).ToArray();
        // The max setting cycles 9, 99, 999 and then wraps back to 9.
        Assert.Equal(new[] { "99", "999", "9" }, max);
        string[] levels = Enumerable.Range(0, 5).Select(_ => { Tap("SETTING_STAGE", 0); return Game.sStageLevelText.text; }).ToArray();
        Assert.Equal(new[] { "Level 2", "Level 3", "Level 4", "Level 5", "Level 1" }, levels);
        // Starting from plus and minus on (1,1,0,0), turning divide on and then plus and minus off
        // gives 0,0,0,1. Turning divide off after that would leave no operator, so that tap is
        // refused and its box keeps the on picture.
        Tap("SETTING_KIGO_DIV", 0);
        Tap("SETTING_KIGO_PLUS", 0);
        Tap("SETTING_KIGO_MINUS", 0);
        Assert.Equal("0,0,0,1", PlayerPrefs.GetString("DATA_HUGO_LEVEL", ""));
        Tap("SETTING_KIGO_DIV", 0);
        Assert.Equal("0,0,0,1", PlayerPrefs.GetString("DATA_HUGO_LEVEL", ""));
        Assert.Equal("box_setting_operator", Game.sKigoImgs[3].sprite.name);
        // Once times is on, divide may go off: 0,0,1,1 becomes 0,0,1,0.
        Tap("SETTING_KIGO_MULTI", 0);
        Tap("SETTING_KIGO_DIV", 0);
        Assert.Equal("0,0,1,0", PlayerPrefs.GetString("DATA_HUGO_LEVEL", ""));
        // The three taps above left max back at 9 (level 0), so one more tap stores level 1.
        Tap("SETTING_MAX", 0);
        Assert.Equal(1, PlayerPrefs.GetInt("DATA_MAX_LEVEL", 0));
    }

    [Fact]
    public void RefreshMakesAPuzzleUnderTheNewSettings()
    {
        StartPuzzle();
        Tap("SETTING");
        // These taps match those in SettingsCycleAndKeepOneOperatorOn and leave divide as the only
        // operator; four stage taps then move Level 1 to Level 5.
        foreach (string name in new[] { "SETTING_KIGO_DIV", "SETTING_KIGO_PLUS", "SETTING_KIGO_MINUS" }) Tap(name, 0);
        for (int i = 0; i < 4; i++) Tap("SETTING_STAGE", 0);
        Tap("SETTING_REFRESH");
        Assert.Equal(-700, Game.settingLayer.transform.localPosition.x);
        // Every operator in the new answer is ÷ and at least one is present, so the refresh used
        // the new operator setting; it also closed the settings layer.
        Assert.All(Answer.Where(a => !char.IsDigit(a[0]) && a != "="), a => Assert.Equal("÷", a));
        Assert.Contains("÷", Answer);
        Assert.Equal(Boxes, LanePanels.Count());
    }

    [Fact]
    public void TweetSharesTheMessageWithThePictureOfThePuzzle()
    {
        StartPuzzle();
        Solve();
        Tap("RES_TWEET");
        // The shared picture is written as calcfactory.png in the save folder. Its printed size
        // must match the file, and the file must begin with the PNG signature.
        string png = Path.Combine(saves, "calcfactory.png");
        Assert.Contains("share: Brain puzzle that you can play", Output);
        Assert.Contains("image: " + png + " (" + new FileInfo(png).Length + " bytes)", Output);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
        // Capturing the picture leaves no render texture active afterwards.
        Assert.Null(RenderTexture.active);
    }

    [Fact]
    public void ReviewPrivacyAndAppOpenTheirPages()
    {
        Launch(("DATA_INIT_TITLE", 1), ("DATA_INIT_GAME", 1), ("DATA_INIT_SETTING", 1));
        Tap("PRIVACY");
        Tap("START");
        Tap("SETTING");
        Tap("SETTING_APP");
        Tap("SETTING_BACK");
        Solve();
        Tap("RES_REVIEW");
        Assert.Contains("open url: http://app-maker.example/room/privacypolicy-en", Output);
        Assert.Contains("open url: http://app-maker.example/room\n", Output.Replace("\r", ""));
        Assert.Contains("open url: market://details?id=com.example.calcfactory", Output);
    }

    [Fact]
    public void EveryTapShowsARingThatGrowsAndFades()
    {
        Launch(("DATA_INIT_TITLE", 1));
        scene.Tap("HOWTO");
        scene.Run(0.3f);
        Transform ring = Game.touchEffectObj.transform;
        // 0.3 into its run, the ring sits on the tapped button, partly grown and partly faded. One
        // unit later it ends at 1.5 scale and zero alpha, compared to three decimals.
        Assert.Equal(scene.Button("HOWTO").transform.position, ring.position);
        Assert.InRange(ring.localScale.x, 0.5f, 1.49f);
        Assert.InRange(Game.touchEffectObj.color.a, 0.01f, 0.99f);
        scene.Run(1);
        Assert.Equal(1.5f, ring.localScale.x, 3);
        Assert.Equal(0, Game.touchEffectObj.color.a, 3);
    }

    [Fact]
    public void ButtonsLookPressedUntilReleasedAndIgnoreTouchesWhenDisabled()
    {
        Launch(("DATA_INIT_TITLE", 1));
        BtnMgr howTo = scene.Button("HOWTO");
        // Pressing tints the button with the on colour but acts only on release: the description
        // opens after OnPointerUp and a run of the scene.
        howTo.OnPointerDown(null);
        Assert.Equal(Const.ColorConverter(Const.COLOR_BTN_ON), howTo.btnImg.color);
        Assert.False(Game.descObj.activeSelf);
        howTo.OnPointerUp(null);
        Assert.Equal(Const.ColorConverter(Const.COLOR_BTN_OFF), howTo.btnImg.color);
        scene.Run(1);
        Assert.True(Game.descObj.activeSelf);
        BtnMgr hint = Game.hintBtnMgr;
        hint.OnPointerDown(null);
        Assert.Equal("hint_on", hint.btnImg.sprite.name);
        // A disabled button ignores the release, so the hint button keeps the hint_on picture it
        // took on press.
        hint.isEnable = false;
        hint.OnPointerUp(null);
        Assert.Equal("hint_on", hint.btnImg.sprite.name);
    }

    [Fact]
    public void ArmsFollowACarriedPanelAndGoBackToRest()
    {
        StartPuzzle(4, "1,0,0,0");
        int panel = LanePanels.First();
        ArmMgr arm = Game.armMgrArray[0];
        scene.Panel(panel);
        scene.Run(1.05f);
        // Mid-carry, the suction cup sits 35 above box 0, and the line spans from the arm to the
        // cup less 15.
        Vector3 cup = Game.boxImgs[0].transform.position + new Vector3(0, 35);
        Assert.Equal(cup, arm.kyubanImg.transform.position);
        Assert.Equal((arm.transform.position - cup).magnitude - 15, arm.line.sizeDelta.y, 2);
        scene.Run(1);
        scene.Panel(panel);
        scene.Run(3);
        // At rest, the line is 10 by 120 and the cup hangs at local y = -140.
        Assert.Equal(new Vector2(10, 120), arm.line.sizeDelta);
        Assert.Equal(-140, arm.kyubanImg.transform.localPosition.y, 3);
        scene.Panel(panel);
        // SKIP during a carry puts the cup straight back at its rest spot, without the scene being
        // run.
        Tap("SKIP");
        Assert.Equal(new Vector3(0, -140), arm.kyubanImg.transform.localPosition);
    }

    [Fact]
    public void MutedSoundsDoNotPlay()
    {
        // With effects and music both saved as off (1), neither launching nor a tap prints any
        // sound line.
        Launch(("DATA_INIT_TITLE", 1), ("DATA_SE", 1), ("DATA_BGM", 1));
        Tap("HOWTO");
        Assert.DoesNotContain("sound:", Output);
    }

    [Fact]
    public void KeyASavesTheCameraPictureInItsFolder()
    {
        Launch();
        // Key A saves exactly one PNG in an SS folder under the save path and leaves no render
        // texture active.
        scene.Key(KeyCode.A);
        scene.Run(1);
        byte[][] pictures = Directory.GetFiles(Path.Combine(saves, "SS"), "*.png").Select(File.ReadAllBytes).ToArray();
        Assert.Null(RenderTexture.active);
        Assert.Single(pictures);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, pictures[0].Take(4));
    }
}
