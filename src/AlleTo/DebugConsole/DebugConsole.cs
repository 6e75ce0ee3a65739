/*
 * Runs an in-game debug overlay that collects every Unity log message and, when toggled by
 * Ctrl+Shift+D or a four-finger touch, draws a full-screen IMGUI window over the game. Update
 * handles the toggle, touch scrolling and a frames-per-second counter, while OnGUI draws the
 * window and the optional stats labels. MainWindow rebuilds the text styles on each call and
 * dispatches to one tab: the log list or its copyable text form, a scene hierarchy browser with a
 * transform editor, or a page of device info and scene-loading tools. Log text and stack traces
 * live in two parallel lists that every view and the mail sender read by the same index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTo.DebugConsole
{
    /// <summary>
    /// A MonoBehaviour meant to exist once across scene loads; the static started flag makes any
    /// later instance destroy itself in Awake.
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        /// <summary>
        /// Values are compared against the toolbar index, so LOG, SCENE_OBJECTS and MISCS must keep
        /// the same order as the toolBar captions.
        /// </summary>
        public enum DebugMode
        {
            LOG,
            SCENE_OBJECTS,
            MISCS,
            PLAYER_PREFS,
        }

        /// <summary>
        /// Filled lazily by the Instance getter; Awake does not set it.
        /// </summary>
        private static DebugConsole instance;
        /// <summary>
        /// When true, NormalMode shows only the message lines; TextMode and the mail body still
        /// include stack traces.
        /// </summary>
        public static bool HideStackTrace { get; set; }

        /// <summary>
        /// Time scale saved when pausing, so resuming restores the game's own speed rather than
        /// assuming 1.
        /// </summary>
        private float oldTimeScale;
        private bool pause;

        /// <summary>
        /// Index of the active toolbar tab, compared against DebugMode values in MainWindow and
        /// SendMail.
        /// </summary>
        private int selected;
        /// <summary>
        /// Scene objects found on the latest ShowGameObjects call.
        /// </summary>
        private GameObject[] gos;
        /// <summary>
        /// Chooses between the styled label list (false) and the single text area (true) on the
        /// Logs tab.
        /// </summary>
        private bool copyMode;
        private string displayedString;

        /// <summary>
        /// Text-field contents for the selected object's transform; SetText refreshes all fifteen
        /// from the object on every ShowGameObjects call.
        /// </summary>
        private string posX = string.Empty;
        private string posY = string.Empty;
        private string posZ = string.Empty;
        private string localPosX = string.Empty;
        private string localPosY = string.Empty;
        private string localPosZ = string.Empty;
        private string rotX = string.Empty;
        private string rotY = string.Empty;
        private string rotZ = string.Empty;
        private string localRotX = string.Empty;
        private string localRotY = string.Empty;
        private string localRotZ = string.Empty;
        private string localScaleX = string.Empty;
        private string localScaleY = string.Empty;
        private string localScaleZ = string.Empty;
        private string sceneToLoad = string.Empty;
        /// <summary>
        /// Starts at -1 so the Load-by-number button stays hidden until a non-negative number is
        /// entered.
        /// </summary>
        private int sceneToLoadInt = -1;

        /// <summary>
        /// Log type shown when showAll is false; set by the Errors, Warnings and Normals buttons.
        /// </summary>
        private LogType log;
        /// <summary>
        /// Static, so the visible state is shared by every instance and readable through
        /// IsActivated.
        /// </summary>
        private static bool activated = false;
        /// <summary>
        /// While true, the window follows the mouse each MainWindow call.
        /// </summary>
        private bool moveWindow;
        private GUIStyle warningStyle;
        private GUIStyle normalStyle;
        private GUIStyle errorStyle;
        private GUIStyle stackStyle;
        private GUIStyle disableStyle;
        private GUIStyle buttonStyle;
        private GUIStyle greyStyle;
        private GUIStyle selectionStyle;
        /// <summary>
        /// Recipient typed in the mail row; SendMail does nothing while it is empty.
        /// </summary>
        private string email = string.Empty;
        /// <summary>
        /// Throttle for the Send email button, cleared for mailDelay seconds after each send.
        /// </summary>
        private bool canSendMail = true;
        private float mailDelay = 2.0f;
        /// <summary>
        /// Toggled on the Miscs tab; OnGUI draws the stats labels even while the window is closed.
        /// </summary>
        private bool showStats;
        /// <summary>
        /// Level time at which the current one-second counting window began.
        /// </summary>
        private float timeA;
        private int fps;
        private int lastFPS;

        /// <summary>
        /// Only three captions, so the toolbar can yield indices 0 to 2.
        /// </summary>
        private string[] toolBar = new string[] { "Logs", "GameObjects", "Miscs" };
        /// <summary>
        /// The selection path in the hierarchy browser: parents[0] is a root object and each later
        /// entry is a child of the one before it.
        /// </summary>
        private List<GameObject> parents = new List<GameObject>();
        private bool showAll = true;
        /// <summary>
        /// Parallel to outputs: HandleLog appends to both and Clear empties both, so index i in
        /// each refers to the same message.
        /// </summary>
        private List<string> stackTraces = new List<string>();
        private List<KeyValuePair<string, LogType>> outputs = new List<KeyValuePair<string, LogType>>();
        private Vector2 scrollPos = Vector2.zero;
        /// <summary>
        /// Pixels per second added to the scroll position while a touch drags inside the window.
        /// </summary>
        private float scrollSpeed = 1000.0f;
        /// <summary>
        /// Mouse position at the end of the previous MainWindow call, used to compute the drag
        /// delta when moving the window.
        /// </summary>
        private Vector3 oldMousePos = Vector3.zero;

        /// <summary>
        /// These rectangles are sized from Screen.width and Screen.height when the component is
        /// created, not when drawn.
        /// </summary>
        private Rect disableBtn = new Rect(Screen.width - 52, 52.0f, 50f, 25f);
        private Rect moveBtn = new Rect(Screen.width - 154, 52.0f, 100f, 25f);
        private Rect windowRect = new Rect(0f, 0f, Screen.width, Screen.height);
        /// <summary>
        /// Full-screen rectangle that ResetWindowRect copies back after the window has been moved.
        /// </summary>
        private Rect defaultWindowRect = new Rect(0f, 0f, Screen.width, Screen.height);
        private Rect fpsRect = new Rect(0, 0, 200, 40);
        private Rect timeRect = new Rect(0, 45, 200, 40);
        private Rect timeSSRect = new Rect(0, 90, 200, 40);
        private Rect resolutionRect = new Rect(0, 135, 250, 40);
        /// <summary>
        /// Debounce for the activation gesture; held keys or touches would otherwise toggle the
        /// console every frame.
        /// </summary>
        private bool canActivate = true;
        private List<KeyValuePair<string, object>> prefs = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Static, so it survives scene loads and marks that one console has already registered its
        /// log handler.
        /// </summary>
        static bool started = false;

        public static DebugConsole Instance
        {
            // Returns the cached component, or searches the scene once when none is cached; stays
            // null if no DebugConsole exists.
            get
            {
                if (instance == null)
                {
                    instance = (DebugConsole)FindObjectOfType(typeof(DebugConsole));
                }
                return instance;
            }
        }

        void Awake()
        {
            // A second console, for example from a scene that contains its own copy, destroys
            // itself before subscribing to logs.
            if (started)
            {
                DestroyInstance();
                return;
            }

            // Subscribing here rather than in Start captures messages logged during other objects'
            // Start calls.
            Application.logMessageReceived += HandleLog;
            started = true;
            oldTimeScale = Time.timeScale;
            // Keeps the console and its collected logs alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        void DestroyInstance()
        {
            Debug.LogWarning("Destroying DebugConsole");
            Destroy(gameObject); 
        }

        void Start()
        {
            ClearLog();
            timeA = Time.timeSinceLevelLoad;
        }
        
        /// <summary>
        /// Handles touch scrolling, the activation gesture and the frame counter once per frame.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                // Touch scrolling is suspended while the window is being moved so one drag does
                // not do both.
                if (moveWindow == true)
                    continue;
                if (Input.touches[i].phase != TouchPhase.Moved)
                    continue;
                if (windowRect.Contains(Input.touches[i].position) == false)
                    continue;
                
                // Only the direction of the drag is used, not its length: at 60 frames per second
                // each moving touch shifts scrollPos by about 1000 × 0.0167 ≈ 16.7 pixels per
                // frame.
                scrollPos += Vector2.up * scrollSpeed * Time.deltaTime * (Input.touches[i].deltaPosition.y >= 0 ? 1 : -1);   
            }

            if (canActivate)
            {
                // Either Ctrl+Shift+D held together or four or more simultaneous touches toggles
                // the console.
                if ((Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift)) ||
                       Input.touches.Length >= 4)
                {
                    canActivate = false;
                    // Re-enables activation after one second, so a held gesture toggles at most
                    // once per second.
                    Invoke("ResetCanActivate", 1f);
                    Activate();
                }
            }

            // Counts frames inside a one-second window measured on level time.
            if (Time.timeSinceLevelLoad - timeA <= 1)
            {
                fps++;
            }
            else
            {
                // The frame that crosses the boundary is counted too: 59 frames counted before it
                // gives lastFPS = 60.
                lastFPS = fps + 1;
                timeA = Time.timeSinceLevelLoad;
                fps = 0;
            }
        }

        void OnDestroy()
        {
            // Removes the handler so a destroyed console no longer receives log callbacks; for a
            // duplicate that never subscribed, the removal has no effect.
            Application.logMessageReceived -= HandleLog;
        }

        // Both Pause buttons (list and copy mode): stops game time, or gives the earlier time scale back.
        void TogglePause()
        {
            if (pause)
            {
                Time.timeScale = oldTimeScale;
                pause = false;
            }
            else
            {
                // Saving first means a game running at 0.5 resumes at 0.5.
                oldTimeScale = Time.timeScale;
                Time.timeScale = 0f;
                pause = true;
            }
        }

        void ResetCanActivate()
        {
            canActivate = true;
        }

        /// <summary>
        /// Log callback for every message Unity reports; the two lists grow with each one until
        /// Clear is pressed.
        /// </summary>
        void HandleLog(string logString, string stackTrace, LogType type)
        {
            outputs.Add(new KeyValuePair<string, LogType>(logString, type));
            stackTraces.Add(stackTrace);
        }

        void OnGUI()
        {
            if (activated)
            {
                // An invisible button the size of the window, drawn with an empty style, placed
                // under the window itself.
                GUI.Button(windowRect, string.Empty, new GUIStyle());
                // The same id, -1111, must be used for the window and for the focus and
                // bring-to-front calls that keep it on top.
                windowRect = GUI.Window(-1111, windowRect, MainWindow, string.Empty);
                GUI.FocusWindow(-1111);
                GUI.BringWindowToFront(-1111);
            }

            // Stats draw independently of activated, so they stay on screen after the window is
            // closed.
            if (showStats)
            {
                // Shows the measured rate against Application.targetFrameRate.
                GUI.Label(fpsRect, "FPS: " + lastFPS + " / " + Application.targetFrameRate);
                GUI.Label(timeRect, "TSLL: " + Time.timeSinceLevelLoad.ToString("0.00"));
                GUI.Label(timeSSRect, "TSS: " + Time.realtimeSinceStartup.ToString("0.00"));
                GUI.Label(resolutionRect, "Res: " + Screen.currentResolution.width + " / " + Screen.currentResolution.height + " --- Size: " + Screen.width + " / " + Screen.height);
            }
        }

        public void Activate()
        {
            // Toggles visibility and always resets the window to full screen, so a moved window
            // reappears in its default place.
            activated = !activated;
            useGUILayout = activated;
            ResetWindowRect();
        }

        public void ResetWindowRect()
        {
            windowRect = defaultWindowRect;
        }

        /// <summary>
        /// Static so other code can check the console's visibility without a reference to the
        /// component.
        /// </summary>
        public static bool IsActivated()
        {
            return activated;
        }

        /// <summary>
        /// Window callback invoked by GUI.Window; draws the toolbar, the Move and close buttons and
        /// the active tab, then records the mouse position for the next drag delta.
        /// </summary>
        private void MainWindow(int windowID)
        {
            GUI.enabled = activated;

            // Styles are rebuilt on every call, so the font size follows the current screen
            // height: 26 above 800 pixels, otherwise 16.
            warningStyle = new GUIStyle();
            normalStyle = new GUIStyle();
            errorStyle = new GUIStyle();
            stackStyle = new GUIStyle();
            disableStyle = new GUIStyle();

            disableStyle.fontStyle = FontStyle.Normal;
            disableStyle.fontSize = (Screen.height > 800) ? 26 : 16;
            disableStyle.normal.textColor = disableStyle.hover.textColor = Color.grey;

            stackStyle.fontStyle = FontStyle.Normal;
            stackStyle.fontSize = (Screen.height > 800) ? 26 : 16;
            stackStyle.normal.textColor = stackStyle.hover.textColor = Color.white;

            warningStyle.fontStyle = FontStyle.Bold;
            warningStyle.fontSize = (Screen.height > 800) ? 26 : 16;
            warningStyle.normal.textColor = warningStyle.hover.textColor = new Color(1f, 100f / 255f, 0f);

            normalStyle.fontStyle = FontStyle.Bold;
            normalStyle.fontSize = (Screen.height > 800) ? 26 : 16;
            normalStyle.normal.textColor = normalStyle.hover.textColor = Color.white;

            errorStyle.fontStyle = FontStyle.Bold;
            errorStyle.fontSize = (Screen.height > 800) ? 26 : 16;
            errorStyle.normal.textColor = errorStyle.hover.textColor = Color.red;

            // Built from the skin's button style, then shared and recoloured by the tab methods
            // before each button they draw.
            buttonStyle = new GUIStyle("button");
            buttonStyle.fontSize = normalStyle.fontSize;

            // Moves the Move and close buttons lower on tall screens, where the toolbar uses the
            // larger font.
            if (Screen.height > 800)
            {
                disableBtn.y = moveBtn.y = 70;
            }

            GUILayout.BeginHorizontal();
            int lastSelected = selected;
            selected = GUILayout.Toolbar(selected, toolBar, buttonStyle);
            // Switching tabs resets scrolling so the new tab starts at its top.
            if (lastSelected != selected)
                scrollPos = Vector2.zero;
            GUILayout.EndHorizontal();

            if (GUI.Button(moveBtn, moveWindow ? "Moving" : "Move", buttonStyle))
            {
                moveWindow = !moveWindow;
            }
            if (GUI.Button(disableBtn, "X", buttonStyle))
            {
                // Closes the window by flipping activated directly; unlike Activate, this leaves
                // useGUILayout and the window position unchanged.
                activated = !activated;
            }

            if (moveWindow)
            {
                // Applies the mouse movement since the previous call; y is subtracted because
                // mouse coordinates grow upward while GUI coordinates grow downward.
                windowRect.x += Input.mousePosition.x - oldMousePos.x;
                windowRect.y -= Input.mousePosition.y - oldMousePos.y;
            }

            if (selected == (int)DebugMode.LOG)
            {
                if (!copyMode)
                    NormalMode();
                else
                    TextMode();

            }
            else if (selected == (int)DebugMode.MISCS)
            {
                ShowMiscs();
            }
            else if (selected == (int)DebugMode.SCENE_OBJECTS)
            {
                ShowGameObjects();
            }
            else if (selected == (int)DebugMode.PLAYER_PREFS)
            {
                ShowPlayerPrefs();
            }

            // Updated on every call so the next drag delta is measured from here.
            oldMousePos = Input.mousePosition;
        }

        /// <summary>
        /// Draws the mail row, the filtered message list with optional stack traces, and the filter
        /// and action buttons.
        /// </summary>
        private void NormalMode()
        {
            GUILayout.Space(40.0f);
            ShowMailSettings();

            //Log Outputs
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            for (int i = 0; i < outputs.Count; i++)
            {
                // With a filter active, only entries whose type equals log are drawn.
                if (!showAll)
                {
                    KeyValuePair<string, LogType> kvp = outputs[i];
                    if (kvp.Value != log)
                        continue;
                }
                // Log, Warning and Error get their own styles; any other type, such as Exception
                // or Assert, falls back to the warning style.
                GUILayout.Label(outputs[i].Key, outputs[i].Value == LogType.Log ? normalStyle : outputs[i].Value == LogType.Warning ? warningStyle : outputs[i].Value == LogType.Error ? errorStyle : warningStyle);
                if (!HideStackTrace)
                {
                    // Same index as the message, relying on outputs and stackTraces staying
                    // parallel.
                    GUILayout.Label(stackTraces[i], stackStyle);
                }
                
            }
            GUILayout.EndScrollView();

            GUILayout.Space(40.0f);
            ///Buttons
            GUILayout.BeginHorizontal();

            // The shared button style is recoloured before each button; GUILayout.Button reads the
            // style as passed, so each button keeps the colours set just before it.
            buttonStyle.fontStyle = errorStyle.fontStyle;
            buttonStyle.normal.textColor = errorStyle.normal.textColor;
            buttonStyle.hover.textColor = errorStyle.hover.textColor;
            if (GUILayout.Button("Errors", buttonStyle))
            {
                log = LogType.Error;
                showAll = false;
            }

            buttonStyle.fontStyle = warningStyle.fontStyle;
            buttonStyle.normal.textColor = warningStyle.normal.textColor;
            buttonStyle.hover.textColor = warningStyle.hover.textColor;
            if (GUILayout.Button("Warnings", buttonStyle))
            {
                log = LogType.Warning;
                showAll = false;
            }

            buttonStyle.fontStyle = normalStyle.fontStyle;
            buttonStyle.normal.textColor = normalStyle.normal.textColor;
            buttonStyle.hover.textColor = normalStyle.hover.textColor;
            if (GUILayout.Button("Normals", buttonStyle))
            {
                log = LogType.Log;
                showAll = false;
            }

            // Only the font style is reset, so All and the later buttons keep the normal style's
            // text colours.
            buttonStyle.fontStyle = FontStyle.Normal;
            if (GUILayout.Button("All", buttonStyle))
            {
                showAll = true;
            }


            if (GUILayout.Button("Clear", buttonStyle))
            {
                // Both lists are cleared together to keep their indices aligned.
                outputs.Clear();
                stackTraces.Clear();
            }

            if (GUILayout.Button("Edit", buttonStyle))
            {
                // Switches to the text-area view of the same filtered entries.
                copyMode = !copyMode;
            }

            if (GUILayout.Button("Pause", buttonStyle))
            {
                TogglePause();
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Builds the filtered entries into one string, each message followed by its stack trace
        /// and a blank line, and shows it in a text area so it can be selected and copied.
        /// </summary>
        private void TextMode()
        {
            GUILayout.Space(40.0f);
            ShowMailSettings();

            //Log Outputs
            scrollPos = GUILayout.BeginScrollView(scrollPos);

            // Rebuilt from scratch on each call, so anything typed into the text area is replaced
            // on the next call.
            displayedString = string.Empty;

            for (int i = 0; i < outputs.Count; i++)
            {
                if (!showAll)
                {
                    KeyValuePair<string, LogType> kvp = outputs[i];
                    if (kvp.Value != log)
                        continue;
                }
                displayedString += outputs[i].Key + "\n" + stackTraces[i] + "\n\n";
            }
            // The returned text is not stored; the area serves only for selecting and copying.
            GUILayout.TextArea(displayedString, GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true));
            GUILayout.EndScrollView();

            GUILayout.Space(40.0f);
            ///Buttons
            GUILayout.BeginHorizontal();

            buttonStyle.fontStyle = errorStyle.fontStyle;
            buttonStyle.normal.textColor = errorStyle.normal.textColor;
            buttonStyle.hover.textColor = errorStyle.hover.textColor;
            if (GUILayout.Button("Errors", buttonStyle))
            {
                log = LogType.Error;
                showAll = false;
            }

            buttonStyle.fontStyle = warningStyle.fontStyle;
            buttonStyle.normal.textColor = warningStyle.normal.textColor;
            buttonStyle.hover.textColor = warningStyle.hover.textColor;
            if (GUILayout.Button("Warnings", buttonStyle))
            {
                log = LogType.Warning;
                showAll = false;
            }

            buttonStyle.fontStyle = normalStyle.fontStyle;
            buttonStyle.normal.textColor = normalStyle.normal.textColor;
            buttonStyle.hover.textColor = normalStyle.hover.textColor;
            if (GUILayout.Button("Normals", buttonStyle))
            {
                log = LogType.Log;
                showAll = false;
            }

            buttonStyle.fontStyle = FontStyle.Normal;
            if (GUILayout.Button("All", buttonStyle))
            {
                showAll = true;
            }

            if (GUILayout.Button("Clear", buttonStyle))
            {
                outputs.Clear();
                stackTraces.Clear();
            }

            if (GUILayout.Button("View", buttonStyle))
            {
                // Returns to the styled list view.
                copyMode = !copyMode;
            }

            if (GUILayout.Button("Pause", buttonStyle))
            {
                TogglePause();
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Shows device information and maintenance buttons: delete PlayerPrefs, clear the asset
        /// cache, toggle stats, reload or load a scene.
        /// </summary>
        private void ShowMiscs()
        {
            GUILayout.Space(40.0f);
            buttonStyle.fontStyle = normalStyle.fontStyle;
            buttonStyle.normal.textColor = normalStyle.normal.textColor;
            buttonStyle.hover.textColor = normalStyle.hover.textColor;
            string[] DeviceInfo = new string[] {
                    "DeviceModel: " + SystemInfo.deviceModel,
                    "DeviceOS: " + SystemInfo.operatingSystem,
                    "DeviceProcessor: " + SystemInfo.processorType,
                    "DeviceProcessorCount: " + SystemInfo.processorCount,
                    "DeviceSystemMemory: " + SystemInfo.systemMemorySize + " MB",
                    "GraphicsDeviceName: " + SystemInfo.graphicsDeviceName,
                    "GraphicsDeviceType: " + SystemInfo.graphicsDeviceType,
                    "GraphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion,
                    "GraphicsMemory: " + SystemInfo.graphicsMemorySize + " MB",
                    "System Language: " + Application.systemLanguage                     
                };

            GUILayout.Label(
                string.Join("\n", DeviceInfo)
                );
            GUILayout.Space(20.0f);
            // PlayerPrefs.DeleteAll removes every saved key, not only ones the console knows
            // about.
            if (GUILayout.Button("Delete PlayerPrefs", buttonStyle))
            {
                PlayerPrefs.DeleteAll();
            }

            GUILayout.Space(20.0f);
            if (GUILayout.Button("Clear App Cache", buttonStyle))
            {
                Caching.CleanCache();
            }

            GUILayout.Space(20.0f);
            if (GUILayout.Button((showStats) ? "Hide Stats" : "Show Stats", buttonStyle))
            {
                showStats = !showStats;
            }

            GUILayout.Space(20.0f);
            if (GUILayout.Button("Reload Current Scene", buttonStyle))
            {
                // Reloads the currently loaded scene by its build index.
                Application.LoadLevel(Application.loadedLevel);
            }
            GUILayout.Space(10.0f);
            GUILayout.BeginHorizontal();
            GUILayout.Label("Load Scene By Name:");
            sceneToLoad = GUILayout.TextField(sceneToLoad);
            // The Load button is only drawn once a name has been typed.
            if (!string.IsNullOrEmpty(sceneToLoad))
                if (GUILayout.Button("Load", buttonStyle))
                {
                    Application.LoadLevel(sceneToLoad);
                }
            GUILayout.EndHorizontal();

            GUILayout.Space(10.0f);
            GUILayout.BeginHorizontal();
            GUILayout.Label("Load Scene By Number:");
            // The field shows the stored number, so text that fails to parse is discarded on the
            // next call: typing "a" after "3" makes "3a", parsing throws, and the field shows "3"
            // again.
            string tmpString = sceneToLoadInt.ToString();
            try
            {
                sceneToLoadInt = int.Parse(GUILayout.TextField(tmpString));
                // Negative values, including the initial -1, hide the Load button.
                if (sceneToLoadInt >= 0)
                    if (GUILayout.Button("Load", buttonStyle))
                    {
                        Application.LoadLevel(sceneToLoadInt);
                    }
            }
            catch (Exception)
            {
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Opens a mailto link with device info and the currently filtered log entries in the body.
        /// </summary>
        private void SendMail()
        {
            //Debug Logs
            string log = string.Empty;

            // Log entries are collected only on the Logs tab; this method is reached only from the
            // mail row drawn on that tab.
            if (selected == (int)DebugMode.LOG)
            {
                for (int i = 0; i < outputs.Count; i++)
                {
                    if (!showAll)
                    {
                        KeyValuePair<string, LogType> kvp = outputs[i];
                        // this.log is the type filter field; the local named log holds the text
                        // being built.
                        if (kvp.Value != this.log)
                            continue;
                    }
                    log += outputs[i].Key + "\n";
                    log += stackTraces[i] + "\n\n";
                }
            }

            string deviceInfo = "DeviceModel: " + SystemInfo.deviceModel + "\n" +
                                "DeviceOS: " + SystemInfo.operatingSystem + "\n" +
                                "DeviceProcessor: " + SystemInfo.processorType + "\n" +
                                "DeviceProcessorCount: " + SystemInfo.processorCount + "\n" +
                                "DeviceSystemMemory: " + SystemInfo.systemMemorySize + " MB\n" +
                                "GraphicsDeviceName: " + SystemInfo.graphicsDeviceName + "\n" +
                                "GraphicsDeviceType: " + SystemInfo.graphicsDeviceType + "\n" +
                                "GraphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "\n" +
                                "GraphicsMemory: " + SystemInfo.graphicsMemorySize + " MB\n" +
                                "System Language: " + Application.systemLanguage + "\n";

            // Nothing is opened when the filtered log is empty or no address was entered.
            if (!string.IsNullOrEmpty(log) && !string.IsNullOrEmpty(email))
            {
                string subject = EscapeURL("AppDebug - " + Application.productName);
                string screenShotURL = string.Empty;
                // screenShotURL is empty here, so the body carries the log text; the whole body is
                // escaped once.
                string body = EscapeURL(deviceInfo + "\n----------------------------\n" + (string.IsNullOrEmpty(screenShotURL) ? log : EscapeURL(screenShotURL)) + "\n----------------------------\n");
                Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
            }
        }

        string EscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        void ResetCanSendMail()
        {
            canSendMail = true;
        }

        /// <summary>
        /// Draws the address field and the Send email button; a send blocks further sends for
        /// mailDelay seconds.
        /// </summary>
        private void ShowMailSettings()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Email: ", GUILayout.Height(70f));
            email = GUILayout.TextField(email, GUILayout.Height(70f));
            buttonStyle.fontStyle = normalStyle.fontStyle;
            buttonStyle.normal.textColor = normalStyle.normal.textColor;
            buttonStyle.hover.textColor = normalStyle.hover.textColor;
            if (GUILayout.Button("Send email", buttonStyle, GUILayout.Height(70f)))
            {
                if (canSendMail)
                {
                    canSendMail = false;
                    // Invoke re-enables sending after the delay, two seconds by default.
                    Invoke("ResetCanSendMail", mailDelay);
                    SendMail();
                }
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws a hierarchy browser: a column of root objects, then one column per entry in
        /// parents listing that entry's children, followed by an editor for the last selected
        /// object.
        /// </summary>
        private void ShowGameObjects()
        {
            // Searched again on every call, so newly spawned or destroyed objects appear at once;
            // only active objects are returned, as the label below warns.
            gos = (GameObject[])FindObjectsOfType(typeof(GameObject));
            GUILayout.Space(40.0f);
            GUILayout.Label("Won't find disabled objects at root of scenes", warningStyle);
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            buttonStyle.fontStyle = normalStyle.fontStyle;
            buttonStyle.normal.textColor = normalStyle.normal.textColor;
            buttonStyle.hover.textColor = normalStyle.hover.textColor;
            greyStyle = new GUIStyle(buttonStyle);
            greyStyle.normal.textColor = Color.grey;
            greyStyle.hover.textColor = Color.grey;

            selectionStyle = new GUIStyle(buttonStyle);
            selectionStyle.normal.textColor = Color.green;
            selectionStyle.hover.textColor = Color.green;
            for (int i = 0; i < gos.Length; i++)
            {
                if (gos[i].transform.parent == null)
                {
                    // Each button shows name and child count; the root at the head of the path is
                    // drawn green.
                    if (GUILayout.Button(gos[i].name + ":" + gos[i].transform.childCount, (parents.Count > 0 && gos[i] == parents[0]) ? selectionStyle : buttonStyle))
                    {
                        // Choosing a root restarts the path with only that root.
                        parents.Clear();
                        parents.Add(gos[i]);
                    }
                }
            }
            GUILayout.EndVertical();

            // Unity's overloaded null check drops objects destroyed since the last call, so the
            // columns below only touch live objects.
            parents.RemoveAll(p => p == null);
            for (int i = 0; i < parents.Count; i++)
            {
                int count = parents[i].transform.GetChildCount();
                GUILayout.BeginVertical();
                for (int j = 0; j < count; j++)
                {
                    Transform child = parents[i].transform.GetChild(j);
                    // The child that is next on the path is drawn green, inactive children grey,
                    // and others in the normal style.
                    if (GUILayout.Button(child.name + ":" + child.childCount, i + 1 < parents.Count && parents[i + 1] == child.gameObject ? selectionStyle : child.gameObject.active ? buttonStyle : greyStyle))
                    {
                        if (i + 1 < parents.Count)
                        {
                            // Choosing a child in column i cuts the path after i before appending:
                            // with path [A, B, C], clicking D under A gives [A, D].
                            parents.RemoveRange(i + 1, parents.Count - (i + 1));
                        }
                        parents.Add(child.gameObject);
                    }
                }
                GUILayout.EndVertical();
            }

            GUILayout.EndHorizontal();
            GUILayout.EndScrollView();
            if (parents.Count > 0)
            {
                // Refreshes every field from the object first, so the text fields always show its
                // current transform and only this call's edit is compared below.
                SetText(parents[parents.Count - 1]);

                // Copies taken before the text fields are drawn let the checks below detect which
                // group the user changed.
                string oldPosX = posX;
                string oldPosY = posY;
                string oldPosZ = posZ;
                string oldLocalPosX = localPosX;
                string oldLocalPosY = localPosY;
                string oldLocalPosZ = localPosZ;
                string oldRotX = rotX;
                string oldRotY = rotY;
                string oldRotZ = rotZ;
                string oldLocalRotX = localRotX;
                string oldLocalRotY = localRotY;
                string oldLocalRotZ = localRotZ;
                string oldLocalScaleX = localScaleX;
                string oldLocalScaleY = localScaleY;
                string oldLocalScaleZ = localScaleZ;

                GUILayout.BeginHorizontal();
                GUILayout.Label("Position:");
                posX = GUILayout.TextField(posX);
                posY = GUILayout.TextField(posY);
                posZ = GUILayout.TextField(posZ);
                GUILayout.Label("LocalPosition:");
                localPosX = GUILayout.TextField(localPosX);
                localPosY = GUILayout.TextField(localPosY);
                localPosZ = GUILayout.TextField(localPosZ);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Euler:");
                rotX = GUILayout.TextField(rotX);
                rotY = GUILayout.TextField(rotY);
                rotZ = GUILayout.TextField(rotZ);
                GUILayout.Label("LocalEuler:");
                localRotX = GUILayout.TextField(localRotX);
                localRotY = GUILayout.TextField(localRotY);
                localRotZ = GUILayout.TextField(localRotZ);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("LocalScale:");
                localScaleX = GUILayout.TextField(localScaleX);
                localScaleY = GUILayout.TextField(localScaleY);
                localScaleZ = GUILayout.TextField(localScaleZ);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Tag: " + parents[parents.Count - 1].tag);
                GUILayout.Label("Layer: " + LayerMask.LayerToName(parents[parents.Count - 1].layer));
                GUILayout.EndHorizontal();
                GUILayout.Space(10.0f);
                // A group is applied only when all three of its fields are non-empty and at least
                // one changed, so clearing a field to retype it does not write a value.
                if (!string.IsNullOrEmpty(posX) && !string.IsNullOrEmpty(posY) && !string.IsNullOrEmpty(posZ) && (posX != oldPosX || posY != oldPosY || posZ != oldPosZ))
                {
                    SetPosition(parents[parents.Count - 1], posX, posY, posZ);
                }
                if (!string.IsNullOrEmpty(localPosX) && !string.IsNullOrEmpty(localPosY) && !string.IsNullOrEmpty(localPosZ) && (localPosX != oldLocalPosX || localPosY != oldLocalPosY || localPosZ != oldLocalPosZ))
                {
                    SetLocalPosition(parents[parents.Count - 1], localPosX, localPosY, localPosZ);
                }
                if (!string.IsNullOrEmpty(rotX) && !string.IsNullOrEmpty(rotY) && !string.IsNullOrEmpty(rotZ) && (rotX != oldRotX || rotY != oldRotY || rotZ != oldRotZ))
                {
                    SetRotation(parents[parents.Count - 1], rotX, rotY, rotZ);
                }
                if (!string.IsNullOrEmpty(localRotX) && !string.IsNullOrEmpty(localRotY) && !string.IsNullOrEmpty(localRotZ) && (localRotX != oldLocalRotX || localRotY != oldLocalRotY || localRotZ != oldLocalRotZ))
                {
                    SetLocalRotation(parents[parents.Count - 1], localRotX, localRotY, localRotZ);
                }
                if (!string.IsNullOrEmpty(localScaleX) && !string.IsNullOrEmpty(localScaleY) && !string.IsNullOrEmpty(localScaleZ) && (localScaleX != oldLocalScaleX || localScaleY != oldLocalScaleY || localScaleZ != oldLocalScaleZ))
                {
                    SetScale(parents[parents.Count - 1], localScaleX, localScaleY, localScaleZ);
                }

                GUILayout.BeginHorizontal();
                // The buttons offered depend on the object's own active flag.
                if (parents[parents.Count - 1].active)
                {
                    if (GUILayout.Button("Deactivate", buttonStyle))
                    {
                        parents[parents.Count - 1].active = false;
                    }
                    if (GUILayout.Button("Deactivate Recursively", buttonStyle))
                    {
                        // SetActiveRecursively also changes the active flag of every descendant.
                        parents[parents.Count - 1].SetActiveRecursively(false);
                    }
                }
                else
                {
                    if (GUILayout.Button("Activate", buttonStyle))
                    {
                        parents[parents.Count - 1].active = true;
                    }
                    if (GUILayout.Button("Activate Recursively", buttonStyle))
                    {
                        parents[parents.Count - 1].SetActiveRecursively(true);
                    }
                }
                GUILayout.EndHorizontal();
            }

        }

        /// <summary>
        /// Lists each stored key with its value converted to a string; the list shows whatever
        /// prefs holds.
        /// </summary>
        private void ShowPlayerPrefs()
        {
            GUILayout.Space(40.0f);
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            for (int i = 0; i < prefs.Count; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(prefs[i].Key, normalStyle);
                GUILayout.Label(prefs[i].Value.ToString(), warningStyle);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }

        private void SetPosition(GameObject go, string x, string y, string z)
        {
            go.transform.position = ToVector3(x, y, z);
        }

        private void SetLocalPosition(GameObject go, string x, string y, string z)
        {
            go.transform.localPosition = ToVector3(x, y, z);
        }

        private void SetRotation(GameObject go, string x, string y, string z)
        {
            go.transform.eulerAngles = ToVector3(x, y, z);
        }

        private void SetLocalRotation(GameObject go, string x, string y, string z)
        {
            go.transform.localEulerAngles = ToVector3(x, y, z);
        }

        private void SetScale(GameObject go, string x, string y, string z)
        {
            go.transform.localScale = ToVector3(x, y, z);
        }

        /// <summary>
        /// Parses three strings into a vector, leaving any component that was not reached at zero:
        /// ("1.5", "x", "2") gives (1.5, 0, 0), because the failure on y stops parsing before z.
        /// </summary>
        private static Vector3 ToVector3(string x, string y, string z)
        {
            Vector3 ret = Vector3.zero;
            try
            {
                // float.Parse uses the current culture, matching the culture-dependent formatting
                // used in SetText.
                ret.x = float.Parse(x);
                ret.y = float.Parse(y);
                ret.z = float.Parse(z);
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Writes the object's world and local position, rotation and local scale into the edit
        /// fields, rounded to two decimals: a position x of 3.14159 shows as "3.14".
        /// </summary>
        private void SetText(GameObject go)
        {
            posX = go.transform.position.x.ToString("0.00");
            posY = go.transform.position.y.ToString("0.00");
            posZ = go.transform.position.z.ToString("0.00");
            localPosX = go.transform.localPosition.x.ToString("0.00");
            localPosY = go.transform.localPosition.y.ToString("0.00");
            localPosZ = go.transform.localPosition.z.ToString("0.00");
            // Euler angles are read back from the rotation, so the shown values may differ from
            // the ones last typed.
            rotX = go.transform.eulerAngles.x.ToString("0.00");
            rotY = go.transform.eulerAngles.y.ToString("0.00");
            rotZ = go.transform.eulerAngles.z.ToString("0.00");
            localRotX = go.transform.localEulerAngles.x.ToString("0.00");
            localRotY = go.transform.localEulerAngles.y.ToString("0.00");
            localRotZ = go.transform.localEulerAngles.z.ToString("0.00");
            localScaleX = go.transform.localScale.x.ToString("0.00");
            localScaleY = go.transform.localScale.y.ToString("0.00");
            localScaleZ = go.transform.localScale.z.ToString("0.00");
        }

        /// <summary>
        /// Tries to start a logcat -c process through the Android Java bridge; every exception is
        /// caught so Start continues.
        /// </summary>
        void ClearLog()
        {
            try
            {
                AndroidJavaObject logcat = new AndroidJavaObject("java.lang.ProcessBuilder", new object[] { "logcat -c" });
                logcat = logcat.Call<AndroidJavaObject>("redirectErrorStream", new object[] { true });

                AndroidJavaObject process = logcat.Call<AndroidJavaObject>("start", new object[] { });
            }
            catch (AndroidJavaException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs logcat -d through the Android Java bridge and joins its lines with no separator;
        /// reading stops at the first empty or null line.
        /// </summary>
        string ReadLogcat()
        {
            string log = string.Empty;
            try
            {
                AndroidJavaClass cls_Runtime = new AndroidJavaClass("java.lang.Runtime");
                AndroidJavaObject obj_Runtime = cls_Runtime.CallStatic<AndroidJavaObject>("getRuntime");

                AndroidJavaObject obj_Process = obj_Runtime.Call<AndroidJavaObject>("exec", "logcat -d");
                AndroidJavaObject obj_InputStream = obj_Process.Call<AndroidJavaObject>("getInputStream");

                AndroidJavaObject obj_ObjReader = new AndroidJavaObject("java.io.InputStreamReader", obj_InputStream);
                AndroidJavaObject obj_BufferedReader = new AndroidJavaObject("java.io.BufferedReader", obj_ObjReader);

                string line = string.Empty;

                while (!string.IsNullOrEmpty(line = obj_BufferedReader.Call<string>("readLine")))
                {
                    log += line;
                }
            }
            catch (AndroidJavaException)
            {
                // Any bridge or other failure yields an empty string instead of an exception.
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return log;
        }
    }
}
