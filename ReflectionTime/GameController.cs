/*
 * Drives the menu and level flow. It keeps a static game state, stores the highest reached level
 * in the encrypted prefs under "maxlevel", and asks the LevelLoader on the same GameObject to
 * build that level. Each level switch moves every child of "LevelObjects" under "OldLevelObjects",
 * where LevelObjectDestroy shrinks and destroys it, so the next level can load at once. Four edge
 * frames are laid around the camera view from offsets, which the play and back-to-menu coroutines
 * animate inward and outward. Interstitial and rewarded ads are counted in PlayerPrefs and held
 * back by the adr flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class GameController : MonoBehaviour {


    public enum States {MENU, INIT, PLAYING, PASSED};
    /// <summary>
    /// Static so LevelLoader and LevelObjectControl can read it without a reference.
    /// LevelObjectControl keeps objects moving only while it is PLAYING or a GeneratorController
    /// exists.
    /// </summary>
    public static States CurrentState = States.MENU;

    public Transform[] frames;
    public Transform[] colliderframes;
    public float ReferenceCameraWidth;
    /// <summary>
    /// Distances for the left, right, top and bottom frames, in that order. Each is divided by
    /// ReferenceCameraWidth before it pushes a frame out from the view edge, so the array needs at
    /// least four entries.
    /// </summary>
    public float[] offsets;
    public Text levelText;
    public GameObject PassedLastLevel;
    public GameObject nextPanel;
    public GameObject topPanel;
    public GameObject mainPanel;
    public GameObject settingsPanel;
    public GameObject skip;
    public GameObject skipAD;
    public GameObject buyButton;
    public Text levelCounterText;
    [HideInInspector] public List<GameObject> ScoreObjects = new List<GameObject>();

    /// <summary>
    /// Frame count LevelObjectControl takes to grow a new object to its full scale.
    /// </summary>
    public int startLevelWaitFrame;

    /// <summary>
    /// Set after a completed rewarded video so no interstitial shows. It is cleared 0.2 s after the
    /// next level restart.
    /// </summary>
    public bool adr;

    private void Awake()
    {
        // Key and salt must be set before any encrypted pref below is read or written.
        CAntiCheatPrefs.SetPrefsKeyAndSalt();
        // On the first run this seeds the saved level at 1 and the death count at 0.
        if (!PelreVan.CryptedPlayerPrefs.CAntiPrefs.HasKey("maxlevel"))
        {
            PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("maxlevel", 1);
            PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("deadCounter", 0);
            PlayerPrefs.Save();
        }

        levelCounterText.text = PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel").ToString();
        SetFrames(frames);
        SetFrames(colliderframes);
    }
    /// <summary>
    /// Places frames[0..3] just outside the left, right, top and bottom edges of the main camera
    /// view and scales them to span it. ratio is the view width over ReferenceCameraWidth: a view
    /// 10 units wide with a reference of 5 gives every frame an x scale of 2. The parameter hides
    /// the field, so both frame arrays go through this code.
    /// </summary>
    void SetFrames(Transform[] frames)
    {
        Vector2 rightUp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector2 leftDown = Camera.main.ScreenToWorldPoint(Vector3.zero);
        float ratio = (rightUp - leftDown).x / ReferenceCameraWidth;
        Vector2 visibleSize = rightUp - leftDown;

        frames[0].position = new Vector3(leftDown.x - offsets[0] / ReferenceCameraWidth, Camera.main.transform.position.y, 0);
        frames[1].position = new Vector3(rightUp.x + offsets[1] / ReferenceCameraWidth, Camera.main.transform.position.y, 0);
        frames[2].position = new Vector3(Camera.main.transform.position.x, rightUp.y + offsets[2] / ReferenceCameraWidth - .6f, 0);
        frames[3].position = new Vector3(Camera.main.transform.position.x, leftDown.y - offsets[3] / ReferenceCameraWidth, 0);



        // The y scale is the view height for the side frames and the view width for the top and
        // bottom ones.
        frames[0].localScale = new Vector3(ratio, visibleSize.y, 1);
        frames[1].localScale = new Vector3(ratio, visibleSize.y, 1);
        frames[2].localScale = new Vector3(ratio, visibleSize.x, 1);
        frames[3].localScale = new Vector3(ratio, visibleSize.x, 1);
    }
    /// <summary>
    /// Only the visible frames follow the camera every frame. The collider frames move only in
    /// Awake and SetFramesAnim.
    /// </summary>
    private void Update()
    {
        SetFrames(frames);
    }
    public void SetiingOnOff(bool noOFF)
    {
        settingsPanel.SetActive(noOFF);
    }
    /// <summary>
    /// Returns to the menu. Running coroutines such as SetFramesAnim and TextUpdateAnim stop first,
    /// then BackMenuFrameAnim pushes the frames out and every level object is handed off to be
    /// shrunk and destroyed.
    /// </summary>
    public void BackButtonInput()
    {
        mainPanel.SetActive(true);
        topPanel.SetActive(false);
        StopAllCoroutines();
        ScoreObjects.Clear();
        CurrentState = States.MENU;
        levelCounterText.text = PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel").ToString();
        StartCoroutine(BackMenuFrameAnim());
        Transform oldObjects = GameObject.Find("OldLevelObjects").transform;
        Transform objects = GameObject.Find("LevelObjects").transform;
        // Reparenting child 0 removes it from objects, so the loop ends once all children are
        // moved. Each child needs a MonoBehaviour, a LevelObjectDestroy and a Rigidbody2D, and
        // switching off simulation keeps it from colliding while it shrinks.
        while (objects.childCount > 0)
        {
            objects.GetChild(0).GetComponent<MonoBehaviour>().StopAllCoroutines();
            objects.GetChild(0).GetComponent<LevelObjectDestroy>().StartDestroy();
            objects.GetChild(0).GetComponent<Rigidbody2D>().simulated = false;
            objects.GetChild(0).parent = oldObjects;
        }

    }
    /// <summary>
    /// With panel true it shows the next-level panel and clears the finished level. With panel
    /// false it hides that panel and starts maxlevel through RestartButtonInput(0).
    /// </summary>
    public void PlayNextLevel(bool panel)
    {
        if (PlayerPrefs.GetInt("ads") != 4)
        {
            // adamount counts level changes unless the ads pref is 4. After an ad shows, the count
            // is 1, so four more calls raise it to 5 and the next call can show an ad again,
            // provided one is available and adr is not set.
            if (PlayerPrefs.GetInt("adamount") >= 5 && !adr && Advertisements.Instance.IsInterstitialAvailable())
            {
                Advertisements.Instance.ShowInterstitial();
                PlayerPrefs.SetInt("adamount", 1);
                print("ad");
            }
            else
                PlayerPrefs.SetInt("adamount", PlayerPrefs.GetInt("adamount") + 1);
        }
        PlayerPrefs.SetInt("amountSet", 0);
        if (panel)
        {
            topPanel.SetActive(false);
            nextPanel.SetActive(true);

            // An ads pref of 4 also hides the buy button here and, below and in PlayButtonInput,
            // shows the plain skip button in place of the rewarded one.
            if (PlayerPrefs.GetInt("ads") == 4)
                buyButton.SetActive(false);
            Transform oldObjects = GameObject.Find("OldLevelObjects").transform;
            Transform objects = GameObject.Find("LevelObjects").transform;
            while (objects.childCount > 0)
            {
                objects.GetChild(0).GetComponent<MonoBehaviour>().StopAllCoroutines();
                objects.GetChild(0).GetComponent<LevelObjectDestroy>().StartDestroy();
                objects.GetChild(0).GetComponent<Rigidbody2D>().simulated = false;
                objects.GetChild(0).parent = oldObjects;
            }

        }
        else
        {
            nextPanel.SetActive(false);
            RestartButtonInput(0);
            topPanel.SetActive(true);

            if (PlayerPrefs.GetInt("ads") != 4)
            {
                skipAD.SetActive(true);
                skip.SetActive(false);
            }
            else
            {
                skipAD.SetActive(false);
                skip.SetActive(true);
            }
        }
    }


    /// <summary>
    /// The video's result arrives in CompleteMethod.
    /// </summary>
    public void AdSkip()
    {
        Advertisements.Instance.ShowRewardedVideo(CompleteMethod);
    }

    void CompleteMethod(bool completed, string advertiser)
    {
        Debug.Log("Closed rewarded from: " + advertiser + " -> Completed " + completed);
        // Only a fully watched video advances the level; adr then blocks the interstitial until
        // coroutine ClearAdrAfterDelay clears it.
        if (completed)
        {
            adr = true;
            SkipLevel();
        }
    }

    /// <summary>
    /// Raises maxlevel by one without the level being played and opens the next-level panel. The
    /// new level loads only when PlayNextLevel(false) runs.
    /// </summary>
    public void SkipLevel()
    {
        PlayerPrefs.SetInt("amountSet", 0);
        CurrentState = States.PASSED;
        PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("maxlevel", PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel") + 1);
        PlayNextLevel(true);
    }
    /// <summary>
    /// info 1 is a death reported by GameOverDetector: it refreshes the counter, hides the
    /// last-level screen and adds one to deadCounter. Every call then clears the current objects
    /// and loads maxlevel again.
    /// </summary>
    public void RestartButtonInput(int info)
    {
        if(info == 1)
        {
            GameObject.Find("GameController").GetComponent<GameController>().levelCounterText.text = PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel").ToString();
            PassedLastLevel.SetActive(false);
            PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("deadCounter", PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("deadCounter") + 1);
        }


        ScoreObjects.Clear();
        CurrentState = States.PLAYING;
        Transform oldObjects = GameObject.Find("OldLevelObjects").transform;
        Transform objects = GameObject.Find("LevelObjects").transform;
        while (objects.childCount > 0)
        {
            objects.GetChild(0).GetComponent<MonoBehaviour>().StopAllCoroutines();
            objects.GetChild(0).GetComponent<LevelObjectDestroy>().StartDestroy();
            objects.GetChild(0).GetComponent<Rigidbody2D>().simulated = false;
            objects.GetChild(0).parent = oldObjects;
        }
        ScoreObjects.Clear();
        // Load lowers maxlevel by one when no asset exists for it, so the comparison below reads
        // the value after loading.
        GetComponent<LevelLoader>().Load(PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel"));
        // The label fades only when its number differs from maxlevel. A death on the same level,
        // for example, leaves it unchanged.
        if (int.Parse(levelText.text) != PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel"))
            StartCoroutine(TextUpdateAnim());


        // adr therefore stays set through both PlayNextLevel calls that follow a rewarded skip,
        // the one that opens the panel and the one that starts the level, and clears 0.2 s after
        // this one.
        StartCoroutine(ClearAdrAfterDelay());

    }
    IEnumerator ClearAdrAfterDelay()
    {
        yield return new WaitForSeconds(0.2f);
        adr = false;
        PlayerPrefs.SetInt("amountSet", 0);
    }
    /// <summary>
    /// Once Load has lowered maxlevel on a missing asset, this reloads the last level that exists.
    /// </summary>
    public void PassedLastLevelButtonInput()
    {
        GetComponent<LevelLoader>().Load(PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel"));
    }
    /// <summary>
    /// Sets progress back to level 1 but leaves deadCounter and the in-game level label as they
    /// are.
    /// </summary>
    public void ResetGame()
    {
        PlayerPrefs.SetInt("amountSet", 0);
        PelreVan.CryptedPlayerPrefs.CAntiPrefs.SetInt("maxlevel", 1);
        levelCounterText.text = "1";
        
    }
    /// <summary>
    /// Sets INIT. LevelLoader.Load, which runs before SetFramesAnim's first yield, already sets
    /// PLAYING when the level asset exists.
    /// </summary>
    public void PlayButtonInput()
    {
        PlayerPrefs.SetInt("amountSet", 0);
        mainPanel.SetActive(false);
        CurrentState = States.INIT;
        StartCoroutine(SetFramesAnim());
        topPanel.SetActive(true);

        if (PlayerPrefs.GetInt("ads") != 4)
        {
            skipAD.SetActive(true);
            skip.SetActive(false);
        }
        else
        {
            skipAD.SetActive(false);
            skip.SetActive(true);
        }

    }
    /// <summary>
    /// offset starts at 2 and moves 0.08 per frame toward 0.5, so the frames slide inward over 19
    /// frames: 2, 1.92, and so on down to 0.56, then 0.5 ends the loop.
    /// </summary>
    IEnumerator SetFramesAnim()
    {
        float offset = 2;

        GetComponent<LevelLoader>().Load(PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel"));
        while (offset > 0.5f)
        {

            offsets[0] = offset;
            offsets[1] = offset;
            offsets[2] = offset;
            offsets[3] = offset;
            SetFrames(frames);
            SetFrames(colliderframes);
            offset = Mathf.MoveTowards(offset, 0.5f, 0.08f);
            yield return null;
        }
        // Once the frames are in place, this sets PLAYING again and shows maxlevel in the label.
        CurrentState = States.PLAYING;
        levelText.text = PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel").ToString();
    }
    /// <summary>
    /// Moves every offset toward 3.1 by 0.1 per frame, which takes 26 frames from 0.5. Only
    /// offsets[0] is tested, and only the visible frames pick the change up, through Update.
    /// </summary>
    IEnumerator BackMenuFrameAnim()
    {
        while (offsets[0] < 3.1f)
        {
            for (int i = 0; i < offsets.Length; i++)
                offsets[i] = Mathf.MoveTowards(offsets[i], 3.1f, 0.1f);
            yield return null;
        }
    }
    /// <summary>
    /// Lowers the label's alpha by 0.1 per frame until it is no longer positive, swaps in maxlevel,
    /// then raises it again. From full alpha, each half takes about 10 frames.
    /// </summary>
    IEnumerator TextUpdateAnim()
    {
        while (levelText.color.a > 0)
        {
            levelText.color -= new Color(0, 0, 0, 0.1f);
            yield return null;
        }
        levelText.text = PelreVan.CryptedPlayerPrefs.CAntiPrefs.GetInt("maxlevel").ToString();
        while (levelText.color.a < 1)
        {
            levelText.color += new Color(0, 0, 0, 0.1f);
            yield return null;
        }
    }
}
