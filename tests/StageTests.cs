// The stage timeline, the sequence model and time control, built in code as a scene holds them.
using System.Collections.Generic;
using Logic;
using Stage;
using UnityEngine;
using Variable;
using Xunit;
using static LogicTests;

public class StageTests
{
    /// <summary>
    /// Boot needs an address, but no server is started for these tests.
    /// </summary>
    private const string NoServer = "http://127.0.0.1:9";

    private static ModifyVariableAction AddOne(ModifyVariableAction modify, VariableBehaviour target)
    {
        // Set returns the object it configured, so the calls nest. The result adds the constant 1
        // to the target variable each time the action runs.
        Set(Set(Set(modify, "target", target), "action", VariableAction.AdditionTo), "reference1", VariableReference.Value);
        return Set(modify, "container1", Value(VariableType.Integer, 1));
    }

    private static CompareVariableCondition Compare(CompareVariableCondition condition, VariableBehaviour variable, VariableCompare how, VariableContainer to)
    {
        // Makes the condition compare the variable against a constant container rather than
        // against another variable.
        condition.Variable = variable;
        condition.Condition = how;
        condition.Reference = VariableReference.Value;
        condition.Container = to;
        return condition;
    }

    [Fact]
    public void StagePlaysThroughTwoCheckpointsAndAJumpClipTakesItBackToTheFirst()
    {
        Harness.Boot(NoServer);
        StageTrack track;
        Stage.Stage stage = NewStage(out track);
        VariableBehaviour count = Var(stage.gameObject, VariableType.Integer, 0);
        // The clip at 0 adds one. The clip at 100 holds while count < 2 and, as set below, jumps
        // back to the origin checkpoint.
        AddOne(Clip<ModifyVariableAction>(stage, track, 0), count);
        CompareVariableCondition again = Clip<CompareVariableCondition>(stage, track, 100);
        Compare(again, count, VariableCompare.Smaller, Value(VariableType.Integer, 2));
        StageClip jump = (StageClip)again.Owner;
        jump.output = StageClip.ClipOutput.JumpToCheckpoint;
        // The origin is the only checkpoint this clip may jump to.
        Assert.Equal(new object[] { stage.Origin }, jump.ValidCheckpoint());
        jump.jump = stage.Origin;
        List<string> events = new List<string>();
        stage.OnPlay += s => events.Add("play");
        stage.OnStop += s => events.Add("stop");

        stage.Play();
        // Play builds the checkpoints, and this timeline yields four of them.
        Assert.Equal(4, stage.Checkpoints.Length);
        Frames(1);
        Assert.Equal(1, count.Value);
        Assert.Equal(StageCheckpoint.CheckpointState.Started, stage.Origin.State);
        // Each pass runs the add once and then jumps back, so the count climbs 1, 2 over two
        // frames.
        Frames(1);
        Assert.Equal(2, count.Value);
        // Once the count reaches 2 the condition no longer holds. The jump clip stays Playing and
        // the stage keeps playing.
        Frames(5);
        Assert.Equal(2, count.Value);
        Assert.Equal(StageClip.ClipState.Playing, jump.State);
        Assert.Equal(SceneState.Play, stage.State);
        stage.Stop();
        Assert.Equal(SceneState.Stop, stage.State);
        // Stop disables the clips, and the events arrive as play then stop.
        Assert.Equal(StageClip.ClipState.Disable, jump.State);
        Assert.Equal(new[] { "play", "stop" }, events);
    }

