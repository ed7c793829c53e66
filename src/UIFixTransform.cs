/*
 * Records the world rotation and local position at start and restores both in every LateUpdate,
 * undoing any change made to them during the frame.
 */
using UnityEngine;

public class UIFixTransform : MonoBehaviour {

    Quaternion rotation;
    Vector3 pos;
    private void Start()
    {
        rotation = transform.rotation;
        pos = transform.localPosition;
    }
    void LateUpdate()
    {
        transform.rotation = rotation;
        transform.localPosition = pos;
        
    }
}
