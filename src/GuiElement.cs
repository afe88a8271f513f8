using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of a GuiPage, placed in its parent's 0..1 units: AlignmentPointLocal, in the element's
/// own 0..1 units, sits at PositionRelParent. Children are drawn after it, later ones on top; an
/// invisible element is neither drawn nor reached, nor are its children.
/// </summary>
public class GuiElement
{
    public string Name;
    public Vector2 PositionRelParent;
    public Vector2 SizeRelParent;
    public Vector2 AlignmentPointLocal;
    public GuiContent Content;
    public bool Visible = true;
    public object UserData;

    public event MouseButtonEventHandler OnMouseDown;
    public event MouseButtonEventHandler OnMouseUp;
    public event MouseButtonEventHandler OnClicked;

    readonly List<GuiElement> children = new List<GuiElement>();
    Rect rect;

    public void AddChild(GuiElement child)
    {
        children.Add(child);
    }

    internal void RemoveAllChildren()
    {
        children.Clear();
    }

    internal void Draw(Rect parent, float aspect)
    {
        if (!Visible)
        {
            return;
        }
        place(parent);
        if (Content != null)
        {
            Content.Draw(rect, aspect);
        }
        foreach (GuiElement child in children)
        {
            child.Draw(rect, aspect);
        }
    }

    /// <summary>
    /// The topmost visible element at pos, this one or below it, that has a mouse handler.
    /// </summary>
    internal GuiElement FindHandler(Rect parent, Vector3 pos)
    {
        if (!Visible)
        {
            return null;
        }
        place(parent);
        for (int i = children.Count - 1; i >= 0; i--)
        {
            GuiElement found = children[i].FindHandler(rect, pos);
            if (found != null)
            {
                return found;
            }
        }
        bool handles = OnMouseDown != null || OnMouseUp != null || OnClicked != null;
        return handles && Contains(pos) ? this : null;
    }

    internal bool Contains(Vector3 pos)
    {
        return pos.x >= rect.x && pos.x <= rect.x + rect.width && pos.y >= rect.y && pos.y <= rect.y + rect.height;
    }

    internal void Raise(MouseButtonEvent kind, int button, Vector3 pos)
    {
        MouseButtonEventHandler handler = kind == MouseButtonEvent.Down ? OnMouseDown : kind == MouseButtonEvent.Up ? OnMouseUp : OnClicked;
        if (handler != null)
        {
            Vector3 localPos = new Vector3((pos.x - rect.x) / rect.width, (pos.y - rect.y) / rect.height);
            handler(this, button, localPos, kind == MouseButtonEvent.Down);
        }
    }

    void place(Rect parent)
    {
        float width = parent.width * SizeRelParent.x;
        float height = parent.height * SizeRelParent.y;
        rect = new Rect(parent.x + parent.width * PositionRelParent.x - width * AlignmentPointLocal.x,
            parent.y + parent.height * PositionRelParent.y - height * AlignmentPointLocal.y, width, height);
    }
}

internal enum MouseButtonEvent
{
    Down,
    Up,
    Clicked
}