    [Fact]
    public void CheckpointWaitsForTheClipsBeforeItThenClipsKeepTheirDelayAndLengthAndTheStageRestarts()
    {
        Harness.Boot(NoServer);
        StageTrack track;
        Stage.Stage stage = NewStage(out track);
        // A second track on the same actor, so a clip can sit beside the one on the first track.
        StageTrack other = stage.CreateTrack(stage.Actors[0]);
        VariableBehaviour count = Var(stage.gameObject, VariableType.Integer, 0);
        ((StageClip)Clip<EmptyAction>(stage, track, 0).Owner).length = 1f;
        // This clip at 75 starts from checkpoint 1, which follows the first clip, and then waits
        // an extra 0.5 s.
        StageClip later = (StageClip)AddOne(Clip<ModifyVariableAction>(stage, other, 75), count).Owner;
        later.delay = 0.5f;
        Assert.Same(stage.Checkpoints[1], later.startCheckpoint);
        Set(stage, "restart", true);
        List<string> events = new List<string>();
        stage.OnResolve += s => events.Add("resolve");
        stage.OnRestart += s => events.Add("restart");

        stage.Play();
        Frames(15);
        // Checkpoint 1 stays blocked until the one-second clip before it has finished.
        Assert.True(stage.Checkpoints[1].Blocked);
        Frames(10);
        Assert.False(stage.Checkpoints[1].Blocked);
        // Just after unblocking, the 0.5 s delay still holds the add back. It runs ten frames
        // later.
        Assert.Equal(0, count.Value);
        Frames(10);
        Assert.Equal(1, count.Value);
        // With restart set, the stage resolves, restarts and keeps playing, so the add runs a
        // second time.
        Assert.Equal(new[] { "resolve", "restart" }, events);
        Assert.Equal(SceneState.Play, stage.State);
        Frames(40);
        Assert.Equal(2, count.Value);
    }

    [Fact]
    public void PausedStageHoldsItsClipsAndResumesWithoutStartingOverAndAutoPlayStartsIt()
    {
        Harness.Boot(NoServer);
        StageTrack track;
        Stage.Stage stage = NewStage(out track);
        // With autoPlay set, the stage starts on its own within the first frames, without a Play
        // call.
        Set(stage, "autoPlay", true);
        VariableBehaviour flag = Var(stage.gameObject, VariableType.Boolean, false);
        CompareVariableCondition set = Compare(Clip<CompareVariableCondition>(stage, track, 0), flag, VariableCompare.Equal, Value(VariableType.Boolean, true));
        StageClip waiting = (StageClip)set.Owner;
        ConditionClip skipped = (ConditionClip)((StageClip)Compare(Clip<CompareVariableCondition>(stage, track, 100), flag, VariableCompare.Equal, Value(VariableType.Boolean, true)).Owner);
        // This clip's condition is inverted, so it stays Playing while the flag is true.
        skipped.inversed = true;

        Frames(2);
        Assert.Equal(SceneState.Play, stage.State);
        Assert.Equal(StageClip.ClipState.Playing, waiting.State);
        stage.Pause();
        flag.Value = true;
        Frames(3);
        // While paused, the clip does not react to the flag it waits for.
        Assert.Equal(StageClip.ClipState.Playing, waiting.State);
        stage.Play();
        Frames(1);
        // Play resumes from where the stage paused rather than starting over, and the held clip
        // resolves within a frame.
        Assert.Equal(StageClip.ClipState.Resolved, waiting.State);
        Frames(3);
        Assert.Equal(StageClip.ClipState.Playing, skipped.State);
        // Turning off waitForCondition lets the inverted clip pass, and the stage resolves.
        skipped.waitForCondition = false;
        Frames(3);
        Assert.Equal(SceneState.Resolved, stage.State);
    }

