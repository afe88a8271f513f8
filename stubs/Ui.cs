// Stand-in for the Unity engine's UI, TextMesh Pro, analytics and ads, which these machines don't
// have: the canvas parts keep what the game sets on them; analytics and the ad print a line, and
// the ad service always has a video ready that finishes at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics event: " + customEventName + " " + string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value)));
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Ad shown: " + placementId);
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
