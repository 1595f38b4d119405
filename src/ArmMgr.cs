/*
 * Makes an arm's line and suction-cup image follow a selected panel, and animates them back to a
 * rest pose. While tPanelMgr is set, Update re-aims and re-sizes the line every frame and pins
 * kyubanImg just above the panel. backAnime and setDefault put the line and cup back at rest.
 * Distances are divided by gameMgr.scaleValue, which turns world distances back into local UI
 * units.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ArmMgr : MonoBehaviour
{
    public GameMgr gameMgr;

    public Image armImg;
    public Image kyubanImg;
    public Image lumpImg;

    [SerializeField]
    public PanelMgr tPanelMgr;

    [SerializeField]
    public float lineWidth = 10f;
    public RectTransform line = null;
    
    public bool isActive;

    public float armLength = 0f;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void setDefault()
	{
        this.line.rotation = Quaternion.Euler(0f, 0f, 0f);
        this.line.sizeDelta = new Vector2(lineWidth, 120f);
        this.kyubanImg.gameObject.transform.localPosition = new Vector2(0f, -(Const.ARM_HEIGHT+105f));
	}

    /// <summary>
    /// Tweens the line length from armLength down to 120 over 0.3 s and keeps the cup 20 units
    /// below the line's end. It ends with the cup at -140, the same spot setDefault uses. Rotation
    /// is not reset. If tPanelMgr is still set, Update rewrites the same line and cup every frame.
    /// </summary>
    public void backAnime()
	{
        float val = this.armLength;
        DOTween.To(
            () => val,
            n => {
                val = n;
                Vector2 sizeDelta = this.line.sizeDelta;
                sizeDelta.y = val;
                sizeDelta.x = lineWidth;
                this.line.sizeDelta = sizeDelta;
                this.kyubanImg.gameObject.transform.localPosition = new Vector2(0f, -(val+20f));
            },
            120f, 0.3f);
    }

    // Update is called once per frame
    void Update()
    {
        if (this.tPanelMgr != null)
        {
            Vector3 panelPos = this.tPanelMgr.gameObject.transform.position + new Vector3(0, 35f * this.gameMgr.scaleValue, 0);
            this.kyubanImg.gameObject.transform.position = panelPos;
            // Example with scaleValue 2, arm at y=500 and panel at y=300: the cup goes to y=370
            // and res is (0,100), which gives a line length of 50 local units.
            Vector3 res  = this.gameObject.transform.position - (panelPos +new Vector3(0, 15f * this.gameMgr.scaleValue, 0));
            this.line.position = this.gameObject.transform.position;
            Vector2 sizeDelta = this.line.sizeDelta;
            sizeDelta.y = res.magnitude / this.gameMgr.scaleValue;
            sizeDelta.x = lineWidth;
            this.line.sizeDelta = sizeDelta;
            // res points from the target point toward the arm, so the line's up axis turns to face
            // the arm.
            this.line.up = res;
        }
    }
}
