/*
 * Holds the speed for one waypoint; LevelSerialize reads it from T... children into the speed
 * arrays.
 */
using UnityEngine;

public class TargetScript : MonoBehaviour {
    public float intervalSpeed;
}
