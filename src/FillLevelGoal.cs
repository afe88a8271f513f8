/*
 * Fills the level-complete panel with localized text, the artifact sprite and the crystal count.
 * It then chooses which of the four objects in btns are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillLevelGoal : MonoBehaviour {

    public Image artifact;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI crystalText;
    public TextMeshProUGUI buttonLeft, buttonRight, buttonMiddle, buttonNext;
    public TextMeshProUGUI subTitleText;
    public TextMeshProUGUI descText;
    public GameObject[] btns;

    public void Fill(int collectedCrystals, int totalCrystals, bool crystalsImproved, bool showLevelUnlock, bool wasFinalLevel, Sprite artifactSprite, int levelID)
	{
        // Shows the better of this run's count and the saved count; collecting 3 with 5 already
        // saved shows 5.
        if (collectedCrystals < PlayerData.GetCollectedCrystalsForLevel(levelID))
        {
            collectedCrystals = PlayerData.GetCollectedCrystalsForLevel(levelID);
        }
        crystalText.text = Localisation.GetLocaText("level/finalCrystals", new Placeholder { Name = "%collected%", Value = collectedCrystals.ToString() }, new Placeholder { Name = "%total%", Value = totalCrystals.ToString() });
        // The count turns pale yellow only when every crystal is collected.
        crystalText.color = collectedCrystals == totalCrystals ? new Color(0.9f, 0.9f, 0.6f) : Color.white;
        artifact.sprite = artifactSprite;
        var artifactDesc = Localisation.GetLocaText("artifact/" + levelID);
            if (showLevelUnlock) {
                // The unlock line names the following level, levelID + 1.
                artifactDesc = artifactDesc + "\n" + Localisation.GetLocaText("level/levelUnlocked", new Placeholder { Name = "%level%", Value = "" + (levelID+1) });
            }
            descText.text = artifactDesc;
            buttonRight.text = Localisation.GetLocaText("level/retry");
            buttonLeft.text = Localisation.GetLocaText("level/menu");
            buttonMiddle.text = Localisation.GetLocaText("level/continue");
            buttonNext.text = Localisation.GetLocaText("level/continue");
        subTitleText.text = Localisation.GetLocaText("level/goalReached");
        titleText.text = Localisation.GetLocaText("level/success");

        // By default the first two buttons are shown and the last two are hidden.
        btns[0].SetActive(true);
        btns[1].SetActive(true);
        btns[2].SetActive(false);
        btns[3].SetActive(false);
        // The final level shows only the third button. On any other level, collecting every
        // crystal swaps the second button for the fourth.
        if (wasFinalLevel)
        {
            btns[0].SetActive(false);
            btns[1].SetActive(false);
            btns[2].SetActive(true);
        }
        else if (collectedCrystals == totalCrystals)
        {
            btns[1].SetActive(false);
            btns[3].SetActive(true);
        }
    }
}
