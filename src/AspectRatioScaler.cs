/*
 * Sets the CanvasScaler's width/height match value at startup from a list of per-device aspect
 * ratio entries. An entry applies when its platform filter fits the running platform and its ratio
 * is close to the main camera's aspect, and the last applying entry wins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class AspectRatioConfig {
	public string deviceName;
	public float aspectRatio;
	public float scaleFactor;
	[Tooltip ("0 = all, 1 = Android, 2 = iOS")]
	public int deviceType;
}

public class AspectRatioScaler : MonoBehaviour {

	public List<AspectRatioConfig> ratioConfigs;

	void Start () {
		CanvasScaler canvasScaler = GetComponent<CanvasScaler> ();
		if (canvasScaler == null) {
			Debug.Log ("No canvas scaler found on: " + gameObject.name + ".");
			return;
		}
		foreach (AspectRatioConfig config in ratioConfigs) {
			if (config.deviceType == 0 || (config.deviceType == 1 && Application.platform == RuntimePlatform.Android)
				|| (config.deviceType == 2 && Application.platform == RuntimePlatform.IPhonePlayer)) {
				// The tolerance is 0.01 either side, so an entry of 1.777 matches camera aspects
				// from 1.767 to 1.787.
				if (Camera.main.aspect >= config.aspectRatio - 0.01f && Camera.main.aspect <= config.aspectRatio + 0.01f) {
					canvasScaler.matchWidthOrHeight = config.scaleFactor;
				}
			}
		}
	}
}
