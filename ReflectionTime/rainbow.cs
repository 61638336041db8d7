/*
 * Shows s1, s2 and s3 one after another at 0.2 s steps, hides all three 0.2 s later and repeats,
 * giving a 0.8 s cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class rainbow : MonoBehaviour {
	IEnumerator Cycle()
    {
        yield return new WaitForSeconds(0.2f);
        s1.SetActive(true);
        yield return new WaitForSeconds(0.2f );
        s2.SetActive(true);
        yield return new WaitForSeconds(0.2f );
        s3.SetActive(true);
        yield return new WaitForSeconds(0.2f );
        s2.SetActive(false);
        s1.SetActive(false);
        s3.SetActive(false);
        // Starts a fresh run as this one ends, so only one loop is active at a time; it stops when
        // the game object is deactivated.
        StartCoroutine(Cycle());
    }
    
	// Use this for initialization
	void Start () {
        StartCoroutine(Cycle());
	}

    public GameObject s1;
    public GameObject s2;
    public GameObject s3;
    
}
