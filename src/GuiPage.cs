using UnityEngine;

/// <summary>
/// The whole screen, in 0..1 units with y growing upward. A press on a visible element with a
/// mouse handler raises its OnMouseDown; the release raises its OnMouseUp and, with the pointer
/// still on it, its OnClicked. While pressed, it is released as the pointer leaves it and pressed
/// again as the pointer comes back, so that a button's look follows the pointer.
/// </summary>
public class GuiPage
{
    static readonly Rect screen = new Rect(0, 0, 1, 1);

    readonly GuiElement root = new GuiElement { SizeRelParent = new Vector2(1, 1) };
    float aspect;
    GuiElement pressed;
    int pressedButton;
    bool pointerOnPressed;

    public GuiPage()
    {
        OnScreenResolutionChanged();
    }

    public void AddChild(GuiElement child)
    {
        root.AddChild(child);
    }

    public void RemoveAllChildren()
    {
        root.RemoveAllChildren();
        pressed = null;
    }

    public void OnScreenResolutionChanged()
    {
        aspect = (float)Screen.width / Screen.height;
    }

    public void Draw()
    {
        root.Draw(screen, aspect);
    }

    public void HandleMouseMove(Vector3 pos)
    {
        if (pressed != null && pressed.Contains(pos) != pointerOnPressed)
        {
            pointerOnPressed = !pointerOnPressed;
            pressed.Raise(pointerOnPressed ? MouseButtonEvent.Down : MouseButtonEvent.Up, pressedButton, pos);
        }
    }

    public void HandleMouseDown(int button, Vector3 pos)
    {
        pressed = root.FindHandler(screen, pos);
        pressedButton = button;
        pointerOnPressed = true;
        if (pressed != null)
        {
            pressed.Raise(MouseButtonEvent.Down, button, pos);
        }
    }

    public void HandleMouseUp(int button, Vector3 pos)
    {
        GuiElement released = pressed;
        if (released == null || button != pressedButton)
        {
            return;
        }
        pressed = null;
        if (pointerOnPressed)
        {
            released.Raise(MouseButtonEvent.Up, button, pos);
        }
        if (released.Contains(pos))
        {
            released.Raise(MouseButtonEvent.Clicked, button, pos);
        }
    }
}
