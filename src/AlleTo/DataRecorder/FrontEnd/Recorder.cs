/*
 * Keeps three parallel lists indexed by recording: the Recording itself, the Transforms that slot
 * indices refer to, and a queue of properties waiting for the next frame. Helpers enqueue through
 * SyncProperty. In Record mode LateUpdate drains the queue into the current frame and advances the
 * frame count to match elapsed time, while in Playback it applies every stored frame between the
 * previous and the current one. A second entry at index 1 can be created for objects beyond a
 * limit point, and FlushRecord or StockSaveGame later promote it to current. Slot numbers start
 * with the helpers found at load, then the presync singleton names, then objects added by
 * SyncObject.
 */
namespace AlleTo.DataRecorder.FrontEnd {
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using AlleTo.DataRecorder.BackEnd;
    using Serialization.Json;
    using System.ComponentModel;
    using AlleTo.Utils.Compression;
    public class Recorder : MonoBehaviour {
        public enum Mode {
            Record,
            Playback,
            Pause,
        };

        /// <summary>
        /// Filled lazily by Instance; Awake does not set it.
        /// </summary>
        private static Recorder instance;

        private float realRecordingTime;
        private float playbackTime;
        private int lastFrame;

        private bool frameZeroDone;

        /// <summary>
        /// Set by SetNextRecordLimitPoint; objects created further along z than this point go to
        /// the next recording.
        /// </summary>
        private Transform lastPoint;

        private ObjectRecorderHelper[] singletons;

        [HideInInspector]
        public Transform selfTransform;

        /// <summary>
        /// Never reassigned in this class, so it stays 0 and the next recording, when present, is
        /// always at index 1.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Counter used for the idx of each newly created Recording.
        /// </summary>
        private int currentRecord;
        /// <summary>
        /// These three lists grow and shrink together, so one index selects the matching recording,
        /// object list and pending queue.
        /// </summary>
        private List<Recording> currentRecording = new List<Recording>();
        private List<Queue<FrameProperty>> nextPropertiesToRecord = new List<Queue<FrameProperty>>();
        private List<List<Transform>> objectsToRecord = new List<List<Transform>>();

        private OnStopListener onStopListeners;

        public Mode mode;
        public int frameRate = 60;
        public float syncRate = 60;

        private string lastRecordStr;
        /// <summary>
        /// Static, so the last saved take and screenshot outlive this component and stay reachable
        /// through the static getters.
        /// </summary>
        private static byte[] lastRecord;
        private static byte[] screenshot;

        public string[] presyncSingletonNames;

