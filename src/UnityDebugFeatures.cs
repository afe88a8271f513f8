/*
 * MonoBehaviour holding a private language list and a paused flag.
 */
using UnityEngine;

public class UnityDebugFeatures : MonoBehaviour
{
    private string[] supportedLanguages;
    private bool paused = false;
}
