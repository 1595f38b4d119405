/*
 * Central constants shared across the game: saved-data key names, colour hex codes, layout
 * heights, operator and box type codes, and ad counts. retKigoStr turns an operator code into its
 * display character. ColorConverter turns the hex strings into Unity Colors, and BtnMgr and the
 * arm layout both read from here. MonoPInvokeCallbackAttribute is an empty attribute that accepts
 * a type and stores nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AOT;
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    /// <summary>
    /// The type argument is taken and discarded, so the attribute only marks the method it is
    /// placed on.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type type) { }
}
public class Const : MonoBehaviour
{
    /********
     * AD
     ********/
    public const string AD_ADMOB_INT_IOS = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string AD_ADMOB_INT_ANDROID = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
    public const string AD_ADMOB_BAN_IOS = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string AD_ADMOB_BAN_ANDROID = "ca-app-pub-XXXXXXXXXXXXXXXX/ZZZZZZZZZZ";

    /// <summary>
    /// Key names for stored values. Each key string equals its constant's name.
    /// </summary>
    public const string DATA_CLEAR_COUNT = "DATA_CLEAR_COUNT";
    public const string DATA_MAX_LEVEL = "DATA_MAX_LEVEL";
    public const string DATA_STAGE_LEVEL = "DATA_STAGE_LEVEL";
    public const string DATA_HUGO_LEVEL = "DATA_HUGO_LEVEL";
    public const string DATA_BGM = "DATA_BGM";
    public const string DATA_SE = "DATA_SE";
    public const string DATA_PLAY_COUNT = "DATA_PLAY_COUNT";
    public const string DATA_INIT_TITLE = "DATA_INIT_TITLE";
    public const string DATA_INIT_GAME = "DATA_INIT_GAME";
    public const string DATA_INIT_SETTING = "DATA_INIT_SETTING";

    /********
     * COLOR
     ********/
    public const string COLOR_BTN_ON = "#fed330";
    /// <summary>
    /// These colour codes are HTML-style hex strings meant for ColorConverter.
    /// </summary>
    public const string COLOR_BTN_OFF = "#2bcbba";
    public const string COLOR_BTN_INACTIVE = "#778ca3";
    public const string COLOR_BTN_SOUND = "#26DE81";
    public const string COLOR_BTN_MAX = "#A55EEA";
    public const string COLOR_BTN_STAGELEVEL = "#FC5C65";
    public const string COLOR_BTN_KIGO = "#F7B731";
    
    public const string COLOR_YELLOW = "#FDCB6E";
    public const string COLOR_WHITE = "#ECEEF1";
    /// <summary>
    /// The eight-digit form adds an alpha byte, so 00 makes this white fully transparent.
    /// </summary>
    public const string COLOR_WHITE_A = "#ECEEF100";

    public const string COLOR_LUMP_ACTIVE = "#fc5c65";
    public const string COLOR_LUMP_CLEAR = "#45aaf2";

    public const string COLOR_ACTIVE_OFF = "#D1D8E0";
    public const string COLOR_ACTIVE_ON = "#fc5c65";

    public const string COLOR_PANEL_NUM = "#20bf6b";
    public const string COLOR_PANEL_EUQAL = "#fed330";
    public const string COLOR_PANEL_HUGO = "#4b7bec";


    /**************
     * EXPANSION
     **************/
    public const float LANE_WIDTH = 700f;
    /// <summary>
    /// setDefault places the cup at -(35+105) = -140, which backAnime also reaches when the line is
    /// 120 long.
    /// </summary>
    public const float ARM_HEIGHT = 35f;

    public const float LANE_UP_HEIGHT = -158f;
    public const float LANE_DOWN_HEIGHT = -380f;

    public const float PANEL_UP_HEIGHT = -99f;
    public const float PANEL_DOWN_HEIGHT = -230f;

    //hugoの記号
    public const int HUGO_PLUS = -90;
    /// <summary>
    /// These operator codes are negative. retKigoStr maps all but HUGO_DIV_NUM to a character.
    /// </summary>
    public const int HUGO_MINUS = -91;
    public const int HUGO_MULTI = -92;
    public const int HUGO_DIV = -93;
    public const int HUGO_EQUAL = -94;
    public const int HUGO_DIV_NUM = -95;

    //BOXのタイプ
    public const int BOX_NUM = 0;           //数字
    /// <summary>
    /// Box type codes run from 0 to 5, each a distinct integer.
    /// </summary>
    public const int BOX_KIGO = 1;          //記号
    public const int BOX_EQUAL = 2;         //イコール
    public const int BOX_KOTEI = 3;         //固定数
    public const int BOX_SETTING_KIGO = 4;  //SETTINGの記号
    public const int BOX_SETTING_SOUND = 5; //SETTINGのサウンド
    //BOXのタイプ

    /*****
     * AD
     *****/
    public const int AD_COUNT_HINT = 2;
    public const int AD_COUNT_NEXT = 5;
    public const int AD_COUNT_MAX = 35;
    /*****
     * AD
     *****/

    public static string retKigoStr(int val)
	{
        // Any code without a case, including HUGO_DIV_NUM or a digit, returns this empty string.
        string kigoStr = string.Empty;

        if (val == HUGO_EQUAL)
		{
            kigoStr = "=";
		}
		else if (val == HUGO_PLUS)
		{
            // The plus sign is full-width.
            kigoStr = "＋";
        }
		else if (val == HUGO_MINUS)
        {
            // The minus is shown with the long-vowel mark "ー" rather than a hyphen.
            kigoStr = "ー";
        }
        else if (val == HUGO_DIV)
        {
            kigoStr = "÷";
        }
        else if (val == HUGO_MULTI)
        {
            kigoStr = "×";
        }

        return kigoStr;
	}

    /// <summary>
    /// Parses a hex code such as "#fed330" or the eight-digit "#ECEEF100" into a Color.
    /// </summary>
    public static Color ColorConverter(string ColorCode)
    {
        Color col;
        // A failed parse is ignored and whatever value TryParseHtmlString wrote to col is
        // returned.
        if (!ColorUtility.TryParseHtmlString(ColorCode, out col)) {

        }
        return col;
    }
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
