/*
 * On Start, replaces the sibling TextMeshProUGUI text with the localised text for locaKey.
 */
using UnityEngine;
using TMPro;

public class ReplaceKey : MonoBehaviour {
    public string locaKey;
    // Use this for initialization
    void Start()
    {
        GetComponent<TextMeshProUGUI>().text = Localisation.GetLocaText(locaKey);
    }
}
