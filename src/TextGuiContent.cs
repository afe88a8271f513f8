using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text in the glyphs of FontData, drawn with Font's material in Color: lines TextSize of the
/// element's height high, wrapped at FontData.BreakableChars to the element's width and placed by
/// Alignments (left and top where no flag says otherwise). A glyph's vert is in font units from
/// its line's top-left corner, y growing upward.
/// </summary>
public class TextGuiContent : GuiContent
{
    public Font Font;
    public FontData FontData;
    public GuiTextAlignments Alignments;
    public string Text;
    public float TextSize;
    public Color Color;

    public override void Draw(Rect rect, float aspect)
    {
        float lineHeight = TextSize * rect.height;
        float scaleY = lineHeight / FontData.Height;
        float scaleX = scaleY / aspect;
        List<string> lines = wrap(rect.width / scaleX);

        Font.material.SetPass(0);
        GL.Color(Color);
        float top = rect.y + rect.height;
        if (has(GuiTextAlignments.Bottom))
        {
            top = rect.y + lines.Count * lineHeight;
        }
        else if (has(GuiTextAlignments.VerticalCenter))
        {
            top = rect.y + (rect.height + lines.Count * lineHeight) / 2;
        }

        foreach (string line in lines)
        {
            float width = measure(line) * scaleX;
            float x = rect.x;
            if (has(GuiTextAlignments.Right))
            {
                x = rect.x + rect.width - width;
            }
            else if (has(GuiTextAlignments.HorizontalCenter))
            {
                x = rect.x + (rect.width - width) / 2;
            }
            foreach (char c in line)
            {
                FontData.Glyph glyph;
                if (FontData.GlyphMap.TryGetValue(c, out glyph))
                {
                    DrawQuad(new Rect(x + glyph.vert.x * scaleX, top + glyph.vert.y * scaleY, glyph.vert.width * scaleX, glyph.vert.height * scaleY), glyph.uv);
                    x += glyph.width * scaleX;
                }
            }
            top -= lineHeight;
        }
    }

    bool has(GuiTextAlignments alignment)
    {
        return (Alignments & alignment) != 0;
    }

    /// <summary>
    /// Breaks the text at '\n' and, where a line would be wider than maxWidth font units, at the
    /// last breakable character before; a single word wider than that keeps its own line.
    /// </summary>
    List<string> wrap(float maxWidth)
    {
        List<string> lines = new List<string>();
        foreach (string paragraph in Text.Split('\n'))
        {
            string line = null;
            foreach (string word in paragraph.Split(FontData.BreakableChars))
            {
                if (line != null && measure(line + " " + word) > maxWidth)
                {
                    lines.Add(line);
                    line = null;
                }
                line = line == null ? word : line + " " + word;
            }
            lines.Add(line);
        }
        return lines;
    }

    float measure(string line)
    {
        float width = 0;
        foreach (char c in line)
        {
            FontData.Glyph glyph;
            if (FontData.GlyphMap.TryGetValue(c, out glyph))
            {
                width += glyph.width;
            }
        }
        return width;
    }
}
