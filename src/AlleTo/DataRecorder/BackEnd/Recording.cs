/*
 * Stores one recorded take as a list of numbered frames, each holding a list of properties, plus a
 * separate frame z whose properties are applied once at the start. Writers call AddProperty with a
 * frame number, and the list is padded with empty frames so that a list index always equals its
 * frame number. Playback asks GetClosestFrame which frame matches a time, then calls
 * ApplyProperties, which looks up each property's target object through the owning Recorder.
 * ToString and ParseRecording convert the take to and from JSON, and a parsed take needs
 * SetRecorder before any properties are applied.
 */
namespace AlleTo.DataRecorder.BackEnd {
    using UnityEngine;
    using System.Collections.Generic;
    using AlleTo.DataRecorder.FrontEnd;
    using Serialization.Json;
    using System.Text;
    public class Recording {

        /// <summary>
        /// Frames per second of this take, at least 1 when it comes from a Recorder; it converts
        /// between seconds and frame numbers.
        /// </summary>
        public int fr;
        public int idx;
        /// <summary>
        /// The list index is the frame number, and frames that had nothing recorded are empty
        /// RecordingFrame entries.
        /// </summary>
        public List<RecordingFrame> f = new List<RecordingFrame>();
        /// <summary>
        /// Properties applied once through ApplyFirstFrameProperty and kept apart from the numbered
        /// frames.
        /// </summary>
        public RecordingFrame z;
        private Recorder myRecorder;

        /// <summary>
        /// Used when JSON is mapped back to an object; fr stays 0 and no Recorder is bound until
        /// SetRecorder runs.
        /// </summary>
        public Recording() {
            f = new List<RecordingFrame>();
            z = new RecordingFrame();
            idx = 0;
        }

        public Recording(Recorder _myRecorder, int index) {
            myRecorder = _myRecorder;
            fr = Mathf.Max(1, _myRecorder.frameRate);
            f = new List<RecordingFrame>();
            z = new RecordingFrame();
            idx = index;
        }

        public int totalFrames {
            get {
                return f.Count;
            }
        }

        public float recordingLength {
            get {
                // Seconds covered by the stored frames, e.g. 150 frames at fr 60 give 2.5.
                return (float)totalFrames / fr;
            }
        }

        public void SetRecorder(Recorder _myRecorder) {
            myRecorder = _myRecorder;
            // Overwrites any fr read from JSON with the Recorder's current rate.
            fr = Mathf.Max(1, _myRecorder.frameRate);
        }

        public int GetClosestFrame(float toTime) {
            // Truncates toward zero: 0.51 s at fr 60 gives 30.6, so frame 30 is returned.
            return (int)(toTime * fr);
        }

        public void AddProperty(int atFrame, FrameProperty propertyInfo) {
            // Pads the list so the index exists, e.g. adding at frame 5 to an empty list creates
            // frames 0 through 5.
            CheckFrame(atFrame);
            f[atFrame].sp.Add(propertyInfo);
        }

        public void AddFirstFrameProperty(FrameProperty propertyInfo) {
            z.sp.Add(propertyInfo);
        }

        public void ApplyFirstFrameProperty() {
            foreach (FrameProperty property in z.sp) {
                // Instantiate properties act on the Recorder's own transform. Every other type
                // targets the recorded object in slot i and is skipped when the slot is out of
                // range or holds null.
                if (property.t == (int)FrameProperty.PropertyType.Instantiate) {
                    property.Apply(myRecorder.selfTransform);
                }
                else {
                    if (myRecorder.ValidIndex(property.i)) {
                        Transform obj = myRecorder.GetRecordedObject(property.i);
                        if (obj != null) {
                            property.Apply(obj);
                        }
                    }
                }
            }
        }

        public void ApplyProperties(int atFrame, Transform target) {
            // An out-of-range frame is reported and ignored rather than throwing, so callers may
            // step past the end.
            if (atFrame < 0 || atFrame >= f.Count) {
                Debug.LogWarning("Frame " + atFrame + " out of bounds");
                return;
            }
            foreach (FrameProperty property in f[atFrame].sp) {
                if (property.t == (int)FrameProperty.PropertyType.Instantiate) {
                    property.Apply(myRecorder.selfTransform);
                }
                else {
                    if (myRecorder.ValidIndex(property.i)) {
                        Transform obj = myRecorder.GetRecordedObject(property.i);
                        if (obj != null) {
                            property.Apply(obj);
                        }
                    }
                }
            }
        }

        private void CheckFrame(int frame) {
            while (frame >= f.Count) {
                f.Add(new RecordingFrame());
            }
        }

        /// <summary>
        /// Writes fr, idx, z and f with key names equal to the public field names, so
        /// ParseRecording can map the text back onto a Recording. z and each frame are written as
        /// rt plus an sp array of objects with i, p and t.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer = new JsonWriter(sb);

            writer.WriteObjectStart();
            writer.WritePropertyName("fr");
            writer.Write(fr);
            writer.WritePropertyName("idx");
            writer.Write(idx);
            writer.WritePropertyName("z");

            writer.WriteObjectStart();

            writer.WritePropertyName("rt");
            writer.Write(z.rt);
            writer.WritePropertyName("sp");
            writer.WriteArrayStart();

            foreach (FrameProperty prop in z.sp) {
                writer.WriteObjectStart();

                writer.WritePropertyName("i");
                writer.Write(prop.i);
                writer.WritePropertyName("p");
                writer.Write(prop.p);
                writer.WritePropertyName("t");
                writer.Write(prop.t);

                writer.WriteObjectEnd();
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();

            writer.WritePropertyName("f");
            writer.WriteArrayStart();

            foreach (RecordingFrame frame in f) {
                writer.WriteObjectStart();

                writer.WritePropertyName("rt");
                writer.Write(frame.rt);

                writer.WritePropertyName("sp");
                writer.WriteArrayStart();

                foreach (FrameProperty prop in frame.sp) {
                    writer.WriteObjectStart();
                    writer.WritePropertyName("i");
                    writer.Write(prop.i);
                    writer.WritePropertyName("p");
                    writer.Write(prop.p);
                    writer.WritePropertyName("t");
                    writer.Write(prop.t);
                    writer.WriteObjectEnd();
                }

                writer.WriteArrayEnd();
                writer.WriteObjectEnd();
            }

            writer.WriteArrayEnd();
            writer.WriteObjectEnd();

            return sb.ToString();
        }

        /// <summary>
        /// Lets numbers that the JSON reader produces as double be stored in float fields such as
        /// rt.
        /// </summary>
        private static ImporterFunc<double, float> DoubleToFloat = delegate (double input) {
            return (float) input;
        };

        public static Recording ParseRecording(string jsonRecording) {
            JsonMapper.RegisterImporter<double, float>(DoubleToFloat);
            Recording recording = JsonMapper.ToObject<Recording>(jsonRecording);
            // Clears the importers again so the conversion does not stay active for other mapping
            // calls.
            JsonMapper.UnregisterImporters();
            return recording;
        }
    }

    /// <summary>
    /// A single frame: a time value plus the properties stored for it, in the order they were
    /// added.
    /// </summary>
    public class RecordingFrame {
        public float rt;//real time
        public List<FrameProperty> sp = new List<FrameProperty>();//stored properties
    }

}
