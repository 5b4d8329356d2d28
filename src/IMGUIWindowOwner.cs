/*
 * Debug-build overlay that draws registered IMGUI windows in pages cycled by the F5 key. Other
 * code registers windows with AddEntry and gets back an index that is also the GUILayout window
 * id. OnGUI draws only visible entries whose page matches the current page, scaling everything
 * from a 1600x900 reference size to the real screen. While the windows are hidden it shows a small
 * help box with the key and page count. Update and OnGUI do nothing outside debug builds, during
 * scene loading or during story conversations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


namespace BRIMELIN
{
    public class IMGUIWindowOwner : MonoBehaviour
    {
        /// <summary>
        /// One registered window; rect is written back after each draw so a dragged window stays
        /// where it was moved, and page decides which F5 page shows it.
        /// </summary>
        public class Entry
        {
            public bool visible = true;
            public Rect rect;
            public string name = string.Empty;
            public GUI.WindowFunction func;
            public int page = 0;

            public Entry(Rect rect, string name, GUI.WindowFunction func)
            {
                this.rect = rect;
                this.name = name;
                this.func = func;
                this.page = 0;
            }
            public Entry(Rect rect, string name, GUI.WindowFunction func, int page)
            {
                this.rect = rect;
                this.name = name;
                this.func = func;
                this.page = page;
            }
        }

        /// <summary>
        /// Each press moves to the next page; pressing past the last page hides the windows.
        /// </summary>
        static KeyCode keyOnOff = KeyCode.F5;
        bool visibleWindows = false;
        Rect helpRect;
        int currentPage = 0;
        /// <summary>
        /// Highest page number among added entries, raised by AddEntry.
        /// </summary>
        int maxPage = 0;
        [SerializeField]
        bool isAdjustScale = true;
        [SerializeField]
        Vector2 guiScreenSize = new Vector2(1600f, 900f);
        [SerializeField, ReadOnly]
        Vector2 screenSize = Vector2.zero;
        [SerializeField, ReadOnly]
        Vector2 screenScale = Vector2.one;
        List<Entry> entries = new List<Entry>();
        StringBuilder helpBuilder = new StringBuilder();


        public static IMGUIWindowOwner Instance
        {
            get
            {
                // Outside debug builds no instance is returned, so callers get null.
                if (Debug.isDebugBuild)
                {
                    return Utility.FindComponent<IMGUIWindowOwner>();
                }
                return null;
            }
        }

        public static void EnableCustomGUISkin()
        {
            GUI.skin.box.fontSize = 20;
            GUI.skin.button.fontSize = 20;
            GUI.skin.toggle.fontSize = 20;
            GUI.skin.label.fontSize = 20;
            GUI.skin.window.fontSize = 18;
        }

        public Vector2 GuiScreenSize { get { return this.guiScreenSize; } }
        public bool VisibleWindows { get { return this.visibleWindows; } set { this.visibleWindows = value; } }
        bool IsEnabled
        {
            get
            {
                if (!Debug.isDebugBuild)
                {
                    return false;
                }
                if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance &&
                    SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
                {
                    return false;
                }
                if (!SingletonMonoBehaviour<ConversationSequencer>.IsNullInstance &&
                    ConversationSequencer.IsStoryConversation)
                {
                    return false;
                }
                return true;
            }
        }


        void Awake()
        {
            var helpRectSize = new Vector2(320f, 32f);
            // Centers the help box along the bottom edge of the reference screen: with 1600x900
            // and a 320x32 box it sits at (640, 868).
            this.helpRect = new Rect((guiScreenSize.x - helpRectSize.x) / 2f, this.guiScreenSize.y - helpRectSize.y, helpRectSize.x, helpRectSize.y);

        }

        void Start()
        {
        }

        void Update()
        {
            if (!this.IsEnabled)
            {
                return;
            }
            if (Input.GetKeyDown(keyOnOff))
            {
                if (!this.visibleWindows)
                {
                    // The first press shows page 0 and turns on the GUI mouse cursor.
                    this.currentPage = 0;
                    this.visibleWindows = true;
                    MouseCursor.EnableGUI = true;
                }
                else
                {
                    this.currentPage += 1;
                    // With maxPage 2, presses go hidden, 0, 1, 2, hidden.
                    if (this.currentPage > this.maxPage)
                    {
                        this.currentPage = 0;
                        this.visibleWindows = false;
                    }
                }
            }
        }

        void OnGUI()
        {
            if (!this.IsEnabled)
            {
                return;
            }
            if (this.visibleWindows)
            {
                this.BeginDrawGUI();
                for (int i = 0; i < this.entries.Count; ++i)
                {
                    var entry = this.entries[i];
                    if (!entry.visible)
                    {
                        continue;
                    }
                    if (this.currentPage != entry.page)
                    {
                        continue;
                    }
                    // The list index is the window id, matching the value AddEntry returned, and
                    // storing the returned rect keeps any drag.
                    entry.rect = GUILayout.Window(i, entry.rect, entry.func, entry.name);
                }
                this.EndDrawGUI();
            }
            else if (Application.platform != RuntimePlatform.PS4)
            {
                this.BeginDrawGUI();
                GUI.Box(this.helpRect, this.helpBuilder.ToString());
                this.EndDrawGUI();
            }
        }

        void BeginDrawGUI()
        {
            this.screenSize = new Vector2(Screen.width, Screen.height);
            // A 1920x1080 screen gives a scale of 1.2 on both axes; a different aspect ratio
            // stretches the GUI unevenly.
            this.screenScale = (!this.isAdjustScale) ? Vector2.one : new Vector2(this.screenSize.x / this.guiScreenSize.x, this.screenSize.y / this.guiScreenSize.y);
            // Scaling around the origin keeps rects in reference units proportional on screen.
            GUIUtility.ScaleAroundPivot(this.screenScale, Vector2.zero);
            EnableCustomGUISkin();
        }

        void EndDrawGUI()
        {
            // Restores the identity matrix so the scale does not carry over to other OnGUI
            // drawing.
            GUI.matrix = Matrix4x4.identity;
        }

        public int AddEntry(Entry entry)
        {
            this.entries.Add(entry);
            if (this.maxPage < entry.page)
            {
                this.maxPage = entry.page;
            }
            // The help text is rebuilt only here, so it shows the current page as it was when the
            // last entry was added.
            this.helpBuilder.Length = 0;
            this.helpBuilder.AppendLine(string.Format("<{0}> ToggleWindow {1}/{2}", keyOnOff, this.currentPage, this.maxPage));
            // The new entry's index serves as its window id and as the key for GetEntry.
            return (this.entries.Count - 1);
        }

        public Entry GetEntry(int windowID)
        {
            // An id that AddEntry never returned throws from the list indexer.
            return this.entries[windowID];
        }
    }
}
