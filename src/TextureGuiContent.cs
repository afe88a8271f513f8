using UnityEngine;

/// <summary>
/// Shows the TexRect part of Texture, which may be null, with BorderMaterial.
/// </summary>
public class TextureGuiContent : GuiContent
{
    public Texture2D Texture;
    public Material BorderMaterial;
    public Rect TexRect;

    public override void Draw(Rect rect, float aspect)
    {
        BorderMaterial.mainTexture = Texture;
        BorderMaterial.SetPass(0);
        DrawQuad(rect, TexRect);
    }
}
