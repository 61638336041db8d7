/*
 * Prepares menu sprites and texts before rendering and restores them afterwards. PreRendering
 * gives the three level sprites random z rotations, fills the level and death-count texts from
 * encrypted preferences, and raises the alpha of five colours by 1; PostRendering lowers the same
 * alphas by 1. The two must run as a pair and in that order, or the alpha changes accumulate.
 */
using UnityEngine;
using PelreVan.CryptedPlayerPrefs;

public class MenuShareScript : MonoBehaviour {
    public SpriteRenderer levelLarge;
    public SpriteRenderer levelMiddle;
    public SpriteRenderer levelSmall;
    public TextMesh levelText;
    public SpriteRenderer levelTextBackground;
    public UnityEngine.UI.Text deadCounter;
    void PreRendering()
    {
        levelLarge.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        levelMiddle.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        levelSmall.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        levelText.text = CAntiPrefs.GetInt("maxlevel").ToString();
        // Unity adds colours per channel without clamping, so an alpha of 0 becomes 1 here and
        // PostRendering brings it back to 0.
        levelLarge.color += new Color(0, 0, 0, 1);
        levelMiddle.color += new Color(0, 0, 0, 1);
        levelSmall.color += new Color(0, 0, 0, 1);
        levelText.color += new Color(0, 0, 0, 1);
        levelTextBackground.color += new Color(0, 0, 0, 1);
        deadCounter.text = CAntiPrefs.GetInt("deadCounter").ToString() + " DEAD";
    }
    void PostRendering()
    {
        levelLarge.color -= new Color(0, 0, 0, 1);
        levelMiddle.color -= new Color(0, 0, 0, 1);
        levelSmall.color -= new Color(0, 0, 0, 1);
        levelText.color -= new Color(0, 0, 0, 1);
        levelTextBackground.color -= new Color(0, 0, 0, 1);
    }
}
