using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the level with GL in LoadOrtho space, the screen being UnitsHigh units high (the planes
/// and one below the floor, y growing downward) and starting ViewBehind units behind scrollX. The
/// player stands on the floor's top edge; its animation picks a row of the player texture.
/// </summary>
public class LevelRenderer : MonoBehaviour
{
    const float UnitsHigh = (int)Niveau.PlaneCount + 1;
    const float ViewBehind = 3.0f;
    /// <summary>
    /// In the player's frame the feet are at y = 2 on the floor's top edge.
    /// </summary>
    const float PlayerFrameToLevelY = (int)Niveau.Floor - 2.0f;

    public Vector3 boulderPosition;
    public Vector3 playerPosition;
    public float scrollX;
    public PlayerAnimation playerAnimation;
    public Material material;

    LevelLogic level;
    readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
    float left;
    float unitsWide;

    void Start()
    {
        level = GetComponent<LevelLogic>();
    }

    public void Render()
    {
        GL.PushMatrix();
        GL.LoadOrtho();

        left = scrollX - ViewBehind;
        unitsWide = UnitsHigh * Screen.width / Screen.height;
        for (int x = (int)Math.Floor(left); x < left + unitsWide; x++)
        {
            // The background first, so that the planes and the items are drawn over it.
            drawCell(Niveau.Background, x, 0, UnitsHigh);
            for (Niveau plane = 0; plane < Niveau.PlaneCount; plane++)
            {
                drawCell(plane, x, (int)plane, 1);
            }
            LevelElementReference item = level.GetElementReference(Niveau.Item, x);
            if (item != null)
            {
                draw(item.Element.name, new Rect(0, 0, 1, 1), x, item.ItemY + PlayerFrameToLevelY, 1, 1);
            }
        }

        int animations = (int)PlayerAnimation.DeadColliding + 1;
        float playerHeight = playerAnimation == PlayerAnimation.Sliding ? 1.0f : 2.0f;
        draw("player", new Rect(0, (float)playerAnimation / animations, 1, 1.0f / animations),
            playerPosition.x, (int)Niveau.Floor + playerPosition.y - playerHeight, 1, playerHeight);
        draw("boulder", new Rect(0, 0, 1, 1), boulderPosition.x - 2.0f, (int)Niveau.Floor - 2.0f, 2, 2);

        GL.PopMatrix();
    }

    void drawCell(Niveau plane, int x, float y, float height)
    {
        LevelElementReference cell = level.GetElementReference(plane, x);
        if (cell != null)
        {
            draw(cell.Element.name, new Rect(0, 0, 1, 1), x, y, 1, height);
        }
    }

    /// <summary>
    /// Draws a texture of Tiles + TileResolution over a box in level units, y being its top.
    /// </summary>
    void draw(string texture, Rect texRect, float x, float y, float width, float height)
    {
        if (!textures.ContainsKey(texture))
        {
            textures[texture] = Resources.Load("Tiles" + ResolutionManager.TileResolution + "/" + texture) as Texture2D;
        }
        material.mainTexture = textures[texture];
        material.SetPass(0);
        GuiContent.DrawQuad(new Rect((x - left) / unitsWide, 1 - (y + height) / UnitsHigh, width / unitsWide, height / UnitsHigh), texRect);
    }
}
