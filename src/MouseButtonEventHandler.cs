/// <summary>
/// Mouse button event from a GuiElement, with the position local to it and a pressed flag.
/// </summary>
public delegate void MouseButtonEventHandler(GuiElement sender, int button, UnityEngine.Vector3 localPos, bool down);
