/// <summary>
/// An element placed in a level: StartX is its column and StartY its plane's index.
/// </summary>
public class LevelElementReference
{
    public LevelElement Element;
    public int StartX;
    public int StartY;
    public float ItemY;
}
