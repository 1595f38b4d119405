/*
 * A pressable button that shows a pressed look on pointer down and, on pointer up, restores it and
 * reports btnName to gameMgr.pushMainBtn. If btnOnSp is assigned, the button swaps sprites.
 * Otherwise it tints the image, plus the optional text and sub-image, with the shared on/off
 * colours. When isEnable is false, both presses are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnMgr : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public GameMgr gameMgr;
    public Sprite btnOnSp;
    public Sprite btnOffSp;
    public string btnName;
    public Image btnImg;
    public Text subText;
    public Image subImg;
    public bool isEnable;

    public GameObject btnBtnObj;

    public void OnPointerDown(PointerEventData data)
    {
        if (!isEnable) return;
        // btnOnSp picks the mode: with an on sprite, no colours are changed. Without one, btnOffSp
        // is never used.
        if (this.btnOnSp != null)
        {
            btnImg.sprite = btnOnSp;
        }
	    else
		{
            this.btnImg.color = Const.ColorConverter(Const.COLOR_BTN_ON);
            if (this.subText != null) this.subText.color = Const.ColorConverter(Const.COLOR_BTN_ON);
            if (this.subImg != null) this.subImg.color = Const.ColorConverter(Const.COLOR_BTN_ON);
        }
    }
    /// <summary>
    /// Unity delivers pointer-up to the object that got the pointer-down, so this still reports the
    /// press after the pointer moves off the button.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        if (!isEnable) return;

        if (this.btnOnSp != null)
        {
            btnImg.sprite = this.btnOffSp;
        }
        else
        {
            this.btnImg.color = Const.ColorConverter(Const.COLOR_BTN_OFF);
            if (this.subText != null) this.subText.color = Const.ColorConverter(Const.COLOR_BTN_OFF);
            if (this.subImg != null) this.subImg.color = Const.ColorConverter(Const.COLOR_BTN_OFF);
        }
        // Reporting happens on release, not on press.
        this.gameMgr.pushMainBtn(this.btnName);
    }

    public void OnDrag(PointerEventData data)
    {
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
