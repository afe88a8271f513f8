using UnityEngine;

/// <summary>
/// What a GuiElement shows. It draws itself with GL quads over its element's place, in LoadOrtho
/// space; aspect is the screen's width over its height.
/// </summary>
public abstract class GuiContent
{
    public abstract void Draw(Rect rect, float aspect);

    /// <summary>
    /// One quad over rect; texRect's x and y are the texture coordinates at rect's bottom-left
    /// corner, its width and height their change to the top-right corner.
    /// </summary>
    public static void DrawQuad(Rect rect, Rect texRect)
    {
        GL.Begin(GL.QUADS);
        GL.TexCoord2(texRect.x, texRect.y);
        GL.Vertex3(rect.x, rect.y, 0);
        GL.TexCoord2(texRect.x + texRect.width, texRect.y);
        GL.Vertex3(rect.x + rect.width, rect.y, 0);
        GL.TexCoord2(texRect.x + texRect.width, texRect.y + texRect.height);
        GL.Vertex3(rect.x + rect.width, rect.y + rect.height, 0);
        GL.TexCoord2(texRect.x, texRect.y + texRect.height);
        GL.Vertex3(rect.x, rect.y + rect.height, 0);
        GL.End();
    }
}
