/*
 * Plain data holder for one answer panel: its image, text, button, selected flag and answer index.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelMgr : MonoBehaviour {

	public Image panelImg;
	public Text panelText;
	public Button panelBtn;

	//선택 여부
	public bool isSel;

	//답변 인덱스
	public int val;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
