/*
 * Ends a try when an object tagged Player enters this trigger. With a GameController present, it
 * restarts the level as a death and plays the death sound; without one, it freezes every player
 * and logs a warning.
 */
using UnityEngine;

public class GameOverDetector : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.tag == "Player")
        {
            if (GameObject.Find("GameController"))
            {
                GameObject.Find("GameController").GetComponent<GameController>().RestartButtonInput(1);
                GameObject.Find("GameController").GetComponent<Sounds>().PlayDeath();
            }
            else
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
                {
                    go.GetComponent<Rigidbody2D>().simulated = false;
                }
                Debug.LogWarning("Game Over!");
            }
        }
    }
}