    [Fact]
    public void AuthoringCallsKeepTracksClipsAndCheckpointsConsistent()
    {
        Harness.Boot(NoServer);
        StageTrack track;
        Stage.Stage stage = NewStage(out track);
        Assert.Equal("Unnamed Scene", stage.Name);
        Assert.Equal("Start", stage.Origin.Name);
        Assert.True(stage.Origin.Persistant);
        // A new stage has the default name, a persistent origin named Start and a TrackCount of 2.
        Assert.Equal(2, stage.TrackCount);

        StageClip clip = (StageClip)Clip<EmptyAction>(stage, track, 0).Owner;
        Assert.Null(stage.CreateClip(typeof(EmptyAction), track, 30));
        // The first clip covers 0 to 75 by default, so creating a clip at 30 or at 0 overlaps it
        // and returns null.
        Assert.Null(stage.CreateClip(typeof(EmptyAction), track, 0));
        Assert.Equal(new[] { 0f, 75f }, System.Array.ConvertAll(stage.Checkpoints, c => c.position));
        Assert.True(clip.Move(200));
        // Moving the clip to 200 moves its checkpoints with it, giving 0, 200 and 275.
        Assert.Equal(new[] { 0f, 200f, 275f }, System.Array.ConvertAll(stage.Checkpoints, c => c.position));
        StageClip next = (StageClip)Clip<EmptyAction>(stage, track, 300).Owner;
        Assert.Same(next, stage.NextClip(clip));
        Assert.Same(clip, stage.PreviousClip(next));
        stage.MoveCheckpoint(stage.Checkpoints[1], 10);
        // Moving checkpoint 1 by 10 shifts it and every later checkpoint: 200→210, 275→285,
        // 300→310 and 375→385.
        Assert.Equal(new[] { 0f, 210f, 285f, 310f, 385f }, System.Array.ConvertAll(stage.Checkpoints, c => c.position));
        stage.Checkpoints[3].Name = "Again";
        // Checkpoint 3, at 310, is next's start. Once it has a name it joins the origin among the
        // clip's valid jump targets.
        Assert.Equal(new object[] { stage.Origin, next.startCheckpoint }, clip.ValidCheckpoint());

        StageClip copy = stage.InstanciateClip(clip);
        // InstanciateClip gives the copy its own action, and that action is owned by the copy.
        Assert.NotSame(((ActionClip)clip).action, ((ActionClip)copy).action);
        Assert.Same(copy, ((ActionClip)copy).action.Owner);
        stage.DeleteClip(copy);
        stage.DeleteClip(clip);
        // Deleting a clip destroys its action, which Unity's == then reports as null.
        Assert.True(((ActionClip)clip).action == null);
        stage.DeleteClip(next);
        // With every clip deleted, only the origin and the named checkpoint at 310 remain.
        Assert.Equal(new[] { 0f, 310f }, System.Array.ConvertAll(stage.Checkpoints, c => c.position));

        stage.DeleteTrack(track);
        StageActor actor = stage.Actors[0];
        Assert.Single(actor.tracks);
        stage.DeleteActor(actor);
        Assert.Single(stage.Actors);
        StageActor second = stage.CreateActor();
        stage.CreateTrack(second);
        stage.DeleteTrack(second.tracks[0]);
        Assert.Equal(4, stage.TrackCount);
        StageTrack last = second.tracks[0];
        EmptyAction onLast = Clip<EmptyAction>(stage, last, 0);
        // Deleting the actor destroys its track and the clip on it, so both references compare
        // equal to null.
        stage.DeleteActor(second);
        Assert.Single(stage.Actors);
        Assert.True(last == null);
        Assert.True(onLast == null);
    }

    [Fact]
    public void PlaySceneActionWaitsForTheStageAndTimeScaleActionEasesTheScale()
    {
        Harness.Boot(NoServer);
        StageTrack inner;
        Stage.Stage cutscene = NewStage(out inner);
        ((StageClip)Clip<EmptyAction>(cutscene, inner, 0).Owner).length = 0.5f;
        StageTrack track;
        Stage.Stage stage = NewStage(out track);
        // PlaySceneAction plays the cutscene and holds the outer stage until the cutscene
        // resolves. The clip at 100 then eases the time scale to 0.5 over 1 s.
        Set(Clip<PlaySceneAction>(stage, track, 0), "scene", cutscene);
        TimeScaleAction slow = Set(Set(Clip<TimeScaleAction>(stage, track, 100), "scale", 0.5f), "time", 1f);
        stage.Play();

        Frames(5);
        Assert.Equal(SceneState.Play, cutscene.State);
        Assert.Equal(SceneState.Play, stage.State);
        // While the cutscene plays, the time scale is left untouched.
        Assert.Equal(1f, Time.timeScale);
        Frames(8);
        Assert.Equal(SceneState.Resolved, cutscene.State);
        Frames(10);
        // Partway through the one-second ease, the scale lies between 1 and 0.5.
        Assert.InRange(Time.timeScale, 0.6f, 0.9f);
        Frames(14);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(SceneState.Resolved, stage.State);

        // Played again, the action plays the scene again.
        stage.Play();
        // Playing the outer stage again starts the cutscene again.
        Frames(2);
        Assert.Equal(SceneState.Play, cutscene.State);
    }

