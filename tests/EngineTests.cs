// The engine stand-in's rules the app relies on: Instantiate's copying, messages, frame order and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineTests
{
    public class ClonePart : MonoBehaviour
    {
        public CloneRoot owner;
    }

    [Serializable]
    public class CloneLink
    {
        public ClonePart target;
        public string label;
    }

    public class CloneRoot : MonoBehaviour
    {
        public ClonePart part;
        public GameObject partObject;
        public List<Transform> points;
        public CloneLink link;
        public ClonePart outside;
        [NonSerialized] public int notSerialized;
        [NonSerialized] public bool sawPartInAwake;
        [SerializeField] private int kept;
        private int hidden;

        public int Kept { get { return kept; } set { kept = value; } }
        public int Hidden { get { return hidden; } set { hidden = value; } }

        private void Awake()
        {
            sawPartInAwake = part != null;
        }
    }

    public class Recorder : MonoBehaviour
    {
        public static readonly List<string> Log = new List<string>();
        private bool updated;

        private void Awake() { Log.Add(name + ":Awake"); }
        private void OnEnable() { Log.Add(name + ":OnEnable"); }
        private void Start() { Log.Add(name + ":Start"); }
        private void Update()
        {
            if (!updated)
                Log.Add(name + ":Update");
            updated = true;
        }
        private void OnDestroy() { Log.Add(name + ":OnDestroy"); }
    }

    public class Runner : MonoBehaviour
    {
        public bool waited;
        public int steps;
        public Coroutine self;

        public IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            waited = true;
        }

        public IEnumerator StopsItself()
        {
            steps++;
            yield return null;
            steps++;
            StopCoroutine(self);
            yield return null;
            steps++;
        }
    }

    [Fact]
    public void InstantiateRemapsReferencesIntoTheCloneAndSharesOthers()
    {
        Engine.Reset();
        CloneRoot root = new GameObject("root").AddComponent<CloneRoot>();
        ClonePart part = new GameObject("part").AddComponent<ClonePart>();
        part.transform.SetParent(root.transform, false);
        part.owner = root;
        root.part = part;
        root.partObject = part.gameObject;
        root.points = new List<Transform> { part.transform, root.transform };
        root.link = new CloneLink { target = part, label = "L" };
        root.outside = new GameObject("outside").AddComponent<ClonePart>();
        root.notSerialized = 5;
        root.Kept = 6;
        root.Hidden = 7;

        CloneRoot copy = UnityEngine.Object.Instantiate(root);

        Assert.NotSame(root, copy);
        Assert.NotSame(part, copy.part);
        Assert.Same(copy.transform, copy.part.transform.parent);
        Assert.Same(copy, copy.part.owner);
        Assert.Same(copy.part.gameObject, copy.partObject);
        Assert.Equal(2, copy.points.Count);
        Assert.Same(copy.part.transform, copy.points[0]);
        Assert.Same(copy.transform, copy.points[1]);
        Assert.NotSame(root.points, copy.points);
        Assert.NotSame(root.link, copy.link);
        Assert.Same(copy.part, copy.link.target);
        Assert.Equal("L", copy.link.label);
        Assert.Same(root.outside, copy.outside);
        Assert.Equal(0, copy.notSerialized);
        Assert.Equal(6, copy.Kept);
        Assert.Equal(0, copy.Hidden);
        Assert.True(copy.sawPartInAwake);
        Assert.Same(part, root.part);

        // Cloning a part alone: its reference to the root lies outside and stays shared.
        ClonePart lone = UnityEngine.Object.Instantiate(part);
        Assert.NotSame(part, lone);
        Assert.Same(root, lone.owner);
    }

    [Fact]
    public void MessagesFollowActivationAndFrameOrderAndDestroyWaitsForFrameEnd()
    {
        Engine.Reset();
        Recorder.Log.Clear();
        Recorder a = new GameObject("a").AddComponent<Recorder>();
        Assert.Equal(new[] { "a:Awake", "a:OnEnable" }, Recorder.Log);

        GameObject inactive = new GameObject("b");
        inactive.SetActive(false);
        Recorder b = inactive.AddComponent<Recorder>();
        Engine.Step(Harness.Frame);
        Assert.Equal(new[] { "a:Awake", "a:OnEnable", "a:Start", "a:Update" }, Recorder.Log);
        Recorder.Log.Clear();
        inactive.SetActive(true);
        Assert.Equal(new[] { "b:Awake", "b:OnEnable" }, Recorder.Log);
        Engine.Step(Harness.Frame);
        Assert.Equal(new[] { "b:Awake", "b:OnEnable", "b:Start", "b:Update" }, Recorder.Log);

        Recorder.Log.Clear();
        UnityEngine.Object.Destroy(a.gameObject);
        Assert.True(a != null);
        Assert.Empty(Recorder.Log);
        Engine.Step(Harness.Frame);
        Assert.Equal(new[] { "a:OnDestroy" }, Recorder.Log);
        Assert.True(a == null);
        Assert.False(a is null);
    }

    [Fact]
    public void CoroutinesWaitOnScaledTimeAndStopFromInside()
    {
        Engine.Reset();
        Runner runner = new GameObject("runner").AddComponent<Runner>();
        Time.timeScale = 0f;
        Harness.Step(0.5f);
        runner.StartCoroutine(runner.Wait(0.5f));
        Harness.Step(2f);
        Assert.False(runner.waited);
        Time.timeScale = 1f;
        Assert.True(Harness.StepUntil(() => runner.waited, 0.6f));
        Assert.True(Time.time >= 0.5f);

        runner.self = runner.StartCoroutine(runner.StopsItself());
        Assert.Equal(1, runner.steps);
        Harness.Step(0.5f);
        Assert.Equal(2, runner.steps);
    }
}
