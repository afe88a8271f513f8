using System;
using UnityEngine;

/// <summary>
/// A frame of nine parts of Texture, positions given within TexRect: corners BorderSizeTex square,
/// side borders BorderSizeTex thick and BorderVerticalRepeatTex or BorderHorizontalRepeatTex long,
/// and the fill. On screen the frame is BorderWidth screen heights thick, and the borders and the
/// fill repeat at the corners' scale, the last copy cut to fit.
/// </summary>
public class ScalableTextureGuiContent : TextureGuiContent
{
    public Material FillMaterial;

    public Vector2 TopLeftCornerPosTex;
    public Vector2 TopRightCornerPosTex;
    public Vector2 BottomLeftCornerPosTex;
    public Vector2 BottomRightCornerPosTex;
    public Vector2 LeftBorderPosTex;
    public Vector2 RightBorderPosTex;
    public Vector2 TopBorderPosTex;
    public Vector2 BottomBorderPosTex;
    public Vector2 FillPosTex;

    public float BorderSizeTex;
    public float BorderVerticalRepeatTex;
    public float BorderHorizontalRepeatTex;
    public float FillHorizontalRepeatTex;
    public float FillVerticalRepeatTex;

    public float BorderWidth;

    float screenPerTexX;
    float screenPerTexY;

    public override void Draw(Rect rect, float aspect)
    {
        float w = BorderWidth / aspect;
        float h = BorderWidth;
        screenPerTexX = w / BorderSizeTex;
        screenPerTexY = h / BorderSizeTex;
        Rect inner = new Rect(rect.x + w, rect.y + h, rect.width - 2 * w, rect.height - 2 * h);
        float right = rect.x + rect.width - w;
        float top = rect.y + rect.height - h;

        BorderMaterial.mainTexture = Texture;
        BorderMaterial.SetPass(0);
        tile(new Rect(rect.x, top, w, h), TopLeftCornerPosTex, BorderSizeTex, BorderSizeTex);
        tile(new Rect(right, top, w, h), TopRightCornerPosTex, BorderSizeTex, BorderSizeTex);
        tile(new Rect(rect.x, rect.y, w, h), BottomLeftCornerPosTex, BorderSizeTex, BorderSizeTex);
        tile(new Rect(right, rect.y, w, h), BottomRightCornerPosTex, BorderSizeTex, BorderSizeTex);
        tile(new Rect(rect.x, inner.y, w, inner.height), LeftBorderPosTex, BorderSizeTex, BorderVerticalRepeatTex);
        tile(new Rect(right, inner.y, w, inner.height), RightBorderPosTex, BorderSizeTex, BorderVerticalRepeatTex);
        tile(new Rect(inner.x, top, inner.width, h), TopBorderPosTex, BorderHorizontalRepeatTex, BorderSizeTex);
        tile(new Rect(inner.x, rect.y, inner.width, h), BottomBorderPosTex, BorderHorizontalRepeatTex, BorderSizeTex);

        FillMaterial.mainTexture = Texture;
        FillMaterial.SetPass(0);
        tile(inner, FillPosTex, FillHorizontalRepeatTex, FillVerticalRepeatTex);
    }

    /// <summary>
    /// Covers area with copies of the texture part at pos, texWidth by texHeight.
    /// </summary>
    void tile(Rect area, Vector2 pos, float texWidth, float texHeight)
    {
        for (float y = 0; y < area.height; y += texHeight * screenPerTexY)
        {
            for (float x = 0; x < area.width; x += texWidth * screenPerTexX)
            {
                float width = Math.Min(texWidth * screenPerTexX, area.width - x);
                float height = Math.Min(texHeight * screenPerTexY, area.height - y);
                DrawQuad(new Rect(area.x + x, area.y + y, width, height),
                    new Rect(TexRect.x + pos.x * TexRect.width, TexRect.y + pos.y * TexRect.height,
                        width / screenPerTexX * TexRect.width, height / screenPerTexY * TexRect.height));
            }
        }
    }
}
