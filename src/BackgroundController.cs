/*
 * Passes the object's X and Z scale times ten to its material's _Resolution property at start.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour {

    void Start() {
        GetComponent<Renderer>().material.SetVector("_Resolution", new Vector4(transform.localScale.x * 10.0f, transform.localScale.z * 10.0f, 0, 0));
    }
}
