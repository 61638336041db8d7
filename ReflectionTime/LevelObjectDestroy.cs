/*
 * Shrinks an object to nothing over 30 frames, then destroys it. Non-player objects first stop
 * their LevelObjectControl animations so their scale and movement no longer change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelObjectDestroy : MonoBehaviour {

    public void StartDestroy()
    {
        if(tag != "Player")
            GetComponent<LevelObjectControl>().StopAllCoroutines();
        StartCoroutine(DestroyAnim());
    }
	IEnumerator DestroyAnim()
    {
        float step = Mathf.Abs(transform.localScale.x) / 30;
        while (transform.localScale.x > 0)
        {
            transform.localScale -= Vector3.one * step;
            yield return null;
        }
        Destroy(this.gameObject);
    }
}
