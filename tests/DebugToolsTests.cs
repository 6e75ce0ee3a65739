// The debug console, the recorder and the AlleTo utilities (StringCrypt, SHA1, IntelHexParser, FileUtils).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlleTo.DataRecorder.BackEnd;
using AlleTo.DataRecorder.FrontEnd;
using AlleTo.DebugConsole;
using AlleTo.Utils;
using AlleTo.Utils.Compression;
using AlleTo.Utils.Encryption;
using UnityEngine;
using Xunit;

public class DebugToolsTests
{
    const float Frame = Harness.Frame;

    /// <summary>
    /// Its methods have no callers in this code. The recorder replays synced calls to them by
    /// method name, and each call is logged as "Name value".
    /// </summary>
    public class Receiver : MonoBehaviour
    {
        public readonly List<string> Got = new List<string>();
        void Score(int v) { Got.Add("Score " + v); }
        void Say(string v) { Got.Add("Say " + v); }
        void Aim(Vector3 v) { Got.Add("Aim " + v.x + "," + v.y + "," + v.z); }
        void Jump() { Got.Add("Jump"); }
    }

    /// <summary>
    /// An empty marker type. Tests find the replayed spawn by this component, and one test uses it
    /// as a host for a coroutine.
    /// </summary>
    public class ReplayBall : MonoBehaviour
    {
    }

    // A new scene: engine cleared, the console's and recorder's statics back to their start values.
    static void Fresh()
    {
        // Resets every static field of DebugConsole and Recorder that is neither const nor
        // readonly: value types to their default, others to null. Without this, a singleton such
        // as the console's Instance would carry over from an earlier test. Readonly statics keep
        // their values.
        Engine.Reset();
        foreach (Type type in new[] { typeof(DebugConsole), typeof(Recorder) })
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }

