using torderia.utils.localization;
using UnityEngine;
using torderia.utils.log;
using torderia.utils.logic;

/// <summary>
/// Level ids are 1-based, as in PlayerData.
/// </summary>
public delegate void SelectLevelEventHandler(int levelId);
