/*
 * Plays sound effects and background music through the AudioSource components on this GameObject,
 * each gated by a saved on/off setting. initAction must run first, because it loads both settings
 * from PlayerPrefs and fills audioSources, which every play and stop call indexes. A setting of 1
 * means muted, and 0, the default when nothing is saved, means on. Callers change seKbn or bgmKbn
 * and then call saveSound to store the new value.
 */
using UnityEngine;
using DG.Tweening;

public class SoundMgr : MonoBehaviour {

    public AudioSource[] audioSources;
    public AudioClip[] acList;                                 //オーディオクリップリスト


    /// <summary>
    /// These are indexes into audioSources, so they must match the order of the AudioSource
    /// components on this GameObject; index 0 is the music source.
    /// </summary>
    public static int GAME_CLICK           = 1;
    public static int GAME_BTN               = 2;
    public static int GAME_ARM_MOVE         = 3;
    public static int GAME_ARM_CATCH        = 4;
    public static int GAME_BACK             = 5;
    public static int GAME_CORRECT            = 6;
    public static int GAME_LANE            = 7;
    public static int GAME_HINT             = 8;
    public static int GAME_ACTIVE            = 9;
    public static int GAME_INCORRECT = 10;
    public static int GAME_BGM               = 0;


    public float SE_VOLUME_BASE = 1.0f;
    public int seKbn;
    public int bgmKbn;

    private void Awake () { 
      
    }

    // Use this for initialization
    void Start () {
        


    }

    public void initAction()
    {
        seKbn = PlayerPrefs.GetInt(Const.DATA_SE, 0);
        bgmKbn = PlayerPrefs.GetInt(Const.DATA_BGM, 0);
        audioSources = GetComponents<AudioSource>();     //AudioSource配列に全AudioSourceコンポーネントを保存する
    }

    public void saveSound(string kbn)
    {
        // Any key other than SE or BGM saves nothing.
        if(kbn=="SE")
        {
            PlayerPrefs.SetInt(Const.DATA_SE, seKbn);
        }else if(kbn=="BGM")
        {
            PlayerPrefs.SetInt(Const.DATA_BGM, bgmKbn);
        }      
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void playSE(int index)
    {

        if(seKbn==1)return;

        AudioSource audioSource = audioSources[index];                  //配列のAudioSourceを代入
      
        audioSource.Play();                                        //SE再生
    }

    public void playBGM()
    {
        if(bgmKbn==1)return;

        AudioSource audioSource = audioSources[GAME_BGM];                  //配列のAudioSourceを代入
        // Checking isPlaying keeps repeated calls from restarting the track.
        if (!audioSource.isPlaying)audioSource.Play();
    }

    public void isBgmPlaying()
    {
    }

    /// <summary>
    /// This stops the source even when sound effects are muted.
    /// </summary>
    public void stopSE(int index)
    {
        AudioSource audioSource = audioSources[index];                  //配列のAudioSourceを代入
        if(audioSource.isPlaying)audioSource.Stop();
    }

}
