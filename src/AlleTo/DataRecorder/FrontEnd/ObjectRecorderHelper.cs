/*
 * Gives its GameObject a slot index in the Recorder, then turns changes to that object into
 * recorded properties. The slot comes from Recorder.Awake for helpers present at load, from
 * SyncObject for objects whose creation is recorded, or from AddPresyncSingleton for named
 * singletons, and child helpers receive the slots just below the parent's. Each LateUpdate, spaced
 * out by the Recorder's syncRate, compares the transform with cached values and queues a Location,
 * Position3D or Rotation property. The public Sync methods let other scripts queue typed values as
 * receiver:value strings. onNewRecord sends all of this to the Recorder's next recording instead
 * of the current one.
 */
using UnityEngine;
using AlleTo.DataRecorder.BackEnd;
using AlleTo.Utils;

namespace AlleTo.DataRecorder.FrontEnd {
    public class ObjectRecorderHelper : MonoBehaviour {
        #region Fields
        private Recorder recorder;

        /// <summary>
        /// Registers by GameObject name through AddPresyncSingleton, so the name must appear in the
        /// Recorder's presyncSingletonNames.
        /// </summary>
        public bool presyncSingleton;
        /// <summary>
        /// Asks the Recorder for a fresh slot and queues an Instantiate property built from
        /// resourcesPath and the starting location. It takes precedence over presyncSingleton.
        /// </summary>
        public bool syncInstantiation;
        public string resourcesPath;

        public bool syncPosition;
        public bool syncRotation;
        /// <summary>
        /// When set, positions and rotations are read and recorded in local space.
        /// </summary>
        public bool isLocal;

        public bool watchPosition;
        /// <summary>
        /// Bounds for watchPosition. minPos is a distance below zero, so minPos 5 destroys the
        /// object once x or y drops under -5.
        /// </summary>
        public float minPos;
        public float maxPos;

        /// <summary>
        /// Last recorded values; a property is queued only when the transform differs from these.
        /// </summary>
        private Vector3 currentPosition;
        private Vector3 currentRotation;
        private Transform selfTransform;

        /// <summary>
        /// True when this object belongs to the Recorder's next recording rather than the current
        /// one; the Recorder can switch it back.
        /// </summary>
        private bool onNewRecord;

        /// <summary>
        /// -1 means no slot has been assigned, and every Sync method does nothing while it stays
        /// -1.
        /// </summary>
        private int recordIndex = -1;

        /// <summary>
        /// Each child receives a slot below this helper's: child i gets recordIndex - 1 - i.
        /// </summary>
        public ObjectRecorderHelper[] childHelpers;

        //for Position synching purposes
        private float nextPosSyncTime = -1;

        #endregion

        /// <summary>
        /// Destroy is deferred, so the following lines still run and leave recorder null, which
        /// LateUpdate checks before doing anything.
        /// </summary>
        private void Awake() {
            if (Recorder.Instance == null) {
                Debug.LogError("No Recorder Found!!");
                Destroy(this);
            }
            selfTransform = transform;
            recorder = Recorder.Instance;
        }

        /// <summary>
        /// Runs after Recorder.Awake has already given each helper present at load a slot; the two
        /// branches below replace that slot for instantiated or presync objects.
        /// </summary>
        private void Start() {
            if (syncInstantiation) {
                SetIndex(recorder.SyncObject(childHelpers.Length, resourcesPath, isLocal, selfTransform.position, selfTransform.eulerAngles, out onNewRecord), false);
            }
            else if (presyncSingleton) {
                SetIndex(recorder.AddPresyncSingleton(childHelpers.Length, selfTransform, false), false);
            }
            // Outside Record mode the component is removed once its slot is registered. With
            // neither sync flag set it is only disabled, which stops LateUpdate but leaves the
            // Sync methods callable.
            if (!Recorder.IsRecording()) {
                Destroy(this);
            }
            else if (!syncPosition && !syncRotation) {
                enabled = false;
            }
            else if (isLocal) {
                // Caches the starting transform so the first LateUpdate records only changes, not
                // the initial state.
                currentPosition = selfTransform.localPosition;
                currentRotation = selfTransform.localEulerAngles;
            }
            else {
                currentPosition = selfTransform.position;
                currentRotation = selfTransform.eulerAngles;
            }
        }

        public void ChangeOnNewRecord(bool onNew) {
            onNewRecord = onNew;
        }

        public void SetIndex(int index, bool autoDestroy) {
            recordIndex = index;
            // Children take on onNewRecord before their own SetIndex so they register in the same
            // recording. With parent slot 7 and two children, the children take 6 and 5, matching
            // the block SyncObject reserves below the parent.
            for (int i = 0; i < childHelpers.Length; i++) {
                childHelpers[i].ChangeOnNewRecord(onNewRecord);
                childHelpers[i].SetIndex(recordIndex - 1 - i, autoDestroy);
            }
            // The transform is stored in the slot even when autoDestroy is set, because playback
            // looks objects up by slot.
            Recorder.Instance.AddObjectAtPosition(recordIndex, transform, onNewRecord);
            if (autoDestroy) {
                Destroy(this);
            }
        }

        public int GetIndex() {
            return recordIndex;
        }