    [Fact]
    public void TimeManagerEasesEachChangeOverRealTimeAndPausesAndSuspendsPhysics()
    {
        Harness.Boot(NoServer);
        List<string> events = new List<string>();
        // TimeManager's events are static, so these subscriptions see every change made below.
        TimeManager.OnPaused += () => events.Add("paused");
        TimeManager.OnUnpaused += () => events.Add("unpaused");
        TimeManager.OnTargetTimeReached += () => events.Add("reached");
        int steps = 0;
        TimeManager.OnDeltaTimeChanged += () => steps++;
        Frames(1);

        TimeManager.SetTarget(0.5f, 1f);
        Frames(10);
        // Halfway through the one-second change, the scale has moved linearly from 1 to 0.75.
        Assert.Equal(0.75f, Time.timeScale, 2);
        Frames(11);
        Assert.Equal(0.5f, Time.timeScale);
        // fixedDeltaTime follows the scale from its 0.02 base: 0.02 × 0.5 = 0.01.
        Assert.Equal(0.01f, Time.fixedDeltaTime, 4);
        Assert.Equal(new[] { "reached" }, events);

        // The second change eases too, from the scale in force; a pause keeps it and resumes the rest.
        TimeManager.SetTarget(1f, 1f);
        Frames(10);
        Assert.Equal(0.75f, Time.timeScale, 2);
        TimeManager.Pause = true;
        // Pausing twice raises paused only once and sets the scale to 0. Unpausing restores 0.75
        // and the ease carries on from there.
        TimeManager.Pause = true;
        Assert.Equal(0f, Time.timeScale);
        Frames(5);
        TimeManager.Pause = false;
        Assert.Equal(0.75f, Time.timeScale, 2);
        Frames(5);
        Assert.InRange(Time.timeScale, 0.8f, 0.95f);
        Frames(6);
        Assert.Equal(1f, Time.timeScale);
        // OnDeltaTimeChanged is raised on each eased step, which adds up to at least 25 over the
        // two changes.
        Assert.True(steps >= 25);
        Assert.Equal(new[] { "reached", "paused", "unpaused" }, events.GetRange(0, 3));

        TimeManager.SuspendPhysic();
        TimeManager.Set(0.25f);
        Frames(1);
        Assert.Equal(0.25f, Time.timeScale);
        // While physics is suspended, fixedDeltaTime is held at 10 whatever the scale. Resuming
        // sets it back to 0.02 × 0.25 = 0.005.
        Assert.Equal(10f, Time.fixedDeltaTime);
        TimeManager.ResumePhysic();
        Assert.Equal(0.005f, Time.fixedDeltaTime, 4);
        TimeManager.Reset();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void SequenceKeepsItsTimeInItsLengthAndActivationEnablesItsActors()
    {
        Harness.Boot(NoServer);
        GameObject template = new GameObject("Extra");
        template.SetActive(false);
        Sequence.Sequence sequence = new GameObject("Sequence").AddComponent<Sequence.Sequence>();
        int updates = 0;
        sequence.Updated += (s, e) => updates++;
        // CheckIntegrity fills in a default name and a single actor.
        sequence.CheckIntegrity();
        Assert.Equal("Unnamed Sequence", sequence.Name);
        Sequence.SequenceActor actor = Assert.Single(sequence.Actors);
        SpawnActor spawn = sequence.gameObject.AddComponent<SpawnActor>();
        spawn.Template = template;
        actor.actor = spawn;
        sequence.CreateTrack(actor);
        Assert.Equal(2, sequence.TrackCount);
        actor.open = false;
        // Closing the actor drops one from TrackCount, taking it from 2 to 1. Creating another
        // track brings the count to 3.
        Assert.Equal(1, sequence.TrackCount);
        sequence.CreateTrack(actor);
        Assert.Equal(3, sequence.TrackCount);

        sequence.Length = 0.1f;
        // Length cannot go below 0.5, and Time is clamped into the range from 0 to Length.
        Assert.Equal(0.5f, sequence.Length);
        sequence.Time = 3f;
        Assert.Equal(0.5f, sequence.Time);
        sequence.Time = -1f;
        Assert.Equal(0f, sequence.Time);

        sequence.Activated = true;
        // Activation spawns the actor's instance. Deactivating keeps that instance, and three
        // Updated events have been raised by then.
        Assert.NotNull(spawn.Instance);
        sequence.Activated = false;
        Assert.False(sequence.Activated);
        Assert.NotNull(spawn.Instance);
        Assert.Equal(3, updates);
    }
}
