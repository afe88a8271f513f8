using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the loaded level. A level file in Resources/Levels has one row per plane in Niveau order,
/// one character a unit, then a row whose G marks the goal's column; each row's cells follow its
/// '|'. The characters are defined in Levels/Legend, a space being an empty cell.
/// </summary>
public class LevelLogic : MonoBehaviour
{
    public const int LevelCount = 5;

    public int LevelId { get; private set; }
    public float Goal { get; private set; }
    public int TotalCrystals { get; private set; }

    LevelElementReference[,] cells;

    public void LoadLevel(int id)
    {
        Dictionary<char, LevelElement> legend = loadLegend();
        List<KeyValuePair<string, string>> rows = readRows("Levels/" + id);

        int width = 0;
        foreach (KeyValuePair<string, string> row in rows)
        {
            width = Math.Max(width, row.Value.Length);
        }

        cells = new LevelElementReference[(int)Niveau.Count, width];
        TotalCrystals = 0;
        for (int plane = 0; plane < (int)Niveau.Count; plane++)
        {
            for (int x = 0; x < rows[plane].Value.Length; x++)
            {
                LevelElement element;
                if (legend.TryGetValue(rows[plane].Value[x], out element))
                {
                    cells[plane, x] = new LevelElementReference { Element = element, StartX = x, StartY = plane, ItemY = element.itemY };
                    if (element.isCrystal)
                    {
                        TotalCrystals++;
                    }
                }
            }
        }
        Goal = rows[(int)Niveau.Count].Value.IndexOf('G');
        LevelId = id;
    }

    /// <summary>
    /// Null for an empty cell, a column outside the level and before a level is loaded.
    /// </summary>
    public LevelElementReference GetElementReference(Niveau niveau, int column)
    {
        if (cells == null || column < 0 || column >= cells.GetLength(1))
        {
            return null;
        }
        return cells[(int)niveau, column];
    }

    public void RemoveItem(int startX)
    {
        cells[(int)Niveau.Item, startX] = null;
    }

    /// <summary>
    /// Each legend row is "char|name" followed by what the element does: carrying, killing,
    /// crystal, item=Y and corners=x,y;x,y;...
    /// </summary>
    static Dictionary<char, LevelElement> loadLegend()
    {
        Dictionary<char, LevelElement> legend = new Dictionary<char, LevelElement>();
        foreach (KeyValuePair<string, string> row in readRows("Levels/Legend"))
        {
            string[] words = row.Value.Split(' ');
            LevelElement element = new LevelElement { name = words[0] };
            foreach (string word in words)
            {
                element.isCarrying |= word == "carrying";
                element.isKilling |= word == "killing";
                element.isCrystal |= word == "crystal";
                if (word.StartsWith("item="))
                {
                    element.itemY = float.Parse(word.Substring(5), CultureInfo.InvariantCulture);
                }
                if (word.StartsWith("corners="))
                {
                    string[] corners = word.Substring(8).Split(';');
                    element.collisionCorners = new Vector3[corners.Length];
                    for (int i = 0; i < corners.Length; i++)
                    {
                        string[] xy = corners[i].Split(',');
                        element.collisionCorners[i] = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                    }
                }
            }
            legend[row.Key[0]] = element;
        }
        return legend;
    }

    /// <summary>
    /// The rows of a text resource, as the part before each '|' and the part after it; lines
    /// without '|' are comments.
    /// </summary>
    static List<KeyValuePair<string, string>> readRows(string resource)
    {
        List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();
        foreach (string line in (Resources.Load(resource) as TextAsset).text.Split('\n'))
        {
            int bar = line.IndexOf('|');
            if (bar >= 0)
            {
                rows.Add(new KeyValuePair<string, string>(line.Substring(0, bar), line.Substring(bar + 1).TrimEnd('\r')));
            }
        }
        return rows;
    }
}