        private void LateUpdate() {
            // With no Recorder or no slot, this error repeats every frame until the component is
            // removed or disabled.
            if (recorder == null || recordIndex == -1) {
                Debug.LogError("ObjectRecoredHelper:  + " + transform + "RecordIndex Not Set!!!", this);
                return;
            }

            if (watchPosition) {
                // Only x and y are tested, so movement along z never triggers the destroy.
                if (selfTransform.position.x > maxPos || selfTransform.position.y > maxPos || selfTransform.position.x < -minPos || selfTransform.position.y < -minPos) {
                    Debug.Log("watchPosition: Destroying gameObject --- " + gameObject.name);
                    Destroy(gameObject);
                    enabled = false;
                    return;
                }
            }

            // nextPosSyncTime starts at -1, so the first frame always checks. After that, checks
            // are spaced 1/syncRate seconds apart, about 0.017 s at syncRate 60.
            if (Time.time > nextPosSyncTime) {
                if (syncPosition) {
                    if (isLocal) {
                        // Unity's Vector3 inequality ignores very small differences, and the cache
                        // is not updated in that case, so slow drift is recorded once it adds up
                        // past that tolerance.
                        if (currentPosition != selfTransform.localPosition) {
                            currentPosition = selfTransform.localPosition;
                            // When position and rotation both changed in the same check, one
                            // Location property carries both instead of two separate entries.
                            if (syncRotation && currentRotation != selfTransform.localEulerAngles) {
                                currentRotation = selfTransform.localEulerAngles;
                                recorder.SyncProperty(FrameProperty.PropertyType.Location, StringUtil.LocationToString(true, currentPosition, currentRotation), recordIndex, onNewRecord, this);
                            }
                            else {
                                recorder.SyncProperty(FrameProperty.PropertyType.Position3D, StringUtil.Position3DToString(true, currentPosition), recordIndex, onNewRecord, this);
                            }
                        }
                        else if (syncRotation && currentRotation != selfTransform.localEulerAngles) {
                            currentRotation = selfTransform.localEulerAngles;
                            // A rotation-only change is written in the same three-component text
                            // format as a position.
                            recorder.SyncProperty(FrameProperty.PropertyType.Rotation, StringUtil.Position3DToString(true, currentRotation), recordIndex, onNewRecord, this);
                        }
                    }
                    else {
                        if (currentPosition != selfTransform.position) {
                            currentPosition = selfTransform.position;
                            if (syncRotation && currentRotation != selfTransform.eulerAngles) {
                                currentRotation = selfTransform.eulerAngles;
                                recorder.SyncProperty(FrameProperty.PropertyType.Location, StringUtil.LocationToString(false, currentPosition, currentRotation), recordIndex, onNewRecord, this);
                            }
                            else {
                                recorder.SyncProperty(FrameProperty.PropertyType.Position3D, StringUtil.Position3DToString(false, currentPosition), recordIndex, onNewRecord, this);
                            }
                        }
                        else if (syncRotation && currentRotation != selfTransform.eulerAngles) {
                            currentRotation = selfTransform.eulerAngles;
                            recorder.SyncProperty(FrameProperty.PropertyType.Rotation, StringUtil.Position3DToString(false, currentRotation), recordIndex, onNewRecord, this);
                        }
                    }
                }
                else if (syncRotation) {
                    if (currentRotation != (isLocal ? selfTransform.localEulerAngles : selfTransform.eulerAngles)) {
                        currentRotation = (isLocal ? selfTransform.localEulerAngles : selfTransform.eulerAngles);
                        recorder.SyncProperty(FrameProperty.PropertyType.Rotation, StringUtil.Position3DToString(isLocal, currentRotation), recordIndex, onNewRecord, this);
                    }
                }
                nextPosSyncTime = Time.time + (1 / recorder.syncRate);
            }
        }

        public void SyncFunctionCall(string function) {
            if (recordIndex == -1) {
                return;
            }
            // The function name is queued as given, tagged FunctionCall.
            recorder.SyncProperty(FrameProperty.PropertyType.FunctionCall, function, recordIndex, onNewRecord, this);
        }

        public void SetPosition2D(Vector2 position) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.Position2D, StringUtil.Vector2ToString(position), recordIndex, onNewRecord, this);
        }

        public void SyncInteger(int integer, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            // The payload is the receiver name, a colon, then the value text, e.g. SetScore:12.
            recorder.SyncProperty(FrameProperty.PropertyType.Integer, functionReceiver + ":" + integer, recordIndex, onNewRecord, this);
        }

        public void SyncFloat(float value, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.Float, functionReceiver + ":" + StringUtil.FloatToString(value), recordIndex, onNewRecord, this);
        }

        public void SyncBoolean(bool value, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.Boolean, functionReceiver + ":" + StringUtil.BoolToString(value), recordIndex, onNewRecord, this);
        }

        public void SyncString(string value, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.String, functionReceiver + ":" + value, recordIndex, onNewRecord, this);
        }

        public void SyncVector2(Vector2 value, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.Vector2, functionReceiver + ":" + StringUtil.Vector2ToString(value), recordIndex, onNewRecord, this);
        }

        public void SyncVector3(Vector3 value, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            recorder.SyncProperty(FrameProperty.PropertyType.Vector3, functionReceiver + ":" + StringUtil.Vector3ToString(value), recordIndex, onNewRecord, this);
        }

        public void SyncVector3AndString(Vector3 value, string valueStr, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            // Three fields separated by colons: receiver, vector text, then valueStr.
            recorder.SyncProperty(FrameProperty.PropertyType.Vector3AndString, functionReceiver + ":" + StringUtil.Vector3ToString(value) + ":" + valueStr, recordIndex, onNewRecord, this);
        }

        public void SyncVector3AndInt(Vector3 value, int valueInt, string functionReceiver) {
            if (recordIndex == -1) {
                return;
            }
            // Tagged with the same Vector3AndString type as SyncVector3AndString, with the integer
            // written as text in the third field.
            recorder.SyncProperty(FrameProperty.PropertyType.Vector3AndString, functionReceiver + ":" + StringUtil.Vector3ToString(value) + ":" + valueInt, recordIndex, onNewRecord, this);
        }
    }
}
