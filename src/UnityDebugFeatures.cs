using torderia;
using torderia.Atlases;
using torderia.utils.debug.unity;
using torderia.utils.platforms;
using torderia.utils.platforms.languages;
using torderia.utils.unity;
using UnityEngine;

/// <summary>
/// Holds only a language list and a paused flag.
/// </summary>
public class UnityDebugFeatures : MonoBehaviour
{
    private string[] supportedLanguages;
    private bool paused = false;
}
