using UnityEngine;

/// <summary>
/// One kind of level cell, as Levels/Legend defines it; name is also its texture in Tiles*/.
/// </summary>
public class LevelElement
{
    public string name;
    public bool isCarrying;
    public bool isKilling;
    public bool isCrystal;
    /// <summary>
    /// For an item, the top of the unit it covers in the player's frame.
    /// </summary>
    public float itemY;
    /// <summary>
    /// Null where the whole cell collides; else a polygon in cell units that PlayerLogic tests.
    /// </summary>
    public Vector3[] collisionCorners;
}
