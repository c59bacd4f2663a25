/*
 * MonoBehaviour holding only a private scene-name string, with no methods.
 */
using UnityEngine;

public class MyUmeng : MonoBehaviour {
    string crtSceneName;
}