        public static Recorder Instance {
            get {
                if (instance == null) {
                    instance = (Recorder) GameObject.FindObjectOfType(typeof(Recorder));
                }
                return instance;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int currentFrame {
            get;
            private set;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public float currentTime {
            get {
                // Frame count converted to seconds, e.g. frame 90 at 60 fps gives 1.5.
                return ((float)currentFrame) / ((float)currentFrameRate);
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int currentFrameRate {
            get {
                return currentRecording[currentIndex] == null ? frameRate : currentRecording[currentIndex].fr;
            }
        }

        private void Awake() {
            selfTransform = transform;
            currentRecording.Add(new Recording(this, 0));
            objectsToRecord.Add(new List<Transform>());
            // Entry 0 of each list is created before anything can register.
            nextPropertiesToRecord.Add(new Queue<FrameProperty>());
            if (mode == Mode.Record) {
                currentFrame = 0;
                realRecordingTime = 0.0f;
            }
            else if (mode == Mode.Playback || mode == Mode.Pause) {
                Pause();
            }
            // Each helper in the scene gets the slot equal to its position in this array. With 3
            // helpers and 2 presync names, the helpers take 0 to 2, and slots 3 and 4 stay null
            // until AddPresyncSingleton fills them.
            singletons = (ObjectRecorderHelper[]) GameObject.FindObjectsOfType(typeof(ObjectRecorderHelper));
            for (int i = 0; i < singletons.Length; i++) {
                singletons[i].SetIndex(AddSingleton(i, singletons[i].transform, false), false);
            }
            for (int i = 0; i < presyncSingletonNames.Length; i++) {
                AddObjectAtPosition(singletons.Length + i, null, false);
            }
        }

        private void LateUpdate() {
            if (mode != Mode.Pause) {
                if (mode == Mode.Playback) {
                    lastFrame = currentFrame;
                    // Truncated frame for the elapsed playback time. For example, fr 60, lastFrame
                    // 10 and playbackTime 0.2 give frame 12, so frames 11 and 12 are both applied
                    // below and none is skipped when one render frame spans several recorded
                    // frames.
                    currentFrame = currentRecording[currentIndex].GetClosestFrame(playbackTime);
                    if (currentFrame >= currentRecording[currentIndex].totalFrames) {
                        Stop();
                    }
                    else {
                        // Frame 0 is applied once per run, because the loop starts after lastFrame
                        // and lastFrame begins at 0.
                        if (!frameZeroDone) {
                            frameZeroDone = true;
                            currentRecording[currentIndex].ApplyProperties(0, selfTransform);
                        }
                        for (int i = lastFrame + 1; i <= currentFrame; i++) {
                            currentRecording[currentIndex].ApplyProperties(i, selfTransform);
                        }
                        // Advanced after applying, so the first playback update uses time 0.
                        playbackTime += Time.deltaTime;
                    }
                }
                else if (mode == Mode.Record) {
                    realRecordingTime += Time.deltaTime;
                    // Catches the frame count up to real time, and everything queued goes into the
                    // first frame of the catch-up; at fr 60 with 0.04 s elapsed from frame 0, the
                    // loop ends at frame 3. Frames with nothing queued are only stored when a
                    // later AddProperty pads the list, so trailing empty frames do not count
                    // toward totalFrames.
                    while (currentTime < realRecordingTime) {
                        foreach (FrameProperty property in nextPropertiesToRecord[currentIndex]) {
                            currentRecording[currentIndex].AddProperty(currentFrame, property);
                        }
                        nextPropertiesToRecord[currentIndex].Clear();
                        currentFrame++;
                    }
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void AddObjectAtPosition(int pos, Transform obj, bool onNewRecord) {
            // Pads the chosen list with nulls up to pos, then stores obj there, replacing what
            // that slot held. onNewRecord targets index 1, which must already exist.
            while (pos >= objectsToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Count) {
                objectsToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Add(null);
            }
            objectsToRecord[onNewRecord ? currentIndex + 1 : currentIndex][pos] = obj;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int SyncObject(int childCount, string resourcesPath, bool isLocal, Vector3 position, Vector3 eulerAngles, out bool onNewRecord) {
            // May create the next recording as a side effect, so it runs before any list is
            // chosen.
            onNewRecord = ShouldAddToNew(position);
            // Leaves room for childCount children below the reserved slot: with 5 entries and 2
            // children, slot 7 is reserved and the list grows to 8, so the parent gets 7 and its
            // children 6 and 5.
            AddObjectAtPosition(objectsToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Count + childCount, null, onNewRecord);
            // The Instantiate property carries resourcesPath and the starting location, and is
            // queued for the next recorded frame.
            nextPropertiesToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Enqueue(new FrameProperty((int) FrameProperty.PropertyType.Instantiate, resourcesPath + ":" + AlleTo.Utils.StringUtil.LocationToString(isLocal, position, eulerAngles), objectsToRecord[onNewRecord? currentIndex + 1 : currentIndex].Count - 1));
            return objectsToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Count - 1;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int AddPresyncSingleton(int childCount, Transform obj, bool onNewRecord) {
            for (int i = 0; i < presyncSingletonNames.Length; i++) {
                // Matched by exact GameObject name, and the slot is the name's position after the
                // scene helpers; -1 is returned when no name matches.
                if (presyncSingletonNames[i] == obj.name) {
                    AddObjectAtPosition(singletons.Length + i, obj, onNewRecord);
                    return singletons.Length + i;
                }
            }
            Debug.LogError("Recorder.AddPresyncSingleton: Singleton not found, make sure you added it to the Recorder object!!!");
            return -1;
        }

        private int AddSingleton(int index, Transform obj, bool onNewRecord) {
            AddObjectAtPosition(index, obj, onNewRecord);
            return index;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void SyncProperty(FrameProperty.PropertyType type, string property, int objectIndex, bool onNewRecord, ObjectRecorderHelper helper) {
            // Outside Record mode nothing is queued.
            if (mode != Mode.Record) {
                Debug.LogWarning("Tried to record " + type + " from GO: " + helper.name + ", but Recorder isn't recording");
                return;
            }
            // A helper that still points at a next recording that no longer exists, because a
            // flush promoted it, is switched back to the current one.
            if (onNewRecord && currentIndex + 1 >= nextPropertiesToRecord.Count) {
                helper.ChangeOnNewRecord(false);
                onNewRecord = false;
            }
            if (currentIndex < nextPropertiesToRecord.Count) {
                nextPropertiesToRecord[onNewRecord ? currentIndex + 1 : currentIndex].Enqueue(new FrameProperty((int) type, property, objectIndex));
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public bool ValidIndex(int index) {
            // Checks only the upper bound of the current object list.
            return index < objectsToRecord[currentIndex].Count;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Transform GetRecordedObject(int index) {
            return objectsToRecord[currentIndex][index];
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static int CompareCameraDepth(Camera A, Camera B) {
            // Sorts by ascending depth, so SetScreenshot renders lower-depth cameras first and
            // higher ones over them.
            return A.depth.CompareTo(B.depth);
        }

        public void Play() {
            mode = Mode.Playback;
        }

        public void Pause() {
            mode = Mode.Pause;
        }

        public void Stop() {
            // Rewinds to frame 0 and clears frameZeroDone so the next Play starts from the
            // beginning, then notifies listeners.
            mode = Mode.Pause;
            currentFrame = 0;
            playbackTime = 0;
            frameZeroDone = false;
            if (onStopListeners != null) {
                onStopListeners();
            }
        }

        public void AddFirstFrameProperty(FrameProperty.PropertyType type, string property, int objectIndex) {
            // Goes straight into the current recording's z, bypassing the queue, so it works in
            // any mode.
            currentRecording[currentIndex].AddFirstFrameProperty(new FrameProperty((int) type, property, objectIndex));
        }

        public void ApplyFirstFrameProperties() {
            currentRecording[currentIndex].ApplyFirstFrameProperty();
        }

        public void FlushRecord() {
            enabled = false;

            lastPoint = null;

            // Helpers registered for the next recording are switched to current, since that list
            // is about to become index 0.
            if (currentIndex + 1 < objectsToRecord.Count) {
                for (int i = 0; i < objectsToRecord[currentIndex + 1].Count; i++) {
                    if (objectsToRecord[currentIndex + 1][i] != null) {
                        ObjectRecorderHelper helper = objectsToRecord[currentIndex + 1][i].GetComponent<ObjectRecorderHelper>();
                        helper.ChangeOnNewRecord(false);
                    }
                }
            }

            // If a next recording exists, it is promoted by dropping index 0 from all three lists.
            // Otherwise the current entry is replaced by an empty Recording with a new idx, and
            // the current object list and its slots are kept.
            if (currentIndex + 1 < currentRecording.Count) {
                currentRecording.RemoveAt(0);
                objectsToRecord.RemoveAt(0);
                nextPropertiesToRecord.RemoveAt(0);
            }
            else {
                currentRecording[currentIndex] = new Recording(this, ++currentRecord);
            }

            realRecordingTime = 0.0f;
            currentFrame = 0;
            playbackTime = 0;
            frameZeroDone = false;
            enabled = true;

        }

        public void StockSaveGame(bool compress) {
            enabled = false;

            // Serialized before any rotation, so lastRecordStr holds the take that was current
            // when this was called.
            lastRecordStr = currentRecording[currentIndex].ToString();

            lastPoint = null;

            if (currentIndex + 1 < objectsToRecord.Count) {
                for (int i = 0; i < objectsToRecord[currentIndex + 1].Count; i++) {
                    if (objectsToRecord[currentIndex + 1][i] != null) {
                        ObjectRecorderHelper helper = objectsToRecord[currentIndex + 1][i].GetComponent<ObjectRecorderHelper>();
                        helper.ChangeOnNewRecord(false);
                    }
                }
            }
            // Without compression the take is rotated and the timers reset as in FlushRecord. With
            // compression the current take and its timers are left as they are, and only the saved
            // text is compressed into lastRecord.
            if (!compress) {
                if (currentIndex + 1 < currentRecording.Count) {
                    currentRecording.RemoveAt(0);
                    objectsToRecord.RemoveAt(0);
                    nextPropertiesToRecord.RemoveAt(0);
                }
                else {
                    currentRecording[currentIndex] = new Recording(this, ++currentRecord);
                }

                realRecordingTime = 0.0f;
                currentFrame = 0;
                playbackTime = 0;
            }
            else {
                CompressLastRecord();
            }

            frameZeroDone = false;
            enabled = true;

        }

        public void CompressLastRecord() {
            // Needs StockSaveGame to have filled lastRecordStr first.
            lastRecord = StringCompress.CompressCLZF2(lastRecordStr);
        }

        public void LoadLastRecord() {
            enabled = false;
            // Replaces the current take with the one decoded from lastRecord. SetRecorder then
            // rebinds it and replaces its fr with this recorder's frameRate.
            currentRecording[currentIndex] = Recording.ParseRecording(StringCompress.DecompressCLZF2(lastRecord));
            currentRecording[currentIndex].SetRecorder(this);
            currentFrame = 0;
            playbackTime = 0;
            frameZeroDone = false;
            enabled = true;
        }

        private bool ShouldAddToNew(Vector3 position) {
            // True only when a limit point is set and position lies further along z than it.
            bool addToNew = lastPoint == null ? false : position.z - lastPoint.position.z > 0;
            // The next recording is created only once. Its object list starts with copies of the
            // scene-helper and presync slots, so those shared objects keep the same indices there.
            if (addToNew && currentIndex == currentRecording.Count - 1) {
                currentRecord++;
                currentRecording.Add(new Recording(this, currentRecord));
                objectsToRecord.Add(new List<Transform>());
                nextPropertiesToRecord.Add(new Queue<FrameProperty>());
                for (int i = 0; i < singletons.Length + presyncSingletonNames.Length; i++) {
                    objectsToRecord[currentIndex + 1].Add(objectsToRecord[currentIndex][i]);
                }
            }
            return addToNew;
        }

        public void SetNextRecordLimitPoint(Transform last) {
            lastPoint = last;
        }

        public int GetRecordingIndex() {
            return currentRecording[currentIndex].idx;
        }

        public void AddOnStopListener(OnStopListener listener) {
            onStopListeners += listener;
        }

        public static IEnumerator SetScreenshot() {
            // Waits until rendering has finished for this frame, so it must run as a coroutine,
            // e.g. through StartCoroutine.
            yield return new WaitForEndOfFrame();
            var width = 200;
            var height = 120;

            List<Camera> cams = new List<Camera>((Camera[]) GameObject.FindObjectsOfType(typeof(Camera)));

            cams.Sort(CompareCameraDepth);

            //Create a render texture and assign it to each camera and render them
            var rt = RenderTexture.GetTemporary(width, height, 24);
            RenderTexture.active = rt;
            // Each camera renders into the same texture in depth order, and its target is cleared
            // afterwards so it draws to the screen again.
            for (int i = 0; i < cams.Count; i++) {
                float fov = cams[i].fieldOfView;
                cams[i].targetTexture = rt;
                cams[i].Render();
                cams[i].targetTexture = null;
                cams[i].fieldOfView = fov;
            }

            //Recover the data from the render texture into a texture2D
            var image = new Texture2D(width, height, TextureFormat.RGB24, false);
            // Reads from RenderTexture.active, which is why rt was made active before rendering.
            image.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            image.Apply();

            //Release
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt);

            // Stored in the static field that GetScreenshot returns.
            screenshot = image.EncodeToPNG();
        }

        public static Texture ReadScreenShot(byte[] bytes) {
            var width = 200;
            var height = 120;
            var image = new Texture2D(width, height, TextureFormat.RGB24, false);
            // LoadImage replaces the placeholder 200 by 120 size with the image's own size.
            image.LoadImage(bytes);
            return image;
        }

        public static bool IsRecording() {
            // Reads the field rather than the Instance property, so it returns false until
            // Instance has been read once, as ObjectRecorderHelper.Awake does.
            return instance != null && instance.mode == Mode.Record;
        }

        public static bool IsPlayingRecord() {
            return instance != null && instance.mode == Mode.Playback;
        }

        public static bool IsPaused() {
            return instance != null && instance.mode == Mode.Pause;
        }

        public static byte[] GetLastRecord() {
            return lastRecord;
        }

        public static byte[] GetScreenshot() {
            return screenshot;
        }

        public delegate void OnStopListener();
    }
}
