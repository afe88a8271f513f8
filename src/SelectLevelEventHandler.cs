using UnityEngine;

/// <summary>
/// Reports which level id the player picked.
/// </summary>
public delegate void SelectLevelEventHandler(int levelId);