    // A component whose fields are set before its Awake, as a scene holds it.
    static T Add<T>(string name, Action<T> set, Transform parent = null) where T : Component
    {
        // The object starts inactive, so Unity does not run Awake at AddComponent. Awake runs only
        // when the object, and any inactive parent, becomes active, after set has filled the
        // fields.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Two frames pass after the click, so GUIScreen.Controls read afterwards shows its result.
    /// </summary>
    static void Press(string text)
    {
        GUIScreen.Click(text);
        Engine.Step(Frame);
        Engine.Step(Frame);
    }

    /// <summary>
    /// Each captured line is "Type text", for example "Log OpenURL: …" or "Error …". The finally
    /// removes the handler even if the action throws.
    /// </summary>
    static List<string> Logged(Action action)
    {
        List<string> lines = new List<string>();
        Application.LogCallback add = (text, stack, type) => lines.Add(type + " " + text);
        Application.logMessageReceived += add;
        try { action(); }
        finally { Application.logMessageReceived -= add; }
        return lines;
    }

    [Fact]
    public void Console_OpensByKeysOrTouches_ShowsLogsByFilter_CopyMode_Pause_Close()
    {
        Fresh();
        new GameObject("Console").AddComponent<DebugConsole>();
        Engine.Step(Frame);
        Assert.False(DebugConsole.IsActivated());
        // The three keys are held for one frame together and then released.
        foreach (KeyCode k in new[] { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D })
            Input.SetKey(k, true);
        Engine.Step(Frame);
        foreach (KeyCode k in new[] { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D })
            Input.SetKey(k, false);
        Assert.True(DebugConsole.IsActivated());

        Debug.LogError("boom");
        Debug.Log("hello");
        Engine.Step(Frame);
        Assert.Contains("label 'boom'", GUIScreen.Controls);
        Assert.Contains("label 'hello'", GUIScreen.Controls);
        // The stack trace of the logged messages contains this test's method name. Its absence
        // after HideStackTrace shows the traces are hidden.
        Assert.Contains(GUIScreen.Controls, c => c.Contains(nameof(Console_OpensByKeysOrTouches_ShowsLogsByFilter_CopyMode_Pause_Close)));
        DebugConsole.HideStackTrace = true;
        Press("Errors");
        Assert.Contains("label 'boom'", GUIScreen.Controls);
        Assert.DoesNotContain("label 'hello'", GUIScreen.Controls);
        Assert.DoesNotContain(GUIScreen.Controls, c => c.Contains(nameof(Console_OpensByKeysOrTouches_ShowsLogsByFilter_CopyMode_Pause_Close)));
        Press("Normals");
        Assert.Contains("label 'hello'", GUIScreen.Controls);
        Assert.DoesNotContain("label 'boom'", GUIScreen.Controls);

        Press("All");
        Press("Pause");
        Assert.Equal(0f, Time.timeScale);
        Press("Edit");
        // Edit mode shows the log as one text area that starts with the first message and a
        // newline.
        Assert.Contains(GUIScreen.Controls, c => c.StartsWith("area 'boom\n"));
        Press("Pause");
        Assert.Equal(1f, Time.timeScale);
        Press("View");
        Press("Clear");
        Assert.DoesNotContain("label 'boom'", GUIScreen.Controls);

        Press("X");
        Assert.False(DebugConsole.IsActivated());
        for (int i = 0; i < 20; i++)
            Engine.Step(Frame);
        // Four default touches for one frame reopen the closed console.
        Input.SetTouches(new Touch[4]);
        Engine.Step(Frame);
        Input.SetTouches();
        Assert.True(DebugConsole.IsActivated());
    }

    [Fact]
    public void Console_OnlyTheFirstStays()
    {
        Fresh();
        DebugConsole first = new GameObject("Console").AddComponent<DebugConsole>();
        DebugConsole second = new GameObject("Console2").AddComponent<DebugConsole>();
        Engine.Step(Frame);
        // Unity's == treats a destroyed object as null, so this shows the second console was
        // destroyed within one frame while the first was kept.
        Assert.True(first != null);
        Assert.True(second == null);
        Assert.Same(first, DebugConsole.Instance);
    }

    [Fact]
    public void Console_GameObjectsTab_BrowsesEditsAndDeactivates()
    {
        Fresh();
        new GameObject("Console").AddComponent<DebugConsole>().Activate();
        GameObject target = new GameObject("Target");
        new GameObject("Child").transform.SetParent(target.transform, false);
        Press("GameObjects");
        // A button label is name:childCount. Target has one child, so its button is "Target:1",
        // and its child's is "Child:0".
        Press("Target:1");
        Assert.Contains("button 'Child:0'", GUIScreen.Controls);
        // The x, y and z fields follow the Position label at offsets 1, 2 and 3. The one-axis test
        // further down sets offset 2 and sees y move.
        int field = GUIScreen.IndexOf("label 'Position:'") + 1;
        GUIScreen.Set(field, "1");
        GUIScreen.Set(field + 1, "2");
        GUIScreen.Set(field + 2, "3");
        Engine.Step(Frame);
        Assert.Equal(new Vector3(1, 2, 3), target.transform.position);

        // Both the target and its child are deactivated. Activate is then checked on the target
        // only.
        Press("Deactivate Recursively");
        Assert.False(target.activeSelf);
        Assert.False(target.transform.GetChild(0).gameObject.activeSelf);
        Press("Activate");
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void Console_SendsEmail_AndMiscsTools()
    {
        Fresh();
        // Prefs go to a new temp file, so deleting them cannot touch another test's keys.
        PlayerPrefs.Use(Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json"));
        new GameObject("Console").AddComponent<DebugConsole>().Activate();
        Debug.LogWarning("low memory");
        Engine.Step(Frame);
        GUIScreen.Set(GUIScreen.IndexOf("label 'Email: '") + 1, "dev@example.com");
        List<string> log = Logged(() => Press("Send email"));
        string mail = log.Single(l => l.StartsWith("Log OpenURL: "));
        // The mail is opened as a mailto URL. The subject and the body, which starts with the
        // device model, are percent-escaped (a space becomes %20), and the body includes the
        // logged warning.
        Assert.StartsWith("Log OpenURL: mailto:dev@example.com?subject=AppDebug%20-%20App&body=DeviceModel%3A%20", mail);
        Assert.Contains("low%20memory", mail);
        // A second press right after produces no OpenURL line.
        Assert.DoesNotContain(Logged(() => Press("Send email")), l => l.Contains("OpenURL"));

        PlayerPrefs.SetString("k", "v");
        Press("Miscs");
        Assert.Contains(GUIScreen.Controls, c => c.StartsWith("label 'DeviceModel: "));
        Press("Delete PlayerPrefs");
        Assert.False(PlayerPrefs.HasKey("k"));
        Press("Show Stats");
        Press("X");
        Assert.Contains(GUIScreen.Controls, c => c.StartsWith("label 'FPS: "));

        GameObject other = new GameObject("Other");
        DebugConsole.Instance.Activate();
        Engine.Step(Frame);
        GUIScreen.Set(GUIScreen.IndexOf("label 'Load Scene By Name:'") + 1, "Level2");
        Press("Load");
        // Loading by name makes Level2 the active scene and destroys the other object. The
        // console's Instance survives.
        Assert.Equal("Level2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(other == null);
        Assert.True(DebugConsole.Instance != null);
    }

    /// <summary>
    /// Records a spawned ball over five moves, saves, reloads and replays it. The replay pauses and
    /// resumes, and the positions seen during playback must equal the recorded ones exactly.
    /// </summary>
    [Fact]
    public void Recorder_RecordsSpawnAndMoves_SavesReloadsAndPlaysBack()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.frameRate = 20; r.presyncSingletonNames = new string[0]; });
        ObjectRecorderHelper ball = Add<ObjectRecorderHelper>("Ball", h =>
        {
            h.syncInstantiation = true;
            h.resourcesPath = "Recorded/ReplayBall";
            h.syncPosition = true;
            h.childHelpers = new ObjectRecorderHelper[0];
        });
        Engine.Step(Frame);
        // The first entry is the spawn position. Moves then give (1,0.5,0) through (5,2.5,0), so
        // six positions in all.
        List<Vector3> recorded = new List<Vector3> { Vector3.zero };
        for (int k = 1; k <= 5; k++)
        {
            ball.transform.position = new Vector3(k, k * 0.5f, 0);
            recorded.Add(ball.transform.position);
            Engine.Step(Frame);
        }
        // Two more frames pass with the ball at its last position before the save.
        Engine.Step(Frame);
        Engine.Step(Frame);
        recorder.StockSaveGame(true);
        Assert.NotNull(Recorder.GetLastRecord());
        UnityEngine.Object.Destroy(ball.gameObject);

        bool stopped = false;
        recorder.AddOnStopListener(() => stopped = true);
        recorder.LoadLastRecord();
        recorder.Play();
        List<Vector3> played = new List<Vector3>();
        Action observe = () =>
        {
            Engine.Step(Frame);
            ReplayBall spawned = (ReplayBall)UnityEngine.Object.FindObjectOfType(typeof(ReplayBall));
            // A position is taken only when it differs from the last one taken, so played grows
            // only when the replayed ball moves.
            if (spawned != null && (played.Count == 0 || played.Last() != spawned.transform.position))
                played.Add(spawned.transform.position);
        };
        observe();
        observe();
        recorder.Pause();
        int seen = played.Count;
        // Three frames while paused must add no new position.
        for (int i = 0; i < 3; i++)
            observe();
        Assert.Equal(seen, played.Count);
        recorder.Play();
        List<string> log = Logged(() =>
        {
            // Runs at most 20 frames, ending early once the stop listener has fired.
            for (int i = 0; i < 20 && !stopped; i++)
                observe();
        });
        Assert.True(stopped);
        Assert.True(Recorder.IsPaused());
        Assert.Equal(recorded, played);
        Assert.DoesNotContain(log, l => l.Contains("out of bounds"));
    }

    /// <summary>
    /// A recorder and a helper under one inactive scene object, plus a presync singleton named in
    /// presyncSingletonNames. Four synced calls over two frames are replayed on the receiver, and a
    /// first-frame property moves the singleton on load.
    /// </summary>
    [Fact]
    public void Recorder_SceneAndPresyncSingletons_ReplaySyncedCallsAndFirstFrame()
    {
        Fresh();
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        ObjectRecorderHelper prop = Add<ObjectRecorderHelper>("Prop", h => h.childHelpers = new ObjectRecorderHelper[0], scene.transform);
        Receiver receiver = prop.gameObject.AddComponent<Receiver>();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.frameRate = 20; r.presyncSingletonNames = new[] { "Hero" }; }, scene.transform);
        scene.SetActive(true);
        ObjectRecorderHelper hero = Add<ObjectRecorderHelper>("Hero", h => { h.presyncSingleton = true; h.childHelpers = new ObjectRecorderHelper[0]; });
        Engine.Step(Frame);
        Assert.Equal(0, prop.GetIndex());
        // The scene's helper gets index 0, and the presync singleton named Hero gets index 1.
        Assert.Equal(1, hero.GetIndex());
        Assert.Same(prop.transform, recorder.GetRecordedObject(0));

