/*
 * Opens social profiles and store pages. Each social link first tries the native app link, then
 * falls back to the web page if the game still has focus one second later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Social : MonoBehaviour {
    
    /// <summary>
    /// True while the game has lost focus or is paused, as set by the two callbacks below.
    /// </summary>
    public  bool mIsAppLeft;
	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    void OnApplicationFocus(bool hasFocus)
    {
        mIsAppLeft = !hasFocus;
    }
    void OnApplicationPause(bool pauseStatus)
    {
        mIsAppLeft = pauseStatus;
    }
    
    
    public void Facebook()
    {
       
        StartCoroutine(OpenFacebook());
    }
    IEnumerator OpenFacebook()
    {
        Application.OpenURL("fb://profile/000000000000000");
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds back the fallback.
        yield return new WaitForSeconds(1f);
        // Leaving the game means the app opened; the flag is reset so that the next attempt starts
        // clean.
        if (mIsAppLeft)
        {
            mIsAppLeft = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/weltevel");

        }
    }
    
    public void Twitter()
    {

        StartCoroutine(OpenTwitter());
    }
    IEnumerator OpenTwitter()
    {
        Application.OpenURL("twitter:///user?screen_name=weltevel");
        yield return new WaitForSeconds(1f);
        if (mIsAppLeft)
        {
            mIsAppLeft = false;
        }
        else
        {
            Application.OpenURL("http://www.twitter.com/weltevel");

        }
    }
    
    /// <summary>
    /// Store links open directly, with no fallback.
    /// </summary>
    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.weltevel.burstjump");
    }
    public void Bowling()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.weltevel.drawbowling");
    }
    
    public void Solnedex()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }
}
