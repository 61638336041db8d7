/*
 * Animates a level object. It grows from zero to its target scale over startLevelWaitFrame frames,
 * or 30 without a GameController, then loops through a closed path of points, moving and rescaling
 * toward each in turn. posX, posY and scale are indexed together, and intervalSpeed[i] is the
 * per-frame speed of the leg from point i to point i+1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelObjectControl : MonoBehaviour {
    public float intervalSpeed;


    public void StartObject(float targetScale, float[] posX, float[] posY, float[] scale, float[] intervalSpeed)
    {
        StartCoroutine(Anim(targetScale, posX, posY, scale, intervalSpeed));
    }

    IEnumerator Anim(float targetScale, float[] posX, float[] posY, float[] scale, float[] intervalSpeed)
    {
        transform.localScale = Vector3.zero;
        // A target of 1.2 over 30 frames gives a step of 0.04 per frame.
        float step = Mathf.Abs(targetScale - transform.localScale.x) / (GameObject.Find("GameController") != null ? GameObject.Find("GameController").GetComponent<GameController>().startLevelWaitFrame : 30);
        while (transform.localScale.x < targetScale)
        {
            transform.localScale += Vector3.one * step;
            yield return null;
        }
        // Snaps to the exact target because the last step can overshoot it.
        transform.localScale = Vector3.one * targetScale;
        StartCoroutine(TransformAnim(posX, posY, scale, intervalSpeed));
    }

    IEnumerator TransformAnim(float[] posX, float[] posY, float[] scale, float[] intervalSpeed)
    {

        int state = 0;
        while (GameController.CurrentState == GameController.States.PLAYING ||
            GameObject.Find("GeneratorController"))
        {

            // Index state - 1 wraps to the last point, so the leg into point 0 starts from the
            // final point. elapsedTime is the number of frames the leg takes: a distance of 3 at
            // speed 0.1 gives 30 frames, and scaleSpeed spreads the scale change over them.
            float elapsedTime = (new Vector2(posX[state], posY[state]) - new Vector2(posX[state - 1 >= 0 ? state - 1 : posX.Length - 1], posY[state - 1 >= 0 ? state - 1 : posX.Length - 1])).magnitude / intervalSpeed[state - 1 >= 0 ? state - 1 : intervalSpeed.Length - 1];
            float scaleSpeed = Mathf.Abs(scale[state - 1 >= 0 ? state - 1 : scale.Length - 1] - scale[state]) / elapsedTime;

            // Exact equality is reached because Vector2.MoveTowards lands on the target once it is
            // within one step.
            while (new Vector2(posX[state], posY[state]) != (Vector2)this.transform.position)
            {
                transform.localScale = Vector3.one * Mathf.MoveTowards(transform.localScale.x, scale[state], scaleSpeed);
                transform.position = Vector2.MoveTowards(this.transform.position, new Vector2(posX[state], posY[state]), intervalSpeed[state - 1 >= 0 ? state - 1 : intervalSpeed.Length - 1]);
                yield return null;
            }

            state++;
            if (state >= posX.Length)
                state = 0;

            yield return null;
        }

    


    }
}