        prop.SyncInteger(7, "Score");
        // Properties are written as "Method:value", as "Score:1" in the JSON test shows. The value
        // "a:b", which has its own colon, still comes back whole in "Say a:b".
        prop.SyncString("a:b", "Say");
        Engine.Step(Frame);
        prop.SyncVector3(new Vector3(1, 2, 3), "Aim");
        prop.SyncFunctionCall("Jump");
        Engine.Step(Frame);
        Engine.Step(Frame);
        // Index 1 is the hero's slot, so applying first-frame properties places the hero at
        // (4,5,6).
        recorder.AddFirstFrameProperty(FrameProperty.PropertyType.Position3D, AlleTo.Utils.StringUtil.Position3DToString(false, new Vector3(4, 5, 6)), 1);
        recorder.StockSaveGame(true);
        recorder.LoadLastRecord();
        recorder.ApplyFirstFrameProperties();
        Assert.Equal(new Vector3(4, 5, 6), hero.transform.position);

        recorder.Play();
        // Plays at most ten frames, stopping sooner once playback ends.
        for (int i = 0; i < 10 && Recorder.IsPlayingRecord(); i++)
            Engine.Step(Frame);
        Assert.Equal(new[] { "Score 7", "Say a:b", "Aim 1,2,3", "Jump" }, receiver.Got);
    }

    [Fact]
    public void Recorder_SegmentsBeyondLimitPoint_WithTheirChildren()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.presyncSingletonNames = new string[0]; });
        // The limit point is at z=10 while the car starts at z=20. After the first frame, the
        // recording index is still 0 and slot 0 is not valid.
        recorder.SetNextRecordLimitPoint(new GameObject("Limit") { transform = { position = new Vector3(0, 0, 10) } }.transform);
        ObjectRecorderHelper child = Add<ObjectRecorderHelper>("Wheel", h => h.childHelpers = new ObjectRecorderHelper[0]);
        ObjectRecorderHelper car = Add<ObjectRecorderHelper>("Car", h =>
        {
            h.syncInstantiation = true;
            h.resourcesPath = "Recorded/ReplayBall";
            h.childHelpers = new[] { child };
            h.transform.position = new Vector3(0, 0, 20);
        });
        Engine.Step(Frame);
        Assert.Equal(0, recorder.GetRecordingIndex());
        Assert.False(recorder.ValidIndex(0));
        // Flushing moves to recording 1 and registers the child wheel at index 0, before its
        // parent car at 1.
        recorder.FlushRecord();
        Assert.Equal(1, recorder.GetRecordingIndex());
        Assert.Same(child.transform, recorder.GetRecordedObject(0));
        Assert.Same(car.transform, recorder.GetRecordedObject(1));
    }

    [Fact]
    public void Recorder_PlayedAgainAfterItsEnd_AppliesItsFirstFrameAgain()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.frameRate = 20; r.presyncSingletonNames = new string[0]; });
        Add<ObjectRecorderHelper>("Ball", h =>
        {
            h.syncInstantiation = true;
            h.resourcesPath = "Recorded/ReplayBall";
            h.childHelpers = new ObjectRecorderHelper[0];
        });
        Engine.Step(Frame);
        Engine.Step(Frame);
        recorder.StockSaveGame(true);
        recorder.LoadLastRecord();
        // Each run first destroys any replayed ball and then plays to the end. A ball exists again
        // after the second run, so the first frame, with its spawn, is applied again on every
        // play.
        for (int run = 0; run < 2; run++)
        {
            UnityEngine.Object spawned = UnityEngine.Object.FindObjectOfType(typeof(ReplayBall));
            if (spawned != null)
                UnityEngine.Object.Destroy(((ReplayBall)spawned).gameObject);
            recorder.Play();
            for (int i = 0; i < 10 && Recorder.IsPlayingRecord(); i++)
                Engine.Step(Frame);
            Assert.True(Recorder.IsPaused());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(ReplayBall)));
        }
    }

    [Fact]
    public void Recorder_Thumbnail_IsA200x120Png()
    {
        Fresh();
        new GameObject("Camera").AddComponent<Camera>();
        ReplayBall host = new GameObject("Host").AddComponent<ReplayBall>();
        host.StartCoroutine(Recorder.SetScreenshot());
        Engine.Step(Frame);
        byte[] png = Recorder.GetScreenshot();
        // The bytes begin with the start of the PNG signature, and the decoded image is 200 by
        // 120.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        Texture image = Recorder.ReadScreenShot(png);
        Assert.Equal(200, image.width);
        Assert.Equal(120, image.height);
    }

    [Fact]
    public void Recording_JsonAndLzf_RoundTrip()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.frameRate = 30; r.presyncSingletonNames = new string[0]; });
        Recording recording = new Recording(recorder, 2);
        recording.AddProperty(1, new FrameProperty((int)FrameProperty.PropertyType.String, "Say:x \"q\" é", 3));
        recording.AddFirstFrameProperty(new FrameProperty((int)FrameProperty.PropertyType.Integer, "Score:1", 0));
        string json = recording.ToString();
        // The JSON starts with the frame rate (30), the index passed to the constructor (2) and
        // the first-frame block.
        Assert.StartsWith("{\"fr\":30,\"idx\":2,\"z\":{\"rt\":0", json);
        // Goes through JSON, LZF compression and decompression, then parsing. The string with
        // quotes and a non-ASCII letter must come back unchanged.
        Recording back = Recording.ParseRecording(StringCompress.DecompressCLZF2(StringCompress.CompressCLZF2(json)));
        Assert.Equal(2, back.idx);
        Assert.Equal(2, back.totalFrames);
        Assert.Equal("Say:x \"q\" é", back.f[1].sp[0].p);
        Assert.Equal(3, back.f[1].sp[0].i);
        Assert.Equal("Score:1", back.z.sp[0].p);

        // Each copy is 28 characters, so 400 copies are 11200. The packed bytes must come to fewer
        // than 1120.
        string repetitive = string.Concat(Enumerable.Repeat("{\"i\":0,\"p\":\"w,1,2,3\",\"t\":2},", 400));
        byte[] packed = StringCompress.CompressCLZF2(repetitive);
        Assert.True(packed.Length < repetitive.Length / 10);
        Assert.Equal(repetitive, StringCompress.DecompressCLZF2(packed));
    }

    [Fact]
    public void StringCrypt_DecryptsWhatItEncrypted_WithAndWithoutBase64()
    {
        string text = "Secret: Ünïcode & 123";
        string encoded = StringCrypt.Encrypt(text, "k3y");
        Assert.NotEqual(text, encoded);
        Assert.Equal(text, StringCrypt.Decrypt(encoded, "k3y"));
        string raw = StringCrypt.Encrypt(text, "k3y", false);
        // The default form is the Base64 of the UTF-8 bytes of the raw form, and each form
        // decrypts with its own flag.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(raw)), encoded);
        Assert.Equal(text, StringCrypt.Decrypt(raw, "k3y", false));
    }

    [Fact]
    public void Sha1_GivesStandardDigests_AcrossPaddingEdges()
    {
        // Digests of "abc" and of the empty string.
        Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", new SHA1().DoHash("abc"));
        Assert.Equal("DA39A3EE5E6B4B0D3255BFEF95601890AFD80709", new SHA1().DoHash(""));
        SHA1 sha = new SHA1();
        // One instance is reused. Each Digest must match the platform SHA-1 of that data alone, so
        // Digest starts the hash over. The lengths sit around the 64-byte block, where 56 or more
        // bytes leave no room for padding plus the 8-byte length and need an extra block.
        foreach (int length in new[] { 55, 56, 63, 64, 65, 200 })
        {
            // The byte cast wraps past 255; for example i=40 gives 280, stored as 24.
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
            sha.Update(data, 0, data.Length);
            Assert.Equal(System.Security.Cryptography.SHA1.HashData(data), sha.Digest());
        }
    }

    const string Hex =
        ":10010000101112131415161718191A1B1C1D1E1F77\r\n" +
        ":080110002021222324252627CB\r\n" +
        ":0801180028292A2B2C2D2E2F83\r\n" +
        ":090000003132333435363738391A\r\n" +
        ":00000001FF\r\n";

    [Fact]
    public void IntelHex_TwoSegments_TheirBytesSizesCrcAndParts()
    {
        IntelHexParser hex = null;
        // The parser logs while it is being built, so the log is captured around the constructor.
        List<string> log = Logged(() => hex = new IntelHexParser(Hex));
        Assert.Equal("101112131415161718191A1B1C1D1E1F202122232425262728292A2B2C2D2E2F", hex.GetData(0));
        Assert.Equal(32u, hex.GetByteSizeOfSegment(0));
        Assert.Equal(0x82E1, hex.GetCRC16(0));
        Assert.Equal("313233343536373839", hex.GetData(1));
        Assert.Equal(0x29B1, hex.GetCRC16(1));
        Assert.Contains("Log Number of segments: 2", log);
        Assert.Contains("Log  Address: 0x100", log);
        // Segment 1 holds 9 bytes (18 hex digits), which in 2-byte parts gives 5. Part 1 is the
        // second pair, "3334". Part 4 is the last lone byte, "39", and part 5 is empty.
        Assert.Equal(5, hex.GetMaxPartOfNBytes(1, 2));
        Assert.Equal("3334", hex.GetNthDataPartsForByteLength(1, 1, 2));
        Assert.Equal("39", hex.GetNthDataPartsForByteLength(1, 4, 2));
        Assert.Equal(string.Empty, hex.GetNthDataPartsForByteLength(1, 5, 2));
    }

    [Fact]
    public void IntelHex_RecordChecksumsAndTypes()
    {
        List<string> log = Logged(() => new IntelHexParser(
            ":020000040001F9\r\n:0400000500000100F6\r\n:02000000AABB00\r\n:02000000AABB99\r\n:020000040001F8\r\n:00000001FE\r\n:00000001FF\r\n:02000000AABB99\r\n"));
        Assert.Contains("Log Start address: 0x100", log);
        Assert.Contains(log, l => l.StartsWith("Error HexFile Data Record line checksum error"));
        Assert.Contains("Error HexFile Extended Linear Address line checksum error", log);
        Assert.Contains("Error Illegal End-Of-Line record received", log);
        Assert.Contains("Log  Address: 0x10000", log);
        Assert.Equal(3, log.Count(l => l.StartsWith("Error")));
    }

    [Fact]
    public void IntelHex_LfLinesWithoutAFinalNewline_ReadLikeCrlf()
    {
        IntelHexParser hex = null;
        // The same records with LF endings and no final newline must give the same segments and no
        // errors.
        List<string> log = Logged(() => hex = new IntelHexParser(Hex.Replace("\r\n", "\n").TrimEnd('\n')));
        Assert.Equal("101112131415161718191A1B1C1D1E1F202122232425262728292A2B2C2D2E2F", hex.GetData(0));
        Assert.Equal("313233343536373839", hex.GetData(1));
        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void IntelHex_RecordInsideARow_LandsAtItsOwnAddress()
    {
        IntelHexParser hex = new IntelHexParser(":04020000A0A1A2A374\r\n:04020400B0B1B2B330\r\n:00000001FF\r\n");
        // The second record's bytes follow the first's in the image.
        Assert.Equal("A0A1A2A3B0B1B2B3", hex.GetData(0));
    }

    [Fact]
    public void IntelHex_RecordRunningPastItsRow_GoesOnIntoTheNextRow()
    {
        IntelHexParser hex = new IntelHexParser(
            ":080200004041424344454647DA\r\n:1002080048494A4B4C4D4E4F5051525354555657EE\r\n:0802180058595A5B5C5D5E5F02\r\n:00000001FF\r\n");
        // Three records, the middle one running past its row, make one 32-byte segment in address
        // order.
        Assert.Equal("404142434445464748494A4B4C4D4E4F505152535455565758595A5B5C5D5E5F", hex.GetData(0));
        Assert.Equal(32u, hex.GetByteSizeOfSegment(0));
    }

    [Fact]
    public void IntelHex_RecordWithABadChecksum_StaysOutOfTheImage()
    {
        IntelHexParser hex = new IntelHexParser(
            ":10010000101112131415161718191A1B1C1D1E1F77\r\n:10011000202122232425262728292A2B2C2D2EFF67\r\n:040120003031323315\r\n:00000001FF\r\n");
        // The record that fails its checksum is left out. Its 16 bytes read as FF, and the bytes
        // after it stay at their own address.
        Assert.Equal("101112131415161718191A1B1C1D1E1F" + string.Concat(Enumerable.Repeat("FF", 16)) + "30313233", hex.GetData(0));
    }

    [Fact]
    public void FileUtils_MovesCopiesFindsAndRewritesFiles()
    {
        string root = Path.Combine(Path.GetTempPath(), "fileutils-" + Guid.NewGuid().ToString("N"));
        string src = Path.Combine(root, "proj_x", "src");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        FileUtils.TextToFile(Path.Combine(src, "a.txt"), "one\ntwo");
        // With true, the text is appended, so the file reads as three lines.
        FileUtils.TextToFile(Path.Combine(src, "a.txt"), "\nthree", true);
        FileUtils.BytesToFile(Path.Combine(src, "sub", "b.bin"), new byte[] { 1, 2 }, FileMode.Create);
        FileUtils.TextToFile(Path.Combine(src, "b.meta"), "m");
        Assert.Equal(new[] { "one", "two", "three" }, FileUtils.FileToLines(Path.Combine(src, "a.txt")));

        string dest = Path.Combine(root, "dest");
        // Files ending in .meta are not copied, while the subdirectory is.
        FileUtils.DirectoryCopy(src, dest, new[] { ".meta" });
        Assert.True(File.Exists(Path.Combine(dest, "sub", "b.bin")));
        Assert.False(File.Exists(Path.Combine(dest, "b.meta")));

        FileUtils.ReplaceInFile(Path.Combine(dest, "a.txt"), "two", "2");
        FileUtils.CopyFileWithOverride(Path.Combine(dest, "a.txt"), Path.Combine(src, "a.txt"));
        Assert.Equal("one\n2\nthree", FileUtils.FileToText(Path.Combine(src, "a.txt")));
        // The move replaces the existing file at the destination and removes the source.
        FileUtils.MoveFileWithOverride(Path.Combine(src, "b.meta"), Path.Combine(dest, "a.txt"));
        Assert.Equal("m", FileUtils.FileToText(Path.Combine(dest, "a.txt")));
        Assert.False(File.Exists(Path.Combine(src, "b.meta")));

        // The name of the directory in the path that starts with "proj" is returned, or null when
        // there is none.
        Assert.Equal("proj_x", FileUtils.FindDirectoryInPath(Path.Combine(src, "sub", "b.bin"), "proj"));
        Assert.Null(FileUtils.FindDirectoryInPath(Path.Combine(src, "sub", "b.bin"), "nowhere-" + Guid.NewGuid()));
        // The first path is taken as a directory, so a/b/c to a/b/d/e.txt is "../d/e.txt". Paths
        // with no common part give the target unchanged.
        Assert.Equal("../d/e.txt", FileUtils.RelativePath("a/b/c", "a/b/d/e.txt", false));
        Assert.Equal("x/y", FileUtils.RelativePath("a/b", "x/y", false));

        File.SetAttributes(Path.Combine(dest, "sub", "b.bin"), FileAttributes.ReadOnly);
        // Deletes the whole tree, including a file marked read-only.
        FileUtils.DeleteDirectoryWithPermissions(root);
        Assert.False(Directory.Exists(root));
    }

    [Fact]
    public void Console_SelectingAnObject_LeavesItsTransformAsItIs()
    {
        Fresh();
        new GameObject("Console").AddComponent<DebugConsole>().Activate();
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(1.234f, 0, 0);
        Press("GameObjects");
        Press("Target:0");
        // Only selecting the object must leave its position exactly as it was set.
        Assert.Equal(new Vector3(1.234f, 0, 0), target.transform.position);
    }

    [Fact]
    public void Console_EditingOneAxis_MovesTheObject()
    {
        Fresh();
        new GameObject("Console").AddComponent<DebugConsole>().Activate();
        GameObject target = new GameObject("Target");
        Press("GameObjects");
        Press("Target:0");
        GUIScreen.Set(GUIScreen.IndexOf("label 'Position:'") + 2, "5");
        Engine.Step(Frame);
        Engine.Step(Frame);
        Assert.Equal(new Vector3(0, 5, 0), target.transform.position);
    }

    [Fact]
    public void Console_SelectedObjectDestroyed_IsNoLongerShown()
    {
        Fresh();
        new GameObject("Console").AddComponent<DebugConsole>().Activate();
        GameObject target = new GameObject("Target");
        new GameObject("Child").transform.SetParent(target.transform, false);
        Press("GameObjects");
        Press("Target:1");
        UnityEngine.Object.Destroy(target);
        Engine.Step(Frame);
        Engine.Step(Frame);
        Assert.DoesNotContain("button 'Child:0'", GUIScreen.Controls);
        // Once the selection is destroyed, neither its child button nor the Position label is
        // drawn. IndexOf returns -1 for a control that is absent.
        Assert.Equal(-1, GUIScreen.IndexOf("label 'Position:'"));
    }

    [Fact]
    public void Recorder_AwakeBeforeItsSceneHelpers_RegistersThemAndReservesPresyncSlots()
    {
        Fresh();
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        Recorder recorder = Add<Recorder>("Recorder", r => { r.presyncSingletonNames = new[] { "Hero" }; }, scene.transform);
        ObjectRecorderHelper prop = Add<ObjectRecorderHelper>("Prop", h => h.childHelpers = new ObjectRecorderHelper[0], scene.transform);
        // Activating the scene wakes the recorder and its helper with no exception logged. The
        // helper gets index 0, and slot 1 is valid, held for the named Hero.
        List<string> log = Logged(() => scene.SetActive(true));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        Assert.Same(prop.transform, recorder.GetRecordedObject(0));
        Assert.True(recorder.ValidIndex(1));
    }

    [Fact]
    public void Recorder_FlushWithoutLimitPoint_StartsTheNextRecording()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.presyncSingletonNames = new string[0]; });
        Engine.Step(Frame);
        recorder.FlushRecord();
        // After a flush with no limit point, the next frame logs no exception and recording 1 has
        // begun.
        List<string> log = Logged(() => Engine.Step(Frame));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        Assert.Equal(1, recorder.GetRecordingIndex());
    }

    [Fact]
    public void Recorder_StockSaveWithoutCompress_KeepsRecordingAndLoadsTheStockedOne()
    {
        Fresh();
        Recorder recorder = Add<Recorder>("Recorder", r => { r.presyncSingletonNames = new string[0]; });
        Engine.Step(Frame);
        recorder.StockSaveGame(false);
        // A stock save without compression logs no exception on the next frame. Compressing and
        // loading afterwards leave the recording index at 0.
        List<string> log = Logged(() => Engine.Step(Frame));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        recorder.CompressLastRecord();
        recorder.LoadLastRecord();
        Assert.Equal(0, recorder.GetRecordingIndex());
    }
}
