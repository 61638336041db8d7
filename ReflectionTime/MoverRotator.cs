/*
 * Spins an object about z and/or swings it back and forth between its start position and a target
 * transform.
 */
using UnityEngine;

namespace ReflectionTime
{
    public class MoverRotator : MonoBehaviour
    {

        public bool isRotate;
        public bool isMovable;
        public float rotateSpeed;
        public float moveSpeed;
        float startTime;
        public Transform endPos;
        Vector3 startPos;

        void Start()
        {
            startPos = transform.position;
        }

        void Update()
        {
            if (isRotate)
            {
                // Turns 10 × rotateSpeed degrees per second, so a rotateSpeed of 3 gives 30.
                transform.Rotate(Vector3.forward * Time.deltaTime * 10 * rotateSpeed);
            }

            if (isMovable)
            {
                startTime += Time.deltaTime * 2;
                // The factor (sin(startTime·moveSpeed + π/2) + 1) / 2 starts at 1, so the object
                // begins at endPos and completes a cycle every π / moveSpeed seconds, about 3.14 s
                // for a moveSpeed of 1; endPos is read every frame, so the path follows it if it
                // moves.
                transform.position = Vector3.Lerp(startPos, endPos.position, ((Mathf.Sin(startTime * moveSpeed + Mathf.PI / 2f) + 1f) / 2f));
            }
        }
    }
}
