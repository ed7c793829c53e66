/*
 * Both Start and Update are empty, so the component changes nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RadarKeepScale : MonoBehaviour {

    void Start () {
    }

    void Update () {
    }
}
