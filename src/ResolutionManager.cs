/*
 * Picks tile and artifact texture sizes once, lazily, from the larger screen side. The first read
 * of either property runs initialize, and later screen changes are ignored. The artifact size is
 * always half the tile size.
 */
using UnityEngine;

public static class ResolutionManager
{
    private static bool initialized = false;

    private static int tileResolution;
    private static int artifactResolution;

    /// <summary>
    /// This should be a power of two.
    /// </summary>
    public static int TileResolution
    {
        get
        {
            if (!initialized)
            {
                initialize();
            }
            return tileResolution;
        }
    }

    /// <summary>
    /// This should be a power of two.
    /// </summary>
    public static int ArtifactResolution
    {
        get
        {
            if (!initialized)
            {
                initialize();
            }
            return artifactResolution;
        }
    }

    private static void initialize()
    {
        float maxSize = Mathf.Max(Screen.width, Screen.height);
        float tileWidth = 1.875f;

        // tileWidth is the number of screen-lengths per tile used to estimate pixels per tile. For
        // example, 1920/1.875 = 1024, above 767, so 1024 and 512; 1280 gives 682.7, so 512 and
        // 256; 640 gives 341.3, so 256 and 128.
        float tilePixels = maxSize / tileWidth;

        // The VRAM size is only logged; it plays no part in the choice.
        Debug.Log("Available VRAM: " + SystemInfo.graphicsMemorySize + " MB");
        if (tilePixels > 768 - 1)
        {
            Debug.Log("Using Tiles1024, Artifacts512");
            tileResolution = 1024;
            artifactResolution = 512;
        }
        else if (tilePixels > 384 - 1)
        {
            Debug.Log("Using Tiles512, Artifacts256");
            tileResolution = 512;
            artifactResolution = 256;
        }
        else
        {
            Debug.Log("Using Tiles256, Artifacts128");
            tileResolution = 256;
            artifactResolution = 128;
        }

        initialized = true;
    }
}
