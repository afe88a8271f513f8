/*
 * After the camera renders, draws the level and then the GUI over it, each only when its component
 * exists and is enabled.
 */
using UnityEngine;

public class RenderManager : MonoBehaviour
{

    private LevelRenderer levelRenderer;
    private GameGuiManager guiRenderer;


    void Start()
    {
        levelRenderer = GetComponent<LevelRenderer>();
        guiRenderer = GetComponent<GameGuiManager>();
    }


    void OnPostRender()
    {
        if (levelRenderer && levelRenderer.enabled)
        {
            levelRenderer.Render();
        }
        if (guiRenderer && guiRenderer.enabled)
        {
            guiRenderer.Render();
        }
    }

}
