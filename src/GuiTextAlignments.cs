/*
 * Combinable alignment flags for GUI text; Middle sets both centre bits.
 */
using System;
using UnityEngine;

[Flags]
public enum GuiTextAlignments
{
    None = 0,
    Left = 1,
    Right = 2,
    HorizontalCenter = 4,
    Top = 8,
    Bottom = 16,
    VerticalCenter = 32,
    Middle = VerticalCenter | HorizontalCenter,
}
