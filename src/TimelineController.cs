/*
 * Links the uSky time of day to the game clock. While updateTimeline is on, every Update copies
 * GameTimer's sun position timeline into uSkyTimeline. Each time scenes start, it marks uSky's
 * timeline state dirty. With isDebugDraw on and an IMGUI owner present, Start also registers a
 * small draggable window with a toggle for updateTimeline and the current time in hours and
 * minutes.
 */
using System;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
    public class TimelineController : MonoBehaviour
    {
        [SerializeField]
        private bool updateTimeline;
        [SerializeField]
        private bool isDebugDraw;

        void Start()
        {
            if (SceneSequencer.CheckInstance)
            {
                // Unsubscribed again in OnDestroy under the same check.
                SceneSequencer.Instance.OnStartedScenes += OnStartedScenes;
            }

            var imgui = IMGUIWindowOwner.Instance;
            if (imgui && isDebugDraw)
            {
                var screenSize = imgui.GuiScreenSize;
                var defaultSize = new Vector2(280, 48);
                // The window sits at the top, with its right edge at the horizontal centre of the
                // GUI screen.
                var windowRect = new Rect(screenSize.x / 2 - defaultSize.x, 0, defaultSize.x, defaultSize.y);
                var entry = new IMGUIWindowOwner.Entry(windowRect, "uSky Timeline", WindowCallback);
                imgui.AddEntry(entry);
            }
        }

        private void Update()
        {
            if (!updateTimeline) { return; }
            var man = usky.uSkyTimeline.instance;
            if (man)
            {
                man.Timeline = GameTimer.Instance.SunPositionTimeline;
            }
        }

        void OnDestroy()
        {
            if (SceneSequencer.CheckInstance)
            {
                SceneSequencer.Instance.OnStartedScenes -= OnStartedScenes;
            }
        }

        private void OnStartedScenes()
        {
            usky.Internal.uSkyInternal.MarkTimelineStateDirty();
        }

        StringBuilder stringBuilder = new StringBuilder();

        private void WindowCallback(int windowID)
        {
            GUILayout.BeginHorizontal();

            // The toggle writes straight into updateTimeline, so the debug window can stop Update
            // from overriding the sky.
            updateTimeline = GUILayout.Toggle(updateTimeline, "Update");

            var time = GameTimer.Instance.SunPositionTimeline;
            // When syncing is off, the label shows the sky's own time instead of the game clock.
            if (!updateTimeline)
            {
                var man = usky.uSkyTimeline.instance;
                if (man)
                {
                    time = man.Timeline;
                }
            }
            // The value is in hours, so 13.5 shows as 13:30; only the hour-of-day part is used, so
            // 25 would show as 01:00.
            var span = TimeSpan.FromHours(time);

            // One builder is reused and cleared by setting Length to 0 instead of allocating a new
            // one each draw.
            stringBuilder.Length = 0;
            stringBuilder.Append("GameTime: ");
            stringBuilder.AppendFormat("{0:d2}:{1:d2}", span.Hours, span.Minutes);
            GUILayout.Label(stringBuilder.ToString());

            GUILayout.EndHorizontal();

            GUI.DragWindow();
        }
    }
}
