/*
 * Drives the player body: it grows the body in and launches it at level start, makes each click a
 * fixed upward jump, caps its speed, reverses its horizontal motion off side walls, and counts the
 * score objects it touches until the level is passed. LevelSerialize calls StartPlayerObject,
 * which runs PlayerAnim with physics off until the body reaches full size. Touches are tallied in
 * the ScoreObjects list of the GameController, or of the GeneratorController's LevelSerialize when
 * no GameController exists, against a target kept in the amountSet preference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelreVan.CryptedPlayerPrefs;

public class PlayerControl : MonoBehaviour {
    /// <summary>
    /// Holds the x velocity from the last Update, used after a side-wall hit because the collision
    /// has already changed the current velocity.
    /// </summary>
    float lastSpeed;
    public Vector2 StartForce;
    public float clickForceScale;
    public void StartPlayerObject(Vector2 force, float targetScale)
    {
        StartCoroutine(PlayerAnim(force, targetScale));
    }
    IEnumerator PlayerAnim(Vector2 force, float targetScale)
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Rigidbody2D>().simulated = false;
        transform.localScale = Vector3.zero;
        // Growth is linear from zero over the wait frames: a targetScale of 1.5 over 30 frames
        // adds 0.05 per frame; with a targetScale of 0 or less the loop is skipped.
        float step = Mathf.Abs(targetScale - transform.localScale.x) / (GameObject.Find("GameController") != null ? GameObject.Find("GameController").GetComponent<GameController>().startLevelWaitFrame : 30);
        while(transform.localScale.x < targetScale)
        {
            transform.localScale += Vector3.one * step;
            yield return null;
        }
        // Snaps to the exact size, since the last step can overshoot.
        transform.localScale = Vector3.one * targetScale;
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().simulated = true;
        GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
    }
    void Update()
    {
        lastSpeed = GetComponent<Rigidbody2D>().velocity.x;
		if(Input.GetMouseButtonDown(0))
        {
            // Vertical speed is cleared first, so each click gives the same jump however fast the
            // body was falling.
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0);
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * clickForceScale, ForceMode2D.Impulse);
        }
    }
    void FixedUpdate()
    {
        // Caps each velocity axis at ±20 units per second after the physics forces are applied.
        GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Clamp(GetComponent<Rigidbody2D>().velocity.x, -20f, 20f), Mathf.Clamp(GetComponent<Rigidbody2D>().velocity.y, -20, 20));
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        List<GameObject> ScoreObjects;

        if (GameObject.Find("GameController")){
            ScoreObjects = GameObject.Find("GameController").GetComponent<GameController>().ScoreObjects;
        }
        else
        {
            ScoreObjects = GameObject.Find("GeneratorController").GetComponent<LevelSerialize>().ScoreObjects;
        }


        // Runs on any trigger; a value of 0 means no target is set yet, so the target becomes the
        // number of ScoreObject-tagged objects present now.
        if (PlayerPrefs.GetInt("amountSet") == 0)
        {
            PlayerPrefs.SetInt("amountSet", GameObject.FindGameObjectsWithTag("ScoreObject").Length);
        }


        if (col.gameObject.tag == "ScoreObject")
        {
          
            col.GetComponent<LevelObjectDestroy>().StartDestroy();
            

          
            if (GameObject.Find("GameController"))
                GameObject.Find("GameController").GetComponent<Sounds>().PlayRain();
            // Each score object is counted only once, even if it triggers again.
            if (!ScoreObjects.Contains(col.gameObject))
            {
                ScoreObjects.Add(col.gameObject);
            }


            // Level passed: the target is reset to 0 so that the next level recounts it.
            if (PlayerPrefs.GetInt("amountSet") <= ScoreObjects.Count)
            {

                PlayerPrefs.SetInt("amountSet", 0);
                



                if (GameObject.Find("GameController"))
                {
                    GameController.CurrentState = GameController.States.PASSED;
                    CAntiPrefs.SetInt("maxlevel", CAntiPrefs.GetInt("maxlevel") + 1);
                    GameObject.Find("GameController").GetComponent<GameController>().PlayNextLevel(true);
                    print(CAntiPrefs.GetInt("maxlevel"));

                    // highest goes up only when the stored leveld equals the new maxlevel.
                    if(PlayerPrefs.GetInt("leveld") == CAntiPrefs.GetInt("maxlevel"))
                    {
                        PlayerPrefs.SetInt("highest", PlayerPrefs.GetInt("highest") + 1);
                    }
                    
                }
                else
                {
                    // Without a GameController, physics stops and the warning is logged only on
                    // the first pass.
                    GetComponent<Rigidbody2D>().simulated = false;
                    if (GameController.CurrentState != GameController.States.PASSED)
                    {
                        Debug.LogWarning("Level Passed!");

                    }
                    GameController.CurrentState = GameController.States.PASSED;
                }

            }

        }
    }
    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.tag == "Wall")
        {
            if (GameObject.Find("GameController"))
                GameObject.Find("GameController").GetComponent<Sounds>().Playbounce();
        }
        if(col.gameObject.tag == "SideWalls")
        {
            // Sends the body back with its pre-impact horizontal speed reversed, so 7 becomes −7,
            // and keeps the current vertical speed.
            GetComponent<Rigidbody2D>().velocity = new Vector2(-lastSpeed, GetComponent<Rigidbody2D>().velocity.y);
        }

    }
}
