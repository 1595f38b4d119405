/*
 * Runs an arithmetic box puzzle. makeCalc builds a random equation within the chosen maximum and
 * operators and splits it into single-digit and symbol boxes; makeStage turns those boxes into
 * panels, fixes some in their slots according to the level and shuffles the rest into two rows of
 * lanes. panelAction lets the player send panels into slots with arms or pull them back, using
 * shared state: inputArray for slots, panelLaneIndexArray for lanes and inputIndex for the current
 * target slot. When every slot is filled, checkSum parses and evaluates the layout through
 * calcLeft. Coroutines slide lanes and layers between stages, settings and counters persist in
 * PlayerPrefs, a play counter triggers interstitial ads, and Capture renders each stage to a PNG
 * for sharing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using SocialConnector;
using GoogleMobileAds.Api;
using System.IO;
using System;

public class GameMgr : MonoBehaviour
{
    /// <summary>
    /// Seconds for each lane and layer slide; the coroutines wait on this same value (or half of
    /// it), so changing it keeps waits and tweens in step.
    /// </summary>
    float laneMoveTime = 1.2f;
    public SoundMgr soundMgr;

    /// <summary>
    /// Box background sprites, indexed by the Const.BOX_* values for number, symbol, equal, fixed
    /// and setting boxes.
    /// </summary>
    public Sprite[] boxSps;
    /// <summary>
    /// Slot frame sprites: index 0 for an ordinary slot, index 1 for the slot the active arm will
    /// fill next.
    /// </summary>
    public Sprite[] targetBoxSps;

    public GameObject initObj;
    public Image laneUpImg1;
    public Image laneUpImg2;
    public Image laneUpImg3;
    public Image laneDownImg1;
    public Image laneDownImg1Sub;
    public Image laneDownImg2;
    public Image laneDownImg3;

    public Text[] stageNoTexts;
    public BtnMgr hintBtnMgr;
    public GameObject descObj;
    public Image descBgImg;
    public Image descImg;
    public Button descBtn;
    public Sprite descBgSpJp;
    public Sprite descBgSpEn;
    public Sprite[] descSpsJp;
    public Sprite[] descSpsElse;
    /// <summary>
    /// Description sprites for the current language, copied in Start; openDescAnime reads indices 0
    /// to 5, so the source arrays need at least six entries. Its length is taken from descSpsJp in
    /// both language branches.
    /// </summary>
    private Sprite[] descSps;

    public GameObject settingLayer;
    public Image sBgmImg;
    public Image sBgmIconImg;
    public Image sSeImg;
    public Image sSeIconImg;
    public Text sMaxText;
    public Text sStageLevelText;
    public Image[] sKigoImgs;
    public Text incorrectText;
    public Image resBgImg;

    public Sprite[] soundSps;

    public Sprite[] titleLogoSps;
    public Image logoImg;
    public Text sMaxDescText;
    public Text sStageLevelDescText;
    public Text sKigoDescText;
    public string privacyUrlStr;

    /// <summary>
    /// Rebuilt in Start with seven messages; checkSum shows indices 0 to 5 for layout and decimal
    /// errors, and index 6 as a prefix followed by the computed left-hand value.
    /// </summary>
    public string[] alertStrArray;

    // twitter用
    public testCaptcha twCapMgr;
    /// <summary>
    /// Share-image sprites and texts, indexed by box position; makeStage writes one per box and
    /// hides the rest before Capture renders them through twCam.
    /// </summary>
    public SpriteRenderer[] twSpriteRenderers;
    public TextMesh[] twTextMeshs;
    public SpriteRenderer twMessSR;
    public SpriteRenderer twIconSR;
    /// <summary>
    /// Target texture for Capture, created at the start of each capture and destroyed at its end.
    /// </summary>
    private RenderTexture rt;
    private string tweetText;
    public Camera twCam;
    public Sprite[] tweetMessSps;
    public Sprite[] tweetIconSps;

    // 設定データ
    private int selMaxLevel;
    /// <summary>
    /// Difficulty 0 to 4, shown as Level 1 to 5; makeStage uses it to decide which boxes start
    /// fixed in their slots.
    /// </summary>
    private int selStageLevel;
    /// <summary>
    /// Four 0/1 flags for plus, minus, multiply and divide in that order; makeCalc only draws
    /// operators whose flag is 1, and the toggle handlers refuse to clear the last remaining 1.
    /// </summary>
    private int[] selHugoArray;

    // 共通
    private int clearCount;
    /// <summary>
    /// Weighted play count toward the next interstitial; addPlayCount adds to it, wraps it at
    /// Const.AD_COUNT_MAX and saves it. clearCount above is the stage number shown as four digits.
    /// </summary>
    private int playCount;

    // ゲーム
    public GameObject armParentObj;
    /// <summary>
    /// Arms, slot images, hint texts and slot buttons are indexed by slot; panels and back arms by
    /// panel number. makeStage walks armMgrArray and panelMgrArray by their own Length while
    /// indexing the box and share arrays with the same i, so those arrays need at least as many
    /// entries.
    /// </summary>
    public ArmMgr[] armMgrArray;
    public GameObject panelParentObj;
    public PanelMgr[] panelMgrArray;
    /// <summary>
    /// For each slot, the index of the panel placed in it, or -1 while the slot is empty.
    /// </summary>
    private int[] inputArray;
    /// <summary>
    /// Slot the next chosen panel goes to; -1 once every slot is filled.
    /// </summary>
    private int inputIndex;
    /// <summary>
    /// For each lane position, the index of the panel parked there, or -1 if free; positions 0 to 4
    /// form the upper row and 5 upward the lower row.
    /// </summary>
    private int[] panelLaneIndexArray;
    public Image[] boxImgs;
    public Text[] boxHintTexts;
    public Image[] boxHintFrameImgs;
    public Button[] boxBtns;
    public Image[] backArmImgs;
    /// <summary>
    /// Equation tokens from makeCalc: numbers at even indices, operator codes at odd indices,
    /// ending with the equal code and the answer.
    /// </summary>
    private List<int> calcList;

    public Image blockImg;

    /// <summary>
    /// Ratio between the 640 by 1136 layout and the screen, used to turn layout offsets into
    /// world-space distances when drawing arms.
    /// </summary>
    public float scaleValue;

    public bool isJapanese;

    /// <summary>
    /// First-run flags loaded from PlayerPrefs; 0 means the matching help panel has not been shown
    /// yet.
    /// </summary>
    public int stInitGame;
    public int stInitSetting;

    /// <summary>
    /// One entry per box: a digit 0 to 9 or a negative symbol code, in left-to-right order of the
    /// equation.
    /// </summary>
    private List<int> shikiList;
    /// <summary>
    /// Per box, 1 once the box is fixed or its hint is shown, 0 while the hint button can still
    /// reveal it.
    /// </summary>
    private int[] hintArray;

    public Image correctImg;

    // admob
    private InterstitialAd interstitial;
    /// <summary>
    /// Request used for the current interstitial load; replaced on every RequestInterstitial call.
    /// </summary>
    private AdRequest request;
    /// <summary>
    /// Set by HandleAdClosed so the next RequestInterstitial destroys the closed ad before making a
    /// new one.
    /// </summary>
    private bool is_close_interstitial = false;

    // 入力影
    public Image touchEffectObj;
    /// <summary>
    /// Current touch-ripple sequence, killed by Update when a new tap arrives while it is still
    /// playing.
    /// </summary>
    private Sequence tSeq;

    /// <summary>
    /// Creates a bottom banner and loads it once; the BannerView lives only in this local, so no
    /// other code here hides or destroys it.
    /// </summary>
    private void setAd() {
        string ad_unit_id_android = "YOUR_BANNER_AD_UNIT_ID";

        BannerView bv = new BannerView(ad_unit_id_android
                            , AdSize.Banner, AdPosition.Bottom);

        AdRequest ad = new AdRequest.Builder().Build();


        bv.LoadAd(ad);
    }

    /// <summary>
    /// Order matters: sound and ads come first, then language-dependent text and sprites, then
    /// saved settings drawn without saving, counters, off-screen parking of every layer and lane,
    /// and finally the title slide-in. makeStage is not called here; the first stage is built when
    /// START runs nextAnime.
    /// </summary>
    void Start()
    {
        setAd();
        soundMgr.initAction();
        soundMgr.playBGM();

        RequestInterstitial();

        shikiList = new List<int>();

        // Replaced with a fresh seven-slot array so both language branches can fill indices 0 to
        // 6.
        alertStrArray = new string[7];

        descSps = new Sprite[descSpsJp.Length];
        // Japanese systems get the Japanese logo, labels, descriptions, share image and messages;
        // every other language falls to the second branch.
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            isJapanese = true;

            logoImg.sprite = titleLogoSps[0];

            sMaxDescText.text = "最大値";
            sStageLevelDescText.text = "難易度";
            sKigoDescText.text = "使用記号";

            privacyUrlStr = "http://app-maker.example/room/privacypolicy";

            for (int i = 0; i < descSpsJp.Length; i++)
            {
                descSps[i] = descSpsJp[i];
            }
            descBgImg.sprite = descBgSpJp;

            // 画像
            twMessSR.sprite = tweetMessSps[0];
            twIconSR.sprite = tweetIconSps[0];
            // ツイートテキスト
            tweetText = "子どもから大人まで毎日頭の体操！無料スマホアプリ「計算工場」GooglePlay→https://links.example/calcfactory-ja #アプリ #パズル";

            alertStrArray[0] = "最初に記号がきています";
            alertStrArray[1] = "最後に記号がきています";
            alertStrArray[2] = "記号が連続しています";
            alertStrArray[3] = "０で割っています";
            alertStrArray[4] = "＝のあとに記号がきています";
            alertStrArray[5] = "答えが小数になっています";
            alertStrArray[6] = "左辺：";
        }
        else
        {
            isJapanese = false;

            logoImg.sprite = titleLogoSps[1];

            sMaxDescText.text = "MAX";
            sStageLevelDescText.text = "LEVEL";
            sKigoDescText.text = "ARITHMETIC";

            privacyUrlStr = "http://app-maker.example/room/privacypolicy-en";

            for (int i = 0; i < descSpsElse.Length; i++)
            {
                descSps[i] = descSpsElse[i];
            }
            descBgImg.sprite = descBgSpEn;

            // 画像
            twMessSR.sprite = tweetMessSps[1];
            twIconSR.sprite = tweetIconSps[1];
            // ツイートテキスト
            tweetText = "Brain puzzle that you can play from children to adults! Free smartphone puzzle application「CalcFactory」GooglePlay→https://links.example/calcfactory-en";

            alertStrArray[0] = "It begins with the symbol";
            alertStrArray[1] = "The end is other than numbers";
            alertStrArray[2] = "Symbols are consecutive";
            alertStrArray[3] = "It is divided by 0";
            alertStrArray[4] = "Equal next is the symbol";
            alertStrArray[5] = "The answer is a decimal number";
            alertStrArray[6] = "Left：";
        }
        // Opens with the first description sprite at its native size; openDescAnime swaps sprites
        // later without resizing.
        descImg.sprite = descSps[0];
        descImg.SetNativeSize();

        // Uses the smaller of the width and height ratios so the 640 by 1136 layout fits; for 1080
        // by 1920, 1080/640 = 1.6875 and 1920/1136 ≈ 1.690, so scaleValue becomes 1.6875.
        if (Screen.width / 640f < Screen.height / 1136f)
        {
            scaleValue = Screen.width / 640f;
        }
        else
        {
            scaleValue = Screen.height / 1136f;
        }

        // Saved operator flags come back in the same comma format that setSetting writes; the
        // default turns on plus and minus only. The string must hold four integers, since
        // int.Parse runs on each of the first four parts.
        string hugoData = PlayerPrefs.GetString(Const.DATA_HUGO_LEVEL, "1,1,0,0");
        string[] hugoArray = hugoData.Split(',');
        selHugoArray = new int[] { int.Parse(hugoArray[0]),
                                   int.Parse(hugoArray[1]),
                                   int.Parse(hugoArray[2]),
                                   int.Parse(hugoArray[3])};
        // selMaxLevel 0, 1 or 2 selects answers below 10, 100 or 1000 and is shown as 9, 99 or
        // 999; both levels default to 0.
        selMaxLevel = PlayerPrefs.GetInt(Const.DATA_MAX_LEVEL, 0);
        selStageLevel = PlayerPrefs.GetInt(Const.DATA_STAGE_LEVEL, 0);

        soundMgr.initAction();
        // With saveFlg false, these calls only draw the loaded values into the setting layer.
        setSetting("BGM",false);
        setSetting("SE",false);
        setSetting("MAX", false);
        setSetting("STAGE_LEVEL", false);
        setSetting("KIGO", false);


        // The stage counter defaults to 1 and is drawn one digit per text; for example, 37 becomes
        // 0037 and fills the four texts with 0, 0, 3, 7.
        clearCount = PlayerPrefs.GetInt(Const.DATA_CLEAR_COUNT, 1);
        playCount = PlayerPrefs.GetInt(Const.DATA_PLAY_COUNT, 0);
        string clearCountStr = clearCount.ToString("0000");
        for (int i = 0; i < 4; i++)
        {
            stageNoTexts[i].text = clearCountStr.Substring(i, 1);
        }

        // Layers start parked at x = -700, left of the screen, so later tweens to 0 slide them in
        // from the left.
        initObj.gameObject.transform.localPosition = new Vector2(-700, 0);
        panelParentObj.gameObject.transform.localPosition = new Vector2(-700, 0);
        armParentObj.gameObject.transform.localPosition = new Vector2(-700, 0);
        settingLayer.gameObject.transform.localPosition = new Vector2(-700, 0);

        // All six lane images start parked one lane width to the left; startAnime, nextAnime and
        // clearAnime rotate sets 1, 2 and 3 through the center.
        laneUpImg1.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneUpImg2.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneUpImg3.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneDownImg1.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneDownImg2.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneDownImg3.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);

        // The help panel rests at half scale with its close button hidden; openDescAnime grows it
        // to full size.
        descBgImg.gameObject.transform.localScale = Vector2.one * 0.5f;
        descBtn.gameObject.SetActive(false);

        resBgImg.gameObject.SetActive(false);

        stInitGame = PlayerPrefs.GetInt(Const.DATA_INIT_GAME, 0);
        stInitSetting = PlayerPrefs.GetInt(Const.DATA_INIT_SETTING, 0);

        correctImg.gameObject.SetActive(false);

        // エリア移動
        Sequence seq = DOTween.Sequence();
        // The title layer slides in. On the very first launch, the sequence waits 0.5 s more,
        // marks DATA_INIT_TITLE and opens the how-to panel; otherwise it only hides blockImg.
        seq.Append(initObj.gameObject.transform.DOLocalMoveX(0, laneMoveTime));
        if (PlayerPrefs.GetInt(Const.DATA_INIT_TITLE, 0) == 0)
        {
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                blockImg.gameObject.SetActive(false);
                PlayerPrefs.SetInt(Const.DATA_INIT_TITLE, 1);
                StartCoroutine(openDescAnime("HOWTO"));
            });
        }
        else
        {
            seq.AppendCallback(() =>
            {
                blockImg.gameObject.SetActive(false);
            });
        }

        seq.Play();

    }

    /// <summary>
    /// Redraws the part of the setting layer named by name and, when saveFlg is true, stores that
    /// value; names other than the five handled ones do nothing.
    /// </summary>
    private void setSetting(string name, bool saveFlg)
    {
        if (name == "BGM")
        {
            // Sound kinds use 0 for on and 1 for off (pushMainBtn plays BGM when bgmKbn becomes
            // 0); the icon sprite is picked by that value, and the box shows the sound style only
            // when on.
            sBgmIconImg.sprite = soundSps[soundMgr.bgmKbn];
            if (soundMgr.bgmKbn == 0)
            {
                sBgmImg.sprite = boxSps[Const.BOX_SETTING_SOUND];
            }
            else
            {
                sBgmImg.sprite = boxSps[Const.BOX_KOTEI];
            }
            if (saveFlg) { soundMgr.saveSound("BGM"); }
        }
        else if (name == "SE")
        {
            sSeIconImg.sprite = soundSps[soundMgr.seKbn];
            if (soundMgr.seKbn == 0)
            {
                sSeImg.sprite = boxSps[Const.BOX_SETTING_SOUND];
            }
            else
            {
                sSeImg.sprite = boxSps[Const.BOX_KOTEI];
            }
            if (saveFlg) { soundMgr.saveSound("SE"); }
        }
        else if (name == "MAX")
        {
            // Values outside 0 to 2 leave the text unchanged.
            if (selMaxLevel == 0) {
                sMaxText.text = "9";
            }
            else if (selMaxLevel == 1) {
                sMaxText.text = "99";
            }
            else if (selMaxLevel == 2) {
                sMaxText.text = "999";
            }

            if (saveFlg)
            {
                PlayerPrefs.SetInt(Const.DATA_MAX_LEVEL, selMaxLevel);
            }
        }
        else if (name == "STAGE_LEVEL")
        {
            sStageLevelText.text = "Level " + (selStageLevel + 1);

            if (saveFlg)
            {
                PlayerPrefs.SetInt(Const.DATA_STAGE_LEVEL, selStageLevel);
            }
        }
        else if (name == "KIGO")
        {
            // Each enabled operator gets the setting box sprite and each disabled one the
            // fixed-box sprite; sKigoImgs needs at least four entries.
            for (int i = 0; i < selHugoArray.Length; i++)
            {
                if (selHugoArray[i] == 0)
                {
                    sKigoImgs[i].sprite = boxSps[Const.BOX_KOTEI];
                }
                else
                {
                    sKigoImgs[i].sprite = boxSps[Const.BOX_SETTING_KIGO];
                }
            }

            if (saveFlg)
            {
                // Written in the comma format that Start splits back into four flags.
                string hugoData = selHugoArray[0] + "," +
                                   selHugoArray[1] + "," +
                                   selHugoArray[2] + "," +
                                   selHugoArray[3];
                PlayerPrefs.SetString(Const.DATA_HUGO_LEVEL, hugoData);
            }
        }
    }

    /*
     * 問題を作成する
     */
    private void makeStage()
    {
        // Builds a new puzzle and starts its slide-in. The panel layer is parked left so
        // startAnime can bring it in; boxes come from makeCalc, slots, arms and hints are reset,
        // and each box is sorted into fixed or movable. Movable boxes are shuffled into lanes,
        // fixed ones are placed straight on their slots with their arms drawn attached, and the
        // share objects are filled before Capture runs.
        panelParentObj.gameObject.transform.localPosition = new Vector2(-700, 0);
        shikiList = makeCalc();
        // Sized to the box count; each entry is set to 0 or 1 in the panel loop below.
        hintArray = new int[shikiList.Count];

        // The hint button is re-enabled for every new stage, since pushMainBtn disables it once
        // all hints are shown.
        hintBtnMgr.btnImg.sprite = hintBtnMgr.btnOffSp;
        hintBtnMgr.isEnable = true;

        // ヒントテキストを設定する
        for (int i = 0; i < boxHintTexts.Length; i++)
        {
            // Hint frames and texts start hidden, and texts start at half scale so HINT can grow
            // them to full size. Negative entries are symbol codes and get their text from
            // Const.retKigoStr.
            boxHintFrameImgs[i].gameObject.SetActive(false);
            boxHintFrameImgs[i].gameObject.transform.localScale = Vector2.one;
            boxHintFrameImgs[i].color = Const.ColorConverter(Const.COLOR_WHITE);
            boxHintTexts[i].gameObject.SetActive(false);
            boxHintTexts[i].gameObject.transform.localScale = Vector2.one * 0.5f;
            if (i < shikiList.Count)
            {
                if (shikiList[i] < 0)
                {
                    boxHintTexts[i].text = Const.retKigoStr(shikiList[i]);
                }
                else
                {
                    boxHintTexts[i].text = shikiList[i].ToString();
                }
            }
        }

        int shikiCount = shikiList.Count;

        // -1 marks every slot empty and every lane free before panels are placed.
        inputArray = new int[shikiCount];
        panelLaneIndexArray = new int[shikiCount];
        for (int i = 0; i < inputArray.Length; i++)
        {
            inputArray[i] = -1;
            panelLaneIndexArray[i] = -1;
        }

        // Arms, slots and slot buttons beyond the box count are hidden. Slot 0 is highlighted as
        // the first target, matching inputIndex = 0 set at the end; box 0 is always the first
        // digit of a positive number, so it is never fixed.
        for (int i = 0; i < armMgrArray.Length; i++)
        {
            armMgrArray[i].setDefault();

            if (i < shikiCount)
            {
                armMgrArray[i].gameObject.SetActive(true);
                boxImgs[i].gameObject.SetActive(true);
                boxBtns[i].gameObject.SetActive(true);
            }
            else
            {
                armMgrArray[i].gameObject.SetActive(false);
                boxImgs[i].gameObject.SetActive(false);
                boxBtns[i].gameObject.SetActive(false);
            }

            // 最初だけハイライト表示
            if (i == 0)
            {
                armMgrArray[i].lumpImg.gameObject.SetActive(true);
                boxImgs[i].sprite = targetBoxSps[1];
            }
            else
            {
                armMgrArray[i].lumpImg.gameObject.SetActive(false);
                boxImgs[i].sprite = targetBoxSps[0];
            }
        }

        // panelList gets the boxes the player must place, initList the boxes that start fixed in
        // their slots.
        List<int> panelList = new List<int>();
        List<int> initList = new List<int>();
        // Turns true at the equal box, so later boxes belong to the answer side.
        bool yFlg = false;   //未知数フラグ

        for (int i = 0; i < shikiList.Count; i++)
        {
            if (i < shikiCount)
            {// パスル
                // 操作領域なしで始まるパネルかどうかの判定
                bool initFlg = false;
                // Fixing rules by selStageLevel: the equal box is fixed at levels 0 to 3;
                // operators are fixed at levels 0 and 2, and any operator after the equal (the
                // answer's minus) is fixed at every level; answer digits are fixed at levels 0 and
                // 1. Left-hand digits are always movable. Example: at level 1 with 1 2 + 3 = 1 5,
                // the equal and the answer digits 1 and 5 are fixed, while 1, 2, + and 3 must be
                // placed.
                if (shikiList[i] == Const.HUGO_EQUAL)
                {
                    yFlg = true;
                    if (selStageLevel == 0 || selStageLevel == 1 || selStageLevel == 2 || selStageLevel == 3)
                    {
                        initFlg = true;
                    }
                }
                else if (shikiList[i] == Const.HUGO_PLUS || shikiList[i] == Const.HUGO_MINUS || shikiList[i] == Const.HUGO_MULTI || shikiList[i] == Const.HUGO_DIV)
                {
                    if (selStageLevel == 0 || selStageLevel == 2)
                    {
                        initFlg = true;
                    }
                    else if (yFlg)
                    {
                        initFlg = true;
                    }
                }
                else if (yFlg)
                {
                    if (selStageLevel == 0 || selStageLevel == 1)
                    {
                        initFlg = true;
                    }
                }

                if (initFlg)
                {
                    initList.Add(i);
                }
                else
                {
                    panelList.Add(i);
                }

                boxHintTexts[i].gameObject.SetActive(false);
            }
        }

        // Shuffles the movable boxes with 100 random pair swaps; integer Random.Range excludes its
        // upper bound, so both picks are valid indices, and a swap with itself leaves the list
        // unchanged.
        for (int i = 0; i < 100; i++)
        {
            int val1 = UnityEngine.Random.Range(0, panelList.Count);
            int val2 = UnityEngine.Random.Range(0, panelList.Count);

            int val3 = panelList[val1];
            panelList[val1] = panelList[val2];
            panelList[val2] = val3;
        }

        // Panel i takes the i-th shuffled movable box while i is below panelList.Count and is
        // parked in lane position i; the remaining panels take the fixed boxes in order and sit
        // directly on their slots. Lane i is recorded as occupied for every active panel, fixed
        // ones included, so returning panels only reuse the first panelList.Count positions.
        for (int i = 0; i < panelMgrArray.Length; i++)
        {
            SpriteRenderer sr = twSpriteRenderers[i];
            TextMesh tm = twTextMeshs[i];


            if (i < shikiCount)
            {  // 動作するパネル

                panelMgrArray[i].gameObject.SetActive(true);

                int panelIndex = 0;
                PanelMgr panelMgr = panelMgrArray[i];
                panelLaneIndexArray[i] = i;
                if (i < panelList.Count)
                {
                    panelIndex = panelList[i];
                    panelMgr.panelBtn.gameObject.SetActive(true);
                    sr.gameObject.SetActive(true);
                    // Lane layout: positions 0 to 4 sit on the upper row at x = -270 + 120·i (−270
                    // to 210), later positions on the lower row at x = -210 + 120·(i − 5), so
                    // position 6 lands at x = -90. panelAction uses the same formulas when
                    // returning a panel.
                    if (i < 5)
                    {
                        panelMgr.gameObject.transform.localPosition = new Vector2(-270 + i * 120, Const.PANEL_UP_HEIGHT);
                    }
                    else
                    {
                        panelMgr.gameObject.transform.localPosition = new Vector2(-210 + (i - 5) * 120, Const.PANEL_DOWN_HEIGHT);
                    }

                    // The panel face and the share sprite at the box's own position both get the
                    // equal, symbol or number background; the share sprite is overwritten with
                    // shuffled content after this loop.
                    if (shikiList[panelIndex] == Const.HUGO_EQUAL)
                    {
                        panelMgr.panelImg.sprite = boxSps[Const.BOX_EQUAL];
                        twSpriteRenderers[panelIndex].sprite = boxSps[Const.BOX_EQUAL];
                    }
                    else if (shikiList[panelIndex] < 0)
                    {
                        panelMgr.panelImg.sprite = boxSps[Const.BOX_KIGO];
                        twSpriteRenderers[panelIndex].sprite = boxSps[Const.BOX_KIGO];
                    }
                    else
                    {
                        panelMgr.panelImg.sprite = boxSps[Const.BOX_NUM];
                        twSpriteRenderers[panelIndex].sprite = boxSps[Const.BOX_NUM];
                    }

                    // 0 keeps this box open for the hint button.
                    hintArray[panelIndex] = 0;
                }
                else
                {
                    // Fixed box: its panel sits on the slot itself, has no button and uses the
                    // fixed-box sprite.
                    panelIndex = initList[i - panelList.Count];
                    panelMgr.gameObject.transform.localPosition
                        = boxImgs[panelIndex].gameObject.transform.localPosition;

                    panelMgr.panelBtn.gameObject.SetActive(false);
                    panelMgr.panelImg.sprite = boxSps[Const.BOX_KOTEI];
                    twSpriteRenderers[panelIndex].gameObject.SetActive(true);
                    twSpriteRenderers[panelIndex].sprite = boxSps[Const.BOX_KOTEI];

                    ArmMgr armMgr = armMgrArray[panelIndex];

                    // Draws the arm already holding the fixed panel. The kyubanImg goes 35 layout
                    // units above the panel; the line starts at the arm, its length is the world
                    // distance to a point 15 units further up divided back by scaleValue, and its
                    // up axis is aligned with the vector from that point to the arm.
                    Vector3 target = panelMgr.gameObject.transform.position
                        + new Vector3(0, 35 * scaleValue, 0);

                    armMgr.kyubanImg.gameObject.transform.position = target;

                    Vector3 target2
                        = armMgr.gameObject.transform.position
                            - (target + new Vector3(0, 15 * scaleValue));

                    armMgr.line.transform.position = armMgr.gameObject.transform.position;           

                    Vector2 tempV = armMgr.line.sizeDelta;
                    tempV.y = target2.magnitude / scaleValue;
                    tempV.x = armMgr.lineWidth;
                    armMgr.line.sizeDelta = tempV;
                    armMgr.line.up = target2;


                    



                    // The slot is marked as filled by panel i and its button hidden, so the
                    // empty-slot search in panelAction skips it.
                    boxBtns[panelIndex].gameObject.SetActive(false);
                    inputArray[panelIndex] = i;

                    // 1 means the hint button never targets this already visible box.
                    hintArray[panelIndex] = 1;
                }

                // val holds the digit or symbol code, and checkSum reads it through inputArray
                // once all slots are filled. isSel false marks the panel as not in a slot, which
                // is what panelAction branches on.
                int tempValue = shikiList[panelIndex];
                panelMgr.val = tempValue;
                panelMgr.isSel = false;

                // Symbol codes get their sign as text; any other value is a digit and is printed
                // as is.
                if (tempValue == Const.HUGO_PLUS) {
                    panelMgr.panelText.text = "+";
                    twTextMeshs[panelIndex].text = "+";
                }
                else if (tempValue == Const.HUGO_MINUS) {
                    panelMgr.panelText.text = "-";
                    twTextMeshs[panelIndex].text = "-";
                }
                else if (tempValue == Const.HUGO_MULTI) {
                    panelMgr.panelText.text = "×";
                    twTextMeshs[panelIndex].text = "×";
                }
                else if (tempValue == Const.HUGO_DIV) {
                    panelMgr.panelText.text = "÷";
                    twTextMeshs[panelIndex].text = "÷";
                }
                else if (tempValue == Const.HUGO_EQUAL) {
                    panelMgr.panelText.text = "=";
                    twTextMeshs[panelIndex].text = "=";
                }
                else {
                    panelMgr.panelText.text = shikiList[panelIndex].ToString();
                    twTextMeshs[panelIndex].text = shikiList[panelIndex].ToString();
                }

            }
            else
            {
                // Unused panels and their share sprites are hidden.
                panelMgrArray[i].gameObject.SetActive(false);
                sr.gameObject.SetActive(false);
            }
        }


        // For every box the player must fill, the share image shows shuffled panel content instead
        // of the answer: crot walks panelList in the same shuffled order used for lane positions,
        // while fixed boxes keep their true content.
        int crot = 0;
        for (int i = 0; i < hintArray.Length; i++)
        {
            if (hintArray[i] == 0)
            {
                int tempValue = shikiList[panelList[crot]];
                if (tempValue == Const.HUGO_PLUS) {
                    twTextMeshs[i].text = "+";  
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_KIGO];
                }
                else if (tempValue == Const.HUGO_MINUS) {
                    twTextMeshs[i].text = "-";
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_KIGO];
                }
                else if (tempValue == Const.HUGO_MULTI) {
                    twTextMeshs[i].text = "×";
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_KIGO];
                }
                else if (tempValue == Const.HUGO_DIV) {
                    twTextMeshs[i].text = "÷";
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_KIGO];
                }
                else if (tempValue == Const.HUGO_EQUAL) {
                    twTextMeshs[i].text = "=";
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_EQUAL];
                }
                else {
                    twTextMeshs[i].text = tempValue.ToString();
                    twSpriteRenderers[i].sprite = boxSps[Const.BOX_NUM];
                    
                }
                crot++;
            }
        }

        /* Twitter用をキャプチャする */
        StartCoroutine(Capture());

        // The first slot is the first target; the setting layer is pushed back left in case this
        // stage was requested from settings.
        inputIndex = 0;
        settingLayer.gameObject.transform.localPosition = new Vector2(-700, 0);

        StartCoroutine(startAnime());
    }

    /// <summary>
    /// Slides the new stage in: panels and arms move to x = 0, and lane set 1 comes in from the
    /// left while set 3, which covered the change, leaves to the right. After laneMoveTime, sets 2
    /// and 3 are parked left again, blockImg drops, the first-game help opens once, the result
    /// overlay is hidden and BGM restarts.
    /// </summary>
    IEnumerator startAnime()
    {
        panelParentObj.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        armParentObj.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        laneUpImg3.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg3.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        laneUpImg1.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg1.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        // The spare lower lane used by incorrectAnime is reset and hidden for the new stage.
        laneDownImg1Sub.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneDownImg1Sub.gameObject.SetActive(false);
        yield return new WaitForSeconds(laneMoveTime);

        laneUpImg2.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneDownImg2.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneUpImg3.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneDownImg3.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        blockImg.gameObject.SetActive(false);

        // stInitGame is set to 1 in memory as well as in PlayerPrefs, so the help shows once
        // without rereading storage.
        if (stInitGame == 0)
        {
            PlayerPrefs.SetInt(Const.DATA_INIT_GAME, 1);
            StartCoroutine(openDescAnime("INIT_GAME"));
            stInitGame = 1;
        }

        resBgImg.gameObject.SetActive(false);
        soundMgr.playBGM();
    }

    /// <summary>
    /// Leaves the current screen and builds the next stage. kbn picks what leaves to the right:
    /// INIT the title, NORMAL the solved stage with lane set 2 that clearAnime brought in, REFRESH
    /// the setting layer, SKIP the unsolved stage with lane set 1. Lane set 3 always slides to the
    /// center as a cover. After the slide, the arm layer and lane set 1 are parked left, and after
    /// another half slide makeStage runs; blockImg stays active until startAnime ends.
    /// </summary>
    IEnumerator nextAnime(string kbn)
    {

        blockImg.gameObject.SetActive(true);

        if (kbn == "INIT") {
            initObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
        }
        else if (kbn == "NORMAL") {
            panelParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            armParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            laneUpImg2.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
            laneDownImg2.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        }
        else if (kbn == "REFRESH") {
            settingLayer.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
        }
        else if (kbn == "SKIP") {
            panelParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            armParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            laneUpImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
            laneDownImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        }

        laneUpImg3.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg3.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(laneMoveTime);

        armParentObj.gameObject.transform.localPosition = new Vector2(-700, 0);

        laneUpImg1.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_UP_HEIGHT);
        laneDownImg1.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        yield return new WaitForSeconds(laneMoveTime * 0.5f);

        makeStage();
    }

    /*
     * ボタンを押した時の動作
     * */
    public void pushMainBtn(string name)
    {
        // Handles named buttons: each branch runs one action, and most play a click sound first;
        // an unmatched name does nothing.
        if (name == "START") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            
            StartCoroutine(nextAnime("INIT"));
        }
        else if (name == "HOWTO") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            StartCoroutine(openDescAnime(name));
        }
        else if (name == "HINT") {
            // ゲームカウント
            addPlayCount(Const.AD_COUNT_HINT);

            // Reveals the first box, in slot order, whose hintArray entry is still 0, and marks it
            // 1 so the next press moves on; addPlayCount above weights this press toward the next
            // interstitial.
            int targetIndex = -1;
            for (int i = 0; i < hintArray.Length; i++)
            {
                if (hintArray[i] == 0)
                {
                    hintArray[i] = 1;
                    targetIndex = i;
                    break;
                }
            }

            boxHintTexts[targetIndex].gameObject.SetActive(true);
            boxHintFrameImgs[targetIndex].gameObject.SetActive(true);

            // The frame fades toward COLOR_WHITE_A over 0.5 s after a 0.5 s delay, while the
            // sequence scales it to 1.5 over 1 s, grows the text from half to full size and then
            // hides the frame.
            boxHintFrameImgs[targetIndex].DOColor(Const.ColorConverter(Const.COLOR_WHITE_A),0.5f).SetDelay(0.5f);

            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() => {
                soundMgr.playSE(SoundMgr.GAME_HINT);
            });
            seq.Append(boxHintFrameImgs[targetIndex].gameObject.transform.DOScale(1.5f, 1));
            seq.Join(boxHintTexts[targetIndex].gameObject.transform.DOScale(1, 0.5f).SetEase(Ease.InOutBack));
            seq.AppendCallback(()=> {
                boxHintFrameImgs[targetIndex].gameObject.SetActive(false);
            });

            // hintEndFlg is true while some box is still unrevealed; when none remain, the button
            // is disabled and shown with its other sprite.
            bool hintEndFlg = false;
            for (int i=0; i < hintArray.Length; i++)
            {
                if (hintArray[i] == 0)
                {
                    hintEndFlg = true;
                    break;
                }
            }

            // すべて表示したら消しておく
            if (!hintEndFlg) {
                hintBtnMgr.isEnable = false;
                hintBtnMgr.btnImg.sprite = hintBtnMgr.btnOnSp;
            }

        }
        else if (name == "PRIVACY")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            Application.OpenURL(privacyUrlStr);
        }
        else if (name == "SETTING") {
            // Slides the setting layer in and pushes the stage, arms and lane set 1 out to the
            // right; input stays blocked until the last tween completes, and the setting help
            // opens on the first visit only.
            soundMgr.playSE(SoundMgr.GAME_BTN);

            blockImg.gameObject.SetActive(true);

            settingLayer.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
            panelParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            armParentObj.gameObject.transform.DOLocalMoveX(700, laneMoveTime).SetEase(Ease.InOutSine);
            laneUpImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
            laneDownImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine).OnComplete(
                () => {
                    blockImg.gameObject.SetActive(false);

                    if (stInitSetting == 0)
                    {
                        PlayerPrefs.SetInt(Const.DATA_INIT_SETTING, 1);
                        StartCoroutine(openDescAnime("INIT_SETTING"));
                        stInitSetting = 1;
                    }
                }
            );
            
        }
        else if (name == "SETTING_BACK") {
            // Reverses that slide, with the setting layer leaving to the left, where it is parked.
            soundMgr.playSE(SoundMgr.GAME_BTN);

            blockImg.gameObject.SetActive(true);

            settingLayer.gameObject.transform.DOLocalMoveX(-700, laneMoveTime).SetEase(Ease.InOutSine);
            panelParentObj.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
            armParentObj.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
            laneUpImg1.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
            laneDownImg1.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine).OnComplete(
                () =>
                {
                    blockImg.gameObject.SetActive(false);
                }
            );
        }
        else if (name == "SETTING_REFRESH") {
            // Discards the current stage and builds one with the current settings through
            // nextAnime.
            soundMgr.playSE(SoundMgr.GAME_BTN);
            StartCoroutine(nextAnime("REFRESH"));
        }
        else if (name == "SETTING_BGM") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            // bgmKbn flips between 0 (playing) and 1 (stopped); setSetting then redraws and saves
            // it.
            if (soundMgr.bgmKbn == 0)
            {
                soundMgr.bgmKbn = 1;
                soundMgr.stopSE(SoundMgr.GAME_BGM);
            }
            else
            {
                soundMgr.bgmKbn = 0;
                soundMgr.playBGM();
            }
            setSetting("BGM",true);
        }
        else if (name == "SETTING_SE") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            if (soundMgr.seKbn == 0)
            {
                soundMgr.seKbn = 1;
            }
            else
            {
                soundMgr.seKbn = 0;
            }
            setSetting("SE",true);
        }
        else if (name == "SETTING_APP") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            Application.OpenURL("http://app-maker.example/room");
        }
        else if (name == "SETTING_MAX") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            // Cycles 0, 1, 2, 0 (answers below 10, 100, 1000); the new bound applies from the next
            // makeCalc.
            selMaxLevel++;
            if (selMaxLevel == 3)
            {
                selMaxLevel = 0;
            }
            setSetting("MAX",true);
        }
        else if (name == "SETTING_STAGE") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            // Cycles 0 to 4 and back to 0.
            selStageLevel++;
            if (selStageLevel == 5)
            {
                selStageLevel = 0;
            }
            setSetting("STAGE_LEVEL",true);
        }
        else if (name == "SETTING_KIGO_PLUS") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            // Turning an operator on is always allowed; turning it off is refused when no other
            // flag is 1, and the early return also skips the redraw and save. This keeps at least
            // one operator for makeCalc; the three branches below apply the same rule to indices
            // 1, 2 and 3.
            if (selHugoArray[0] == 0)
            {
                selHugoArray[0] = 1;
            }
            else
            {
                int selKigoCount = 0;
                for (int i = 0; i < selHugoArray.Length; i++)
                {
                    if (i != 0)
                    {
                        if (selHugoArray[i] == 1)
                        {
                            selKigoCount++;
                        }
                    }
                }

                if (selKigoCount == 0)
                {
                    return;
                }

                selHugoArray[0] = 0;
            }

            setSetting("KIGO",true);
        }
        else if (name == "SETTING_KIGO_MINUS") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            if (selHugoArray[1] == 0)
            {
                selHugoArray[1] = 1;
            }
            else
            {
                int selKigoCount = 0;
                for (int i = 0; i < selHugoArray.Length; i++)
                {
                    if (i != 1)
                    {
                        if (selHugoArray[i] == 1)
                        {
                            selKigoCount++;
                        }
                    }
                }

                if (selKigoCount == 0) { return; }

                selHugoArray[1] = 0;
            }
            setSetting("KIGO",true);
        }
        else if (name == "SETTING_KIGO_MULTI") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            if (selHugoArray[2] == 0)
            {
                selHugoArray[2] = 1;
            }
            else
            {
                int selKigoCount = 0;
                for (int i = 0; i < selHugoArray.Length; i++)
                {
                    if (i != 2)
                    {
                        if (selHugoArray[i] == 1)
                        {
                            selKigoCount++;
                        }
                    }
                }

                if (selKigoCount == 0) { return; }

                selHugoArray[2] = 0;
            }

            setSetting("KIGO",true);
        }
        else if (name == "SETTING_KIGO_DIV") {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            if (selHugoArray[3] == 0)
            {
                selHugoArray[3] = 1;
            }
            else
            {
                int selKigoCount = 0;
                for (int i = 0; i < selHugoArray.Length; i++)
                {
                    if (i != 3)
                    {
                        if (selHugoArray[i] == 1)
                        {
                            selKigoCount++;
                        }
                    }
                }

                if (selKigoCount == 0) { return; }

                selHugoArray[3] = 0;
            }
            setSetting("KIGO",true);
        }
        else if (name == "RES_NEXT") {
            // RES_NEXT and SKIP add the same weight to the play count before moving on; SKIP
            // slides out lane set 1 because no clear animation replaced it.
            addPlayCount(Const.AD_COUNT_NEXT);

            soundMgr.playSE(SoundMgr.GAME_CLICK);
            StartCoroutine(nextAnime("NORMAL"));
        }
        else if (name == "RES_TWEET")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);

            // Shares the tweet text with the image Capture writes; both build the same file name
            // under persistentDataPath.
            string urlStr = Application.persistentDataPath + "/calcfactory.png";
            SocialConnector.SocialConnector.Share(tweetText, string.Empty, urlStr);
        }
        else if (name == "RES_REVIEW")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            string appAddress = "market://details?id=com.example.calcfactory";
            Application.OpenURL(appAddress);
        }
        else if (name == "SKIP")
        {
            addPlayCount(Const.AD_COUNT_NEXT);

            soundMgr.playSE(SoundMgr.GAME_BTN);
            StartCoroutine(nextAnime("SKIP"));
        }
        else if (name == "SETTING_MAX_DESC")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            StartCoroutine(openDescAnime(name));
        }
        else if (name == "SETTING_STAGE_DESC")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            StartCoroutine(openDescAnime(name));
        }
        else if (name == "SETTING_KIGO_DESC")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            StartCoroutine(openDescAnime(name));
        }
        else if (name == "DESC_CLOSE")
        {
            soundMgr.playSE(SoundMgr.GAME_CLICK);
            // An empty name tells openDescAnime to close the panel.
            StartCoroutine(openDescAnime(string.Empty));
        } 
    }

    /// <summary>
    /// Opens or closes the help panel. A non-empty name selects one of six sprites (an unknown name
    /// keeps the current one), shows the panel, grows it to full size over 0.3 s, and only then
    /// enables the close button. An empty name disables the button first, shrinks the panel to half
    /// scale and hides it after 0.3 s.
    /// </summary>
    IEnumerator openDescAnime(string name)
    {
        if (name != string.Empty)
        {
            if (name == "SETTING_MAX_DESC")
            {
                descImg.sprite = descSps[0];
            }
            else if (name == "SETTING_STAGE_DESC")
            {
                descImg.sprite = descSps[1];
            }
            else if (name == "SETTING_KIGO_DESC")
            {
                descImg.sprite = descSps[2];
            }
            else if (name == "HOWTO")
            {
                descImg.sprite = descSps[3];
            }
            else if (name == "INIT_GAME")
            {
                descImg.sprite = descSps[4];
            }
            else if (name == "INIT_SETTING")
            {
                descImg.sprite = descSps[5];
            }

            descObj.gameObject.SetActive(true);
            descBgImg.gameObject.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.3f);
            descBtn.gameObject.SetActive(true);
        }
        else
        {
            descBtn.gameObject.SetActive(false);
            descBgImg.gameObject.transform.DOScale(Vector3.one * 0.5f, 0.3f).SetEase(Ease.InBack);

            yield return new WaitForSeconds(0.3f);
            descObj.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds a weighted count toward the next interstitial. On reaching Const.AD_COUNT_MAX, the
    /// limit is subtracted rather than zeroed, so any overshoot carries into the next round. The ad
    /// shows only if it is loaded, but the count is reduced either way, and the result is saved on
    /// every call.
    /// </summary>
    void addPlayCount(int val)
    {
        playCount += val;
        if (playCount >= Const.AD_COUNT_MAX)
        {
            playCount -= Const.AD_COUNT_MAX;
            Debug.Log("インテ表示");
            if (interstitial.IsLoaded())
            {
                //表示
                interstitial.Show();

            }
        }
        PlayerPrefs.SetInt(Const.DATA_PLAY_COUNT,playCount);
    }

    /*
     * 数字ボタンを押した時
     */
    public void pushBtn(int pushIndex)
    {
        // Panel buttons pass their panel index; the move runs as a coroutine so its waits don't
        // block the frame.
        StartCoroutine(panelAction(pushIndex));
    }


    /*
     * 作動ボタンを押した時
     */
    public void pushActive(int pushIndex)
    {
        // Slot buttons pass the slot index: the old target, if any, loses its lamp and highlight,
        // and the chosen slot becomes inputIndex, so the next panel goes there.
        soundMgr.playSE(SoundMgr.GAME_ACTIVE);

        if (inputIndex != -1)
        {
            armMgrArray[inputIndex].lumpImg.gameObject.SetActive(false);
            boxImgs[inputIndex].sprite = targetBoxSps[0];
        }

        inputIndex = pushIndex;
        armMgrArray[inputIndex].lumpImg.gameObject.SetActive(true);
        boxImgs[inputIndex].sprite = targetBoxSps[1];

    }


    /// <summary>
    /// Moves panel pushIndex. A panel not yet in a slot is carried into slot inputIndex, the next
    /// empty slot becomes the target, and once none is left checkSum judges the layout. A panel
    /// already in a slot is returned by its back arm to the first free lane position, and its slot
    /// becomes the target again. The panel's button is off while either animation runs.
    /// </summary>
    IEnumerator panelAction(int pushIndex)
    {
        PanelMgr tPanelMgr = panelMgrArray[pushIndex];
        tPanelMgr.panelBtn.gameObject.SetActive(false);

        if (!tPanelMgr.isSel)
        {
            ArmMgr tArmMgr = armMgrArray[inputIndex];

            // kyubanImg is placed 35 layout units above the panel, and the panel stays linked to
            // the arm until the move ends.
            Vector3 tPoint = tPanelMgr.gameObject.transform.position + new Vector3(0, 35 * scaleValue, 0);
            tArmMgr.kyubanImg.gameObject.transform.position = tPoint;

            tArmMgr.tPanelMgr = tPanelMgr;

            // パネルのレーンを解除
            for (int i = 0; i < panelLaneIndexArray.Length; i++)
            {
                // Frees the lane position this panel held so a returning panel can reuse it.
                if (panelLaneIndexArray[i] == pushIndex)
                {
                    panelLaneIndexArray[i] = -1;
                }
            }

            soundMgr.playSE(SoundMgr.GAME_ARM_CATCH);

            float moveTime = 1f;
            tPanelMgr.gameObject.transform.DOMove(boxImgs[inputIndex].gameObject.transform.position, moveTime).SetEase(Ease.InOutSine);
            inputArray[inputIndex] = pushIndex;
            // Finds the next empty slot circularly, starting at the slot just filled. With 6
            // slots, inputIndex 4 and slot 5 full, it checks 4, 5, then 0, and picks 0 if empty;
            // -1 means every slot is filled.
            int nextIndex = -1;
            for (int i = inputIndex; i < inputIndex + inputArray.Length; i++)
            {
                int nextCrot = i;
                if (nextCrot >= inputArray.Length) {
                    nextCrot -= inputArray.Length;
                }

                if (inputArray[nextCrot] == -1)
                {
                    nextIndex = nextCrot;
                    break;
                }
            }

            armMgrArray[inputIndex].lumpImg.gameObject.SetActive(false);
            boxBtns[inputIndex].gameObject.SetActive(false);
            boxImgs[inputIndex].sprite = targetBoxSps[0];

            inputIndex = nextIndex;

            if (inputIndex != -1)
            {
                armMgrArray[inputIndex].lumpImg.gameObject.SetActive(true);
                boxBtns[inputIndex].gameObject.SetActive(true);
                boxImgs[inputIndex].sprite = targetBoxSps[1];
            }

            // Together, the waits cover the 1 s carry and a little more, so the panel is marked as
            // in a slot and re-enabled only after it arrives.
            yield return new WaitForSeconds(moveTime * 0.2f);

            yield return new WaitForSeconds(moveTime * 0.9f);

            tArmMgr.tPanelMgr = null;
            tPanelMgr.isSel = true;
            tPanelMgr.panelBtn.gameObject.SetActive(true);

            // Only the move that fills the last slot triggers checkSum, which shows its own error
            // animation when it returns false.
            if (nextIndex == -1)
            {
                if (checkSum())
                {
                    clearCount++;
                    // The counter stops at 9999: reaching 10000 sets it back and skips saving, so
                    // storage keeps 9999.
                    if (clearCount == 10000)
                    {
                        clearCount = 9999;
                    }
                    else
                    {
                        PlayerPrefs.SetInt(Const.DATA_CLEAR_COUNT, clearCount);
                    }
                    string clearCountStr = clearCount.ToString("0000");
                    for (int i = 0; i < 4; i++)
                    {
                        stageNoTexts[i].text = clearCountStr.Substring(i, 1);
                    }
                    StartCoroutine(clearAnime());
                }
            }

        }
        else
        {
            // Finds the slot holding this panel and empties it.
            int armIndex = -1;
            for (int i = 0; i < inputArray.Length; i++)
            {
                if (inputArray[i] == pushIndex)
                {
                    armIndex = i;
                    break;
                }
            }

            inputArray[armIndex] = -1;

            ArmMgr tArmMgr = armMgrArray[armIndex];

            // パネルのレーンを設定
            float toY = 0;
            // Claims the first free lane position. toY is the row height the panel is first lifted
            // to, 100 for the upper row or -50 for the lower, and target uses the same lane
            // formulas as makeStage.
            Vector2 target = Vector2.zero;
            int tempIndex = -1;
            for (int i = 0; i < panelLaneIndexArray.Length; i++)
            {
                if (panelLaneIndexArray[i] == -1)
                {
                    tempIndex = i;
                    panelLaneIndexArray[i] = pushIndex;
                    break;
                }
            }

            if (tempIndex < 5)
            {
                toY = 100;
                target = new Vector2(-270 + tempIndex * 120, Const.PANEL_UP_HEIGHT);
            }
            else
            {
                toY = -50;
                target = new Vector2(-210 + (tempIndex - 5) * 120, Const.PANEL_DOWN_HEIGHT);
            }

            // The emptied slot becomes the target again, so the next chosen panel refills it.
            if (inputIndex != -1)
            {
                armMgrArray[inputIndex].lumpImg.gameObject.SetActive(false);
                boxImgs[inputIndex].sprite = targetBoxSps[0];
            }

            inputIndex = armIndex;

            // The back arm for this panel jumps 640 units left of the panel, slides onto it,
            // triggers the arm's backAnime, lifts the panel to toY, moves it across if the column
            // differs, brings it to the lane height and slides away. The panel only becomes
            // selectable again in the last callback.
            Image backArmImg = backArmImgs[pushIndex];
            Vector3 targetV = tPanelMgr.gameObject.transform.localPosition;
            backArmImg.gameObject.SetActive(true);

            Sequence seq = DOTween.Sequence();
            seq.Append(backArmImg.gameObject.transform.DOLocalMove(targetV - new Vector3(640, 0, 0), 0.01f));
            seq.AppendCallback(() =>
            {
                backArmImg.gameObject.SetActive(true);
            });
            seq.Append(backArmImg.gameObject.transform.DOLocalMove(targetV, 0.3f));
            seq.AppendCallback(() =>
            {
                tArmMgr.backAnime();
                soundMgr.playSE(SoundMgr.GAME_BACK);
            });

            seq.Append(tPanelMgr.gameObject.transform.DOLocalMoveY(toY, 0.3f));
            seq.Join(backArmImg.gameObject.transform.DOLocalMoveY(toY, 0.3f));
            // Reads inputIndex when it runs, restoring the lamp, highlight and button of the
            // emptied slot.
            seq.AppendCallback(() =>
            {
                armMgrArray[inputIndex].lumpImg.gameObject.SetActive(true);
                boxImgs[inputIndex].sprite = targetBoxSps[1];
                boxBtns[armIndex].gameObject.SetActive(true);

            });

            // Skipped when the panel already sits in the target column, so no zero-length move is
            // queued.
            if (tPanelMgr.gameObject.transform.localPosition.x != target.x)
            {
                seq.Append(tPanelMgr.gameObject.transform.DOLocalMoveX(target.x, 0.3f));
                seq.Join(backArmImg.gameObject.transform.DOLocalMoveX(target.x, 0.3f));
            }

            seq.Append(tPanelMgr.gameObject.transform.DOLocalMoveY(target.y, 0.3f));
            seq.Join(backArmImg.gameObject.transform.DOLocalMoveY(target.y, 0.3f));

            seq.Append(backArmImg.gameObject.transform.DOMoveX(target.x - 640, 0.3f));
            seq.AppendCallback(() =>
            {
                backArmImg.gameObject.SetActive(false);

                tPanelMgr.isSel = false;
                tPanelMgr.panelBtn.gameObject.SetActive(true);
            });

        }
    }

    /// <summary>
    /// Success sequence: the result overlay comes on, BGM stops, the correct sound plays, and
    /// correctImg pulses between its size and 1.1 in a loop until killed at the end. All lamps
    /// light and slot buttons hide; lane set 2 slides in over lane set 1, upper half first and
    /// lower half 0.5 s later, then blockImg drops so the result buttons respond. resBgImg stays on
    /// until the next startAnime.
    /// </summary>
    IEnumerator clearAnime()
    {
        resBgImg.gameObject.SetActive(true);
        soundMgr.stopSE(SoundMgr.GAME_BGM);

        soundMgr.playSE(SoundMgr.GAME_CORRECT);

        correctImg.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Append(correctImg.gameObject.transform.DOScale(1.1f, 0.3f));
        seq.SetLoops(-1, LoopType.Yoyo);
        seq.Play();

        blockImg.gameObject.SetActive(true);

        for (int i = 0; i < inputArray.Length; i++)
        {
            armMgrArray[i].lumpImg.gameObject.SetActive(true);
        }
        for (int i = 0; i < boxBtns.Length; i++)
        {
            boxBtns[i].gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        laneUpImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);

        laneUpImg2.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.5f);
        laneDownImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg2.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(laneMoveTime);

        blockImg.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        seq.Kill();
        correctImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every press starts a touch ripple at the pointer: it scales from 0 to 1.5 over 0.5 s and
    /// fades during the last 0.3 s; a ripple still playing is killed first, so only one runs.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // 影の表示
            touchEffectObj.gameObject.transform.localScale = Vector2.zero;
            touchEffectObj.color = Const.ColorConverter(Const.COLOR_WHITE);
            touchEffectObj.gameObject.transform.position
                = Input.mousePosition;
            if (tSeq != null && tSeq.IsPlaying())
            {
                tSeq.Kill();
            }
            tSeq = DOTween.Sequence();
            tSeq.Append(touchEffectObj.gameObject.transform.DOScale(1.5f, 0.5f));
            tSeq.Join(touchEffectObj.DOColor(Const.ColorConverter(Const.COLOR_WHITE_A), 0.3f).SetDelay(0.2f));

            tSeq.Play();
        }
    }

    /// <summary>
    /// Shows mess on the spare lower lane: it slides in as lane 1 leaves right, the error sound
    /// plays when it arrives, and it holds for 1 s. Lane 1 then returns from the left while the
    /// spare leaves, after which the spare is parked and hidden. The whole run takes 2 ×
    /// laneMoveTime + 1 s, which is 3.4 s with 1.2.
    /// </summary>
    IEnumerator incorrectAnime(string mess)
    {
        incorrectText.text = mess;

        laneDownImg1Sub.gameObject.SetActive(true);
        laneDownImg1.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg1Sub.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(laneMoveTime);
        soundMgr.playSE(SoundMgr.GAME_INCORRECT);

        yield return new WaitForSeconds(1);

        laneDownImg1.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneDownImg1.gameObject.transform.DOLocalMoveX(0, laneMoveTime).SetEase(Ease.InOutSine);
        laneDownImg1Sub.gameObject.transform.DOLocalMoveX(Const.LANE_WIDTH, laneMoveTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(laneMoveTime);

        laneDownImg1Sub.gameObject.transform.localPosition = new Vector2(-Const.LANE_WIDTH, Const.LANE_DOWN_HEIGHT);
        laneDownImg1Sub.gameObject.SetActive(false);

    }

    /// <summary>
    /// Validates the slot layout before evaluating it; each failure starts incorrectAnime with a
    /// message from alertStrArray and returns false. The checks run in order: no leading symbol
    /// except minus, no trailing symbol, no two symbols together unless equal then minus, no zero
    /// after divide, and after the equal only a minus directly following it. The left side is then
    /// parsed, evaluated and compared with the right side.
    /// </summary>
    private bool checkSum()
    {
        // inputArray maps slot to panel, so panels ends up in slot order; panelAction calls this
        // only after every slot is filled.
        int[] panels = new int[inputArray.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i] = panelMgrArray[inputArray[i]].val;
        }

        /* 条件チェック */
        if (panels[0] < 0)
        {
            // A leading minus is allowed so the left side can start with a negative number.
            if (panels[0] != Const.HUGO_MINUS)
            {
                StartCoroutine(incorrectAnime(alertStrArray[0]));
                return false;
            }
        }

        // Any symbol as the final item, including an equal, fails here.
        if (panels[panels.Length - 1] < 0)
        {
            StartCoroutine(incorrectAnime(alertStrArray[1]));
            return false;
        }

        int equalIndex = -1;

        // Stops before the last item, which the trailing check above already covers.
        for (int i = 0; i < panels.Length - 1; i++)
        {
            // Two symbols in a row are allowed only as equal followed by minus, which starts a
            // negative answer.
            if (panels[i] < 0 && panels[i + 1] < 0)
            {
                if (panels[i] != Const.HUGO_EQUAL || panels[i + 1] != Const.HUGO_MINUS)
                {
                    StartCoroutine(incorrectAnime(alertStrArray[2]));
                    return false;
                }
            }

            // Catches a divisor whose first digit is 0.
            if (panels[i] == Const.HUGO_DIV && panels[i + 1] == 0)
            {
                StartCoroutine(incorrectAnime(alertStrArray[3]));
                return false;
            }

            // Once an equal has been seen, any later symbol is rejected unless it is a minus right
            // after the equal, as in 3 - 5 = - 2.
            if (equalIndex != -1 && panels[i] < 0)
            {
                if ((i != equalIndex + 1)
                    || panels[i] != Const.HUGO_MINUS)
                {
                    StartCoroutine(incorrectAnime(alertStrArray[4]));
                    return false;
                }
            }

            if (panels[i] == Const.HUGO_EQUAL)
            {
                equalIndex = i;
            }
        }

        // leftList takes every item before the first equal, and rightFirstIndex points just after
        // it.
        List<int> leftList = new List<int>();
        int rightFirstIndex = -1;

        for (int i = 0; i < inputArray.Length; i++)
        {
            if (panels[i] == Const.HUGO_EQUAL)
            {
                rightFirstIndex = i + 1;
                break;
            }
            leftList.Add(panels[i]);
        }

        // Parses the left side from right to left. Digits build rotNum with place value crot, so
        // 1, 2 becomes 2 + 1 × 10 = 12; a leading minus negates the number; any other symbol
        // pushes the number and then the symbol to the front. For 1 2 + 3 × 4, the result is 12,
        // +, 3, ×, 4.
        int rotNum = 0;
        int crot = 0;
        List<int> tNumList = new List<int>();
        for (int i = leftList.Count - 1; i >= 0; i--)
        {
            if ((leftList[i] >= 0) && (leftList[i] < 10))
            {
                rotNum += leftList[i] * (int)(Mathf.Pow(10, crot));
                crot++;
                if (i == 0)
                {
                    tNumList.Insert(0, rotNum);
                }
            }
            else if (leftList[i] == Const.HUGO_MINUS && i == 0)
            {
                rotNum *= -1;
                tNumList.Insert(0, rotNum);
                rotNum = 0;
                crot = 0;
            }
            else if (leftList[i] == Const.HUGO_MINUS && leftList[i - 1] == Const.HUGO_EQUAL)
            {
                rotNum *= -1;
                tNumList.Insert(0, rotNum);
                rotNum = 0;
                crot = 0;
            }
            else
            {
                tNumList.Insert(0, rotNum);
                tNumList.Insert(0, leftList[i]);
                rotNum = 0;
                crot = 0;
            }
        }

        // calcLeft returns 9999 when a division leaves a remainder, which is reported as a decimal
        // answer.
        int leftVal = calcLeft(tNumList);
        
        if (leftVal == 9999){  //小数ではないか
            StartCoroutine(incorrectAnime(alertStrArray[5]));
            return false;
        }

        // The right side becomes a string of digits with an optional leading minus and is parsed;
        // for -, 1, 2 that gives -12.
        string rightStr = string.Empty;
        for (int i = rightFirstIndex; i < inputArray.Length; i++)
        {
            if (panels[i] == Const.HUGO_MINUS)
            {
                rightStr += "-";
            }
            else
            {
                rightStr += panels[i];
            }
        }
        int rightValue = int.Parse(rightStr);


        if (leftVal == rightValue)
        {
            return true;
        }
        else
        {
            // On a mismatch, the message shows the computed left value, for example the prefix
            // followed by 24.
            StartCoroutine(incorrectAnime(alertStrArray[6] + leftVal));
            return false;
        }

    }

    /// <summary>
    /// Generates a random equation as tokens and returns it split into boxes. Each loop pass builds
    /// one candidate; flg becomes false to retry when no operator can be drawn, a division has no
    /// divisor other than 1 and itself, the left value leaves the chosen range, or the equation
    /// needs more than 10 boxes.
    /// </summary>
    private List<int> makeCalc()
    {
        calcList = new List<int>();
        bool flg = false;
        // lastVal is not reset per attempt, so the previous attempt's last operator decides
        // whether minValue, the lower bound for the first number and for multiply operands, is 2.
        // lastVal2 holds the previous operand and is reset each attempt.
        int lastVal = -1;
        int lastVal2 = -1;
        while (!flg)
        {
            flg = true;
            calcList.Clear();
            lastVal2 = -1;

            // tempMax is the exclusive upper bound for drawn numbers: 10, 100 or 1000 by
            // selMaxLevel, and 100 whenever four operators are drawn. tOpeNum is 1 to 4.
            int tempMax = 1000;
            if (selMaxLevel == 0) { tempMax = 10; } 
            else if (selMaxLevel == 1) { tempMax = 100; }

            int tOpeNum = UnityEngine.Random.Range(1, 5);
            if (tOpeNum == 4) {
                tempMax = 100;
            }

            int tValue = 0;
            int minValue = 1;
            if (lastVal == Const.HUGO_MULTI) { minValue = 2; }
            tValue = UnityEngine.Random.Range(minValue, tempMax);
            calcList.Add(tValue);
            for (int i = 0; i < tOpeNum; i++)
            {
                List<int> tempList = new List<int>();
                if(selHugoArray[0] == 1) { tempList.Add(Const.HUGO_PLUS); }
                if (selHugoArray[1] == 1) { tempList.Add(Const.HUGO_MINUS); }
                // Multiply is offered only when the previous operand isn't 1, and divide only when
                // the last number isn't 0; if no operator is both enabled and allowed, the attempt
                // is retried.
                if (selHugoArray[2] == 1 && lastVal2 != 1) { tempList.Add(Const.HUGO_MULTI); }
                if (selHugoArray[3] == 1 && calcList[calcList.Count - 1] != 0) { tempList.Add(Const.HUGO_DIV); }

                if (tempList.Count == 0)
                {
                    flg = false;
                    break;
                }

                int ope = tempList[UnityEngine.Random.Range(0, tempList.Count)];
                int tValue2 = 0;
                if (ope == Const.HUGO_MULTI)
                {
                    tValue2 = UnityEngine.Random.Range(minValue, tempMax);
                }
                else if (ope == Const.HUGO_DIV)
                {
                    // Divisors start as Const.HUGO_DIV_NUM and are replaced in the pass below.
                    tValue2 = Const.HUGO_DIV_NUM;
                }
                else
                {
                    tValue2 = UnityEngine.Random.Range(0, tempMax);
                }
                calcList.Add(ope);
                calcList.Add(tValue2);
                lastVal = ope;
                lastVal2 = tValue2;
            }

            if (flg)
            {
                // Fills in every divisor so the division is exact. dVal follows a multiply/divide
                // chain: when no chain runs, it starts at the number just before the divide; later
                // multiplies scale it, divides divide it, and plus or minus reset it to 0. For 8 ÷
                // ? × 3 ÷ ?, choosing 4 leaves 2, × 3 gives 6, and the second divisor is drawn
                // from the divisors of 6.
                int dVal = 0;
                for (int i = 0; i < calcList.Count - 2; i += 2)
                {
                    if (calcList[i + 1] == Const.HUGO_DIV)
                    {
                        if (dVal == 0)
                        {
                            dVal += calcList[i];
                        }

                        // Candidates are the divisors of dVal up to half of it, with 1 once and
                        // each other divisor eight times, then dVal itself; for 12 that is 1,
                        // eight each of 2, 3, 4 and 6, and 12, giving 34 entries. Exactly two
                        // entries means only 1 and dVal, so the attempt is retried; when dVal is 1
                        // the list is just 1.
                        List<int> divList = new List<int>();
                        for (int j = 1; j <= dVal / 2; j++)
                        {
                            if (dVal % j == 0)
                            {
                                divList.Add(j);
                                if (j != 1)
                                {
                                    divList.Add(j);                 //足し算が続くと最初の数が大きくなる確率が高くなるので割合を操作
                                    divList.Add(j);
                                    divList.Add(j);
                                    divList.Add(j);
                                    divList.Add(j);
                                    divList.Add(j);
                                    divList.Add(j);
                                }
                            }
                        }
                        divList.Add(dVal);
                        if (divList.Count == 2) { flg = false; break; }

                        tValue = divList[UnityEngine.Random.Range(0, divList.Count)];
                        calcList[i + 2] = tValue;

                        dVal = dVal / tValue;
                    }
                    else if (calcList[i + 1] == Const.HUGO_MULTI)
                    {
                        dVal *= calcList[i + 2];
                    }
                    else {
                        dVal = 0;
                    }
                }
            }


            int calcLeftVal = 0;
            if (flg)
            {
                // Evaluates a copy so calcList keeps its tokens; the answer must stay strictly
                // between -10 and 10, -100 and 100, or -1000 and 1000, by selMaxLevel.
                calcLeftVal = calcLeft(new List<int>(calcList)); 
                if (selMaxLevel == 0) {
                    if (calcLeftVal >= 10 || calcLeftVal <= -10) {
                        flg = false;
                    }
                }

                if (selMaxLevel == 1) {
                    if (calcLeftVal >= 100 || calcLeftVal <= -100) {
                        flg = false;
                    }
                }
                if (selMaxLevel == 2) {
                    if (calcLeftVal >= 1000 || calcLeftVal <= -1000) {
                        flg = false;
                    }
                }
            }
            if (flg)
            {
                // Counts boxes: one per operator and one per digit, plus the answer's characters
                // (including its minus) and one for the equal. For 12 + 3 × 4 that is 6, plus 2
                // for 24 and 1 for the equal, 9 boxes, so it is accepted; more than 10 is retried.
                int calcCount = 0;
                for (int i = 0; i < calcList.Count; i++)
                {
                    if (calcList[i] == Const.HUGO_PLUS || calcList[i] == Const.HUGO_MINUS || calcList[i] == Const.HUGO_MULTI || calcList[i] == Const.HUGO_DIV)
                    {
                        calcCount++;
                    }
                    else
                    {
                        calcCount += calcList[i].ToString().Length;
                    }
                }

                if (calcCount + calcLeftVal.ToString().Length + 1 <= 10)
                {
                    flg = true;
                    calcList.Add(Const.HUGO_EQUAL);
                    calcList.Add(calcLeftVal);
                }
                else
                {
                    flg = false;
                }
            }
        }


        // Turns the tokens into boxes: operator and equal codes at odd indices are copied, and
        // numbers at even indices are split into digits from the highest place, with a minus box
        // first for a negative answer.
        List<int> boxList = new List<int>();

        for (int i = 0; i < calcList.Count; i++)
        {
            // 記号は奇数番目（答えが記号のコードと同じ値のこともある）
            if (i % 2 == 1)
            {
                boxList.Add(calcList[i]);
            }
            else
            {
                int calcLength = calcList[i].ToString().Length;
                int calcVal = calcList[i];

                // calcLength counts the sign too, so a negative number spends its first iteration
                // on the minus box. For -307: minus, then 307 / 100 = 3, 7 / 10 = 0, and 7 % 10 =
                // 7, giving -, 3, 0, 7.
                for (int j = calcLength; j > 0; j--)
                {
                    if (calcVal < 0)
                    {
                        boxList.Add(Const.HUGO_MINUS);
                        calcVal *= -1;
                    }
                    else if (j != 1)
                    {
                        int tempUpper = (int)Mathf.Pow(10, j - 1);
                        boxList.Add(calcVal / tempUpper);
                        calcVal = calcVal % tempUpper;
                    }
                    else
                    {
                        boxList.Add(calcVal % 10);
                    }
                }
            }
        }

        return boxList;
    }

    /// <summary>
    /// Evaluates number/operator tokens with multiply and divide before plus and minus. It
    /// repeatedly collapses the leftmost multiply or divide into its result until none remain,
    /// returning 9999 at once if a division leaves a remainder, then folds plus and minus from left
    /// to right. For 12, +, 3, ×, 4: 3 × 4 = 12 leaves 12, +, 12, which gives 24. The caller's list
    /// is not changed.
    /// </summary>
    private int calcLeft(List<int> list)
    {
        List<int> tempList = new List<int>(list);

        bool flg = false;
        while (!flg)
        {
            flg = true;
            for (int i = 0; i < tempList.Count - 2; i++)
            {
                if (tempList[i + 1] == Const.HUGO_MULTI || tempList[i + 1] == Const.HUGO_DIV)
                {
                    flg = false;
                    int tempValue = 0;
                    if (tempList[i + 1] == Const.HUGO_MULTI)
                    {
                        tempValue = tempList[i] * tempList[i + 2];
                    }
                    else if (tempList[i + 1] == Const.HUGO_DIV)
                    {
                        // checkSum rejects a 0 directly after divide before calling here, and
                        // makeCalc only places divisors of at least 1.
                        if (tempList[i] % tempList[i + 2] != 0)
                        {
                            return 9999;
                        }

                        tempValue = tempList[i] / tempList[i + 2];
                    }
                    tempList.RemoveAt(i);
                    tempList.RemoveAt(i);
                    tempList[i] = tempValue;

                    break;
                }
            }
        }

        int rVal = tempList[0];
        for (int i = 0; i < tempList.Count - 2; i += 2)
        {
            if (tempList[i + 1] == Const.HUGO_PLUS)
            {
                rVal += tempList[i + 2];
            }
            else if (tempList[i + 1] == Const.HUGO_MINUS)
            {
                rVal -= tempList[i + 2];
            }
        }

        return rVal;
    }

    /// <summary>
    /// Creates and loads a new interstitial. The previous ad is destroyed only if it has closed,
    /// and the closed handler is attached to each new ad, so every close leads to a fresh load that
    /// addPlayCount can show.
    /// </summary>
    public void RequestInterstitial()
    {
        string ad_unit_id_android = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        //今のインテを削除し
        if (is_close_interstitial)
        {
            this.interstitial.Destroy();
        }

        this.interstitial = new InterstitialAd(ad_unit_id_android);
        this.request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);

        this.interstitial.OnAdClosed += HandleAdClosed;
        is_close_interstitial = false;
    }    


    /// <summary>
    /// Runs when the ad closes: flags it for destruction and loads the next one.
    /// </summary>
    void HandleAdClosed(object sender, EventArgs e)
    {
        is_close_interstitial = true;
        RequestInterstitial();
    }

    /// <summary>
    /// Renders the share objects through twCam into a 512 by 512 texture with a transparent
    /// background and saves them as a PNG under persistentDataPath. It waits one frame after
    /// changing the clear settings, and until the end of the frame after setting the target
    /// texture, so the camera has drawn into rt before ReadPixels copies it. Camera settings are
    /// restored and both textures destroyed afterwards.
    /// </summary>
    IEnumerator Capture()
    {
        // RenderTextureを作成
        rt = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        // カメラの設定
        Color backgroundColor = twCam.backgroundColor; // backgroundColorを保持しておく
        CameraClearFlags clearFlags = twCam.clearFlags; // clearFlagsを保持しておく
        twCam.clearFlags = CameraClearFlags.SolidColor;
        twCam.backgroundColor = new Color(0, 0, 0, 0);

        yield return null; // 1フレーム待つ

        // カメラの描写先をRenderTextureに設定
        twCam.targetTexture = rt;

        yield return new WaitForEndOfFrame(); // 1フレーム待つ

        // 1フレーム待って（WaitForEndOfFrameを使用して）、
        // RenderTextureに描写された画像にアクセス
        Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);

        // ReadPixels reads from RenderTexture.active, so rt must be made active first.
        RenderTexture.active = rt;

        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();

        // ファイルに出力
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        string filename = Application.persistentDataPath + "/calcfactory.png";
        // An existing file is replaced; File.Delete does nothing when the file is absent.
        File.Delete(filename);
        File.WriteAllBytes(filename, bytes);

        // 残りの設定
        twCam.targetTexture = null;
        // Restores twCam so it stops drawing into rt, which is then destroyed.
        twCam.backgroundColor = backgroundColor;
        twCam.clearFlags = clearFlags;
        RenderTexture.active = null;
        Destroy(rt);



    }
}
