/*
 * Fills the game-over panel with localized text: a title chosen by how the player died, a line
 * giving the distance reached against the total, and the retry and menu button labels.
 */
using UnityEngine;
using TMPro;

public class FillGameover: MonoBehaviour {

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI buttonLeft, buttonRight;
    public TextMeshProUGUI descText;

    public void Fill(float progress, float total, PlayerDeathType type)
	{
        // Any other death type leaves the title unchanged.
        switch (type)
        {
            case PlayerDeathType.Overran:
                titleText.text = Localisation.GetLocaText("level/defeat");
                break;
            case PlayerDeathType.Falling:
                titleText.text = Localisation.GetLocaText("level/fall");
                break;
        }

        // Both values are truncated to int, so 12.9 of 50.0 shows as 12 and 50.
        descText.text = Localisation.GetLocaText("level/finalProgress", new Placeholder { Name = "%meters%", Value = ((int)progress).ToString() }, new Placeholder { Name = "%total%", Value = ((int)total).ToString()});

        buttonRight.text = Localisation.GetLocaText("level/retry");
        buttonLeft.text = Localisation.GetLocaText("level/menu");
    }
}
