// The camera rig (contexts, blends, additive layers, transitions on conditions and from the logic graph, dampers,
// colliders, targets and modifiers) and the FX components, built in code as a scene holds them.
using Cameraman;
using Logic;
using UnityEngine;
using Variable;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// Shared rig set by NewRig. Follow, At, Position and the tests all use it, so each test calls
    /// NewRig before them.
    /// </summary>
    static CameraBehaviour rig;

    // A main camera with its rig; the default context is set before Awake, as the scene holds it.
    static CameraBehaviour NewRig(System.Func<GameObject, CameraContext> context)
    {
        GameObject go = new GameObject("Camera") { tag = "MainCamera" };
        // The object stays inactive while its components are added. Awake then runs only at the
        // SetActive below, after the default context is assigned.
        go.SetActive(false);
        go.AddComponent<Camera>();
        rig = go.AddComponent<CameraBehaviour>();
        rig.defaultContext = context(go);
        go.SetActive(true);
        return rig;
    }

    /// <summary>
    /// A transform target on the rig's object. The expected positions show the offset added to the
    /// target's position: a player at (3,0,1) with offset (0,2,-5) gives (3,2,-4).
    /// </summary>
    static CameraTransformTarget Follow(Transform target, Vector3 offset)
    {
        CameraTransformTarget t = rig.gameObject.AddComponent<CameraTransformTarget>();
        t.target = target;
        t.offset = offset;
        return t;
    }

    /// <summary>
    /// Builds a context whose positioner holds the camera at one constant point. The orienter is
    /// optional.
    /// </summary>
    static CameraContext At(GameObject host, Vector3 point, CameraOrienter orienter = null)
    {
        CameraValueTarget value = host.AddComponent<CameraValueTarget>();
        value.value = point;
        CameraFixedPositioner positioner = host.AddComponent<CameraFixedPositioner>();
        positioner.target = value;
        return new CameraContext { positionerA = positioner, orienterA = orienter };
    }

    /// <summary>
    /// Steps the engine n frames of Harness.Frame each. The assertions below treat ten frames as
    /// half of a one-second blend.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Step(Harness.Frame);
    }

    static Vector3 Position
    {
        get { return rig.transform.position; }
    }

    [Fact]
    public void RigFollowsAndLooksAtAMovingObjectAndBlendsToAnotherContext()
    {
        Engine.Reset();
        GameObject player = new GameObject("Player");
        NewRig(go =>
        {
            rig = go.GetComponent<CameraBehaviour>();
            CameraFixedPositioner follow = go.AddComponent<CameraFixedPositioner>();
            follow.target = Follow(player.transform, new Vector3(0, 2, -5));
            CameraLookAtOrienter look = go.AddComponent<CameraLookAtOrienter>();
            look.target = Follow(player.transform, Vector3.zero);
            return new CameraContext { positionerA = follow, orienterA = look };
        });
        // With the player at the origin, the camera sits at the offset. After the player moves and
        // one frame passes, the camera is at the player plus the offset, facing along (0,-2,5). A
        // zero y in its right vector means no roll.
        SplineTests.Near(new Vector3(0, 2, -5), Position);
        player.transform.position = new Vector3(3, 0, 1);
        Frames(1);
        SplineTests.Near(new Vector3(3, 2, -4), Position);
        SplineTests.Near(new Vector3(0, -2, 5).normalized, rig.transform.forward);
        Assert.Equal(0f, rig.transform.right.y, 3);

        // The blend from (3,2,-4) to (13,2,-4) lasts one second, so x is 8 halfway through. After
        // eleven more frames the blend is over and far is the current context.
        CameraContext far = At(rig.gameObject, new Vector3(13, 2, -4));
        rig.Transition(far, 1f);
        Frames(10);
        Assert.True(rig.IsInTransition);
        SplineTests.Near(new Vector3(8, 2, -4), Position, 0.05f);
        Frames(11);
        Assert.False(rig.IsInTransition);
        SplineTests.Near(new Vector3(13, 2, -4), Position);
        Assert.Same(far, rig.CurrentContext);

        // An additive layer fades in on top, holds, then fades out and is dropped.
        rig.AdditiveTransition(At(rig.gameObject, Vector3.up), 0.5f);
        // Halfway through the 0.5-second fade, the up offset adds about 0.5 to y (2.5). Once the
        // fade ends it adds the full 1, giving (13,3,-4).
        Frames(5);
        Assert.InRange(Position.y, 2.4f, 2.6f);
        Frames(6);
        SplineTests.Near(new Vector3(13, 3, -4), Position);
        // The layer fades out over 0.5 seconds. After that the additive context is null and the
        // base position returns.
        rig.RemoveAdditive(0.5f);
        Frames(11);
        Assert.Null(rig.AdditiveContext);
        SplineTests.Near(new Vector3(13, 2, -4), Position);

        // FixedUpdate rigs run once per frame with the fixed step; a zero time cuts at once.
        rig.updateType = UpdateType.FixedUpdate;
        // A zero-time return cuts straight back to the follow context with the player still at
        // (3,0,1). The next frame tracks the player's move to the origin.
        rig.TransitionToPrevious(0f);
        SplineTests.Near(new Vector3(3, 2, -4), Position);
        player.transform.position = Vector3.zero;
        Frames(1);
        SplineTests.Near(new Vector3(0, 2, -5), Position);
    }

    [Fact]
    public void ABlendFromTheHeldPoseStartsWhereTheCameraIs()
    {
        Engine.Reset();
        NewRig(go => At(go, new Vector3(10, 0, 0)));
        // The blend goes from (10,0,0) to (10,0,10), so z is 5 halfway. The false argument is what
        // the test name calls blending from the held pose.
        rig.Transition(At(rig.gameObject, new Vector3(10, 0, 10)), 1f, false);
        Frames(10);
        SplineTests.Near(new Vector3(10, 0, 5), Position, 0.05f);
        Frames(11);
        // Back the same way, from where the first blend ended.
        rig.TransitionToPrevious(1f);
        // Halfway back, z is again 5, so the return began at (10,0,10).
        Frames(10);
        SplineTests.Near(new Vector3(10, 0, 5), Position, 0.05f);
    }

    [Fact]
    public void AnAdditiveLayerRemovedWithoutFadeGoesOnTheNextFrame()
    {
        Engine.Reset();
        NewRig(go => At(go, Vector3.zero));
        // A zero-time additive layer of +1 up applies after one frame. A zero-time removal clears
        // it after the next frame.
        rig.AdditiveTransition(At(rig.gameObject, Vector3.up), 0f);
        Frames(1);
        SplineTests.Near(Vector3.up, Position);
        rig.RemoveAdditive(0f);
        Frames(1);
        Assert.Null(rig.AdditiveContext);
        SplineTests.Near(Vector3.zero, Position);
    }

    [Fact]
    public void TransitionsFollowTheirConditionAndTheLogicAction()
    {
        Engine.Reset();
        NewRig(go => At(go, Vector3.zero));
        // The condition holds while the zone variable is greater than 0. Entering cuts to the high
        // context in zero time; leaving blends to the default context over 0.5 seconds.
        CameraContext high = At(rig.gameObject, new Vector3(0, 10, 0));
        GameObject zone = new GameObject("Zone");
        VariableBehaviour inside = LogicTests.Var(zone, VariableType.Integer, 0);
        CompareVariableCondition entered = zone.AddComponent<CompareVariableCondition>();
        entered.Variable = inside;
        entered.Condition = VariableCompare.Bigger;
        entered.Reference = VariableReference.Value;
        entered.Container = LogicTests.Value(VariableType.Integer, 0);
        CameraTransition transition = zone.AddComponent<CameraTransition>();
        transition.condition = entered;
        transition.cameraBehaviour = rig;
        transition.inContext = Command(CameraTransitionContext.CameraTransitionType.TransitionToContext, 0f, high);
        transition.outContext = Command(CameraTransitionContext.CameraTransitionType.TransitionToDefault, 0.5f, null);
        // With the variable still at 0, two frames leave the camera at the origin.
        Frames(2);
        SplineTests.Near(Vector3.zero, Position);
        inside.Value = 1;
        Frames(1);
        SplineTests.Near(new Vector3(0, 10, 0), Position);
        // Leaving blends over 0.5 seconds: y is about 5 after five frames and 0 once the blend
        // ends.
        inside.Value = 0;
        Frames(5);
        Assert.InRange(Position.y, 4.9f, 5.1f);
        Frames(6);
        SplineTests.Near(Vector3.zero, Position);

        CameraTransitionAction action = zone.AddComponent<CameraTransitionAction>();
        // The action's command returns to the previous context in zero time. The previous context
        // is the high one, so Play moves the camera there at once, with no frame stepped.
        LogicTests.Set(action, "context", Command(CameraTransitionContext.CameraTransitionType.TransitionToPrevious, 0f, null));
        Assert.True(action.Play());
        SplineTests.Near(new Vector3(0, 10, 0), Position);
    }

    /// <summary>
    /// Builds a transition command by setting its type, time and context fields by name.
    /// </summary>
    static CameraTransitionContext Command(CameraTransitionContext.CameraTransitionType type, float time, CameraContext context)
    {
        CameraTransitionContext c = new CameraTransitionContext();
        LogicTests.Set(c, "type", type);
        LogicTests.Set(c, "time", time);
        LogicTests.Set(c, "context", context);
        return c;
    }

    [Fact]
    public void DampersConvergeAndCollidersKeepTheCameraBeforeWalls()
    {
        Engine.Reset();
        NewRig(go => At(go, Vector3.zero));
        CameraContext damped = At(rig.gameObject, new Vector3(0, 0, 10));
        // Position is smoothed with a 0.3-second reach time and orientation is eased with strength
        // 4.
        CameraSmoothDamper smooth = rig.gameObject.AddComponent<CameraSmoothDamper>();
        smooth.reachTime = 0.3f;
        damped.positionDamper = smooth;
        CameraLerpDamper lerp = rig.gameObject.AddComponent<CameraLerpDamper>();
        lerp.strength = 4f;
        damped.orientationDamper = lerp;
        damped.orienterA = rig.gameObject.AddComponent<CameraReferenceOrienter>();
        CameraValueTarget turned = rig.gameObject.AddComponent<CameraValueTarget>();
        ((CameraReferenceOrienter)damped.orienterA).target = turned;
        // A cut skips the dampers; later moves of the rig's targets are damped.
        rig.Transition(damped, 0f);
        // The zero-time cut lands exactly on z = 10, undamped.
        Assert.Equal(10f, Position.z, 3);
        ((CameraValueTarget)((CameraFixedPositioner)damped.positionerA).target).value = new Vector3(0, 0, 20);
        turned.value = new Vector3(0, 90, 0);
        Frames(1);
        Assert.InRange(Position.z, 10.1f, 15f);
        Assert.InRange(rig.transform.eulerAngles.y, 10f, 30f);
        Frames(60);
        SplineTests.Near(new Vector3(0, 0, 20), Position);
        Assert.Equal(90f, rig.transform.eulerAngles.y, 1);

        // A wall between the target (origin) and the camera's place (z = -10), its near face at z = -2.
        GameObject wall = new GameObject("Wall");
        // The wall is 1 thick and centred at z = -2.5, so its faces are at -3 and -2.
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        wall.transform.position = new Vector3(0, 0, -2.5f);
        CameraValueTarget origin = rig.gameObject.AddComponent<CameraValueTarget>();
        CameraSphereCollider sphere = rig.gameObject.AddComponent<CameraSphereCollider>();
        sphere.target = origin;
        sphere.mask = -1;
        CameraContext behind = At(rig.gameObject, new Vector3(0, 0, -10));
        behind.collider = sphere;
        // The sphere collider is expected to stop the camera 0.5 in front of the near face at -2,
        // at z = -1.5.
        rig.Transition(behind, 0f);
        SplineTests.Near(new Vector3(0, 0, -1.5f), Position);
        // The zoom collider stops at the near face plus its 0.2 offset: -2 + 0.2 = -1.8.
        CameraZoomCollider zoom = rig.gameObject.AddComponent<CameraZoomCollider>();
        zoom.target = origin;
        zoom.offset = 0.2f;
        zoom.mask = -1;
        behind.collider = zoom;
        rig.ContextReset();
        SplineTests.Near(new Vector3(0, 0, -1.8f), Position);
        // Off the mask's layers, or turned away, the wall is not seen.
        zoom.mask = ~1;
        rig.ContextReset();
        SplineTests.Near(new Vector3(0, 0, -10f), Position);
        // After a 90 degree turn, the wall's 1-wide side lies along x from 5.5 to 6.5. The line
        // from the origin to z = -10 at x = 0 no longer crosses it.
        wall.transform.rotation = Quaternion.Euler(0, 90, 0);
        wall.transform.position = new Vector3(6f, 0, -2.5f);
        zoom.mask = -1;
        rig.ContextReset();
        SplineTests.Near(new Vector3(0, 0, -10f), Position);
    }

    /// <summary>
    /// Adds a value target of type T to the host and sets its value.
    /// </summary>
    static T Value<T>(GameObject host, Vector3 value) where T : CameraValueTarget
    {
        T t = host.AddComponent<T>();
        t.value = value;
        return t;
    }

    [Fact]
    public void TargetsAndModifiersPlaceThePoseAsTheirCodeSays()
    {
        Engine.Reset();
        GameObject host = new GameObject("Rig");
        // A reusable input pose: 60 degree field of view, at the origin, no rotation.
        CameraTransform pose = new CameraTransform(60f, Vector3.zero, Quaternion.identity);
        // Framing two points 8 apart at a 60 degree field of view backs off from them until they fill it: 4 / tan(30).
        CameraFramePositioner frame = host.AddComponent<CameraFramePositioner>();
        // The half-width is 4 and the half-angle is 30 degrees, so the camera backs off 4 / tan
        // 30, about 6.93, from z = 10, to about z = 3.07.
        frame.frameTargets = new CameraTarget[] { Value<CameraValueTarget>(host, new Vector3(-4, 0, 10)), Value<CameraValueTarget>(host, new Vector3(4, 0, 10)) };
        frame.direction = Value<CameraValueTarget>(host, Vector3.zero);
        frame.offset = 0f;
        SplineTests.Near(new Vector3(0, 0, 10f - 4f / Mathf.Tan(30f * Mathf.Deg2Rad)), frame.Process(pose).position);
        // A target projected on a plane (through the origin, facing +z) gets its offset once.
        CameraPlanarTarget planar = host.AddComponent<CameraPlanarTarget>();
        // Projecting (1,2,5) onto the plane z = 0 gives (1,2,0); the offset (0,0,1) then gives
        // (1,2,1).
        planar.target = Value<CameraValueTarget>(host, new Vector3(1, 2, 5));
        planar.planeReference = Value<CameraValueTarget>(host, Vector3.zero);
        planar.offset = new Vector3(0, 0, 1);
        SplineTests.Near(new Vector3(1, 2, 1), planar.GetPosition());
        // Offsets move targets without turning them: 5 behind and 2 above a player turned 90 degrees, in its own space,
        // is 5 to its left; a plane facing +x takes its offset along x.
        GameObject player = new GameObject("Player");
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        CameraTransformTarget behind = host.AddComponent<CameraTransformTarget>();
        behind.target = player.transform;
        behind.space = Space.Self;
        behind.offset = new Vector3(0, 2, -5);
        // The self-space offset turns with the player, and the orientation is the player's own
        // (0,90,0).
        SplineTests.Near(new Vector3(-5, 2, 0), behind.GetPosition());
        SplineTests.Near(new Vector3(0, 90, 0), behind.GetOrientation().eulerAngles);
        CameraOffsetTarget above = host.AddComponent<CameraOffsetTarget>();
        above.target = Value<CameraValueTarget>(host, new Vector3(0, 90, 0));
        above.offset = new Vector3(0, 2, -5);
        SplineTests.Near(new Vector3(0, 90, 0), above.GetOrientation().eulerAngles);
        // The plane now faces +x. (1,2,5) projects to (0,2,5), and the self-space offset of 4
        // lands along x, giving (4,2,5).
        planar.planeReference = Value<CameraValueTarget>(host, new Vector3(0, 90, 0));
        planar.space = Space.Self;
        planar.offset = new Vector3(0, 0, 4);
        SplineTests.Near(new Vector3(4, 2, 5), planar.GetPosition());
        // Without what they follow, targets stay at the origin facing forward.
        Assert.True(host.AddComponent<CameraOffsetTarget>().GetOrientation() == Quaternion.identity);
        Assert.True(host.AddComponent<CameraPlanarTarget>().GetOrientation() == Quaternion.identity);
        // A turn clamped to -30..30 degrees keeps a turn of -10.
        CameraClampTarget clamp = host.AddComponent<CameraClampTarget>();
        clamp.target = Value<CameraValueTarget>(host, new Vector3(0, -10, 0));
        clamp.axis = Axis.Y;
        clamp.minY = -30f;
        clamp.maxY = 30f;
        // eulerAngles reports angles in 0 to 360, so a yaw of -10 reads as 350.
        Assert.Equal(350f, clamp.GetOrientation().eulerAngles.y, 1);
        // Orbiting without a target leaves the pose; with one it turns about the axis at its speed.
        CameraRotationPositioner orbit = host.AddComponent<CameraRotationPositioner>();
        orbit.axis = Vector3.up;
        orbit.speed = 90f;
        orbit.offset = new Vector3(0, 0, -2);
        // With no target, the position stays at the pose's origin.
        SplineTests.Near(Vector3.zero, orbit.Process(pose).position);
        // After one second at 90 degrees per second about up, the offset (0,0,-2) has turned to
        // (-2,0,0). Added to the target (5,0,0), that gives (3,0,0).
        orbit.target = Value<CameraValueTarget>(host, new Vector3(5, 0, 0));
        Engine.Step(1f);
        SplineTests.Near(new Vector3(3, 0, 0), orbit.Process(pose).position);
        // Mouse orbit: the pitch stops at its limit however far the mouse goes.
        CameraInputPositioner input = host.AddComponent<CameraInputPositioner>();
        input.target = Value<CameraValueTarget>(host, Vector3.zero);
        input.defaultOrientation = Vector3.zero;
        // Init is called before the first Process.
        input.Init();
        Input.SetAxis("Mouse Y", 4f);
        for (int i = 0; i < 5; i++)
            input.Process(pose);
        Input.SetAxis("Mouse Y", 0f);
        // seen points from the camera to the target at the origin. Its angle to the horizontal is
        // the pitch, which stays at 75 after five large mouse inputs.
        Vector3 seen = -input.Process(pose).position.normalized;
        Assert.Equal(75f, Vector3.Angle(seen, new Vector3(seen.x, 0, seen.z)), 1);
        // A bank sets the roll only; the field of view is set by its component.
        CameraValueBanker bank = host.AddComponent<CameraValueBanker>();
        bank.angle = 20f;
        // The bank changes only the roll: z = 20.
        SplineTests.Near(new Vector3(0, 0, 20), bank.Process(new CameraTransform(60f, Vector3.zero, Quaternion.identity)).rotation.eulerAngles);
        CameraFixedFieldOfView fov = host.AddComponent<CameraFixedFieldOfView>();
        fov.fieldOfView = 35f;
        Assert.Equal(35f, fov.Process(pose).fieldOfView);

        // A copied context keeps its weights and gets its own sub-components.
        CameraContext both = new CameraContext { positionerA = frame, positionerB = orbit, positionnersWeight = 0.2f, orientersWeight = 0.9f };
        CameraContext copy = both.Copy();
        // The copy keeps both weights but gets its own positioner B rather than the original
        // orbit.
        Assert.Equal(0.2f, copy.positionnersWeight);
        Assert.Equal(0.9f, copy.orientersWeight);
        Assert.NotSame(orbit, copy.positionerB);
    }

    [Fact]
    public void DeadZoneSplineTargetsAndShakersMoveWithTimeAndInput()
    {
        Engine.Reset();
        GameObject host = new GameObject("Rig");
        CameraTransform pose = new CameraTransform(60f, Vector3.zero, Quaternion.identity);
        // The camera point trails the player by 5; a sharp turn of the player freezes it until the player is 5 away.
        CameraValueTarget follow = Value<CameraValueTarget>(host, new Vector3(0, 0, -5));
        CameraValueTarget player = Value<CameraValueTarget>(host, Vector3.zero);
        CameraWorldDeadZonePositioner zone = host.AddComponent<CameraWorldDeadZonePositioner>();
        zone.target = follow;
        zone.deadZoneTarget = player;
        zone.Init();
        // At first the camera point is where the follow target is.
        SplineTests.Near(new Vector3(0, 0, -5), zone.Process(pose).position);
        follow.value += Vector3.right;
        player.value += Vector3.right;
        SplineTests.Near(new Vector3(1, 0, -5), zone.Process(pose).position);
        follow.value += Vector3.forward * 3f;
        player.value += Vector3.forward * 3f;
        SplineTests.Near(new Vector3(1, 0, -5), zone.Process(pose).position);
        // After another 3 forward, the target is at (1,0,1). Half of reachTime from the held
        // (1,0,-5) brings the camera halfway, to (1,0,-2).
        follow.value += Vector3.forward * 3f;
        player.value += Vector3.forward * 3f;
        // Leaving, it eases from where the camera is (the held point) toward the target over reachTime.
        Engine.Step(zone.reachTime / 2f);
        SplineTests.Near(new Vector3(1, 0, -2), zone.Process(new CameraTransform(60f, new Vector3(1, 0, -5), Quaternion.identity)).position);

        // A mover runs along its spline at its speed; a zoom target slides by the scroll wheel within its limits.
        Pathing.Spline line = SplineTests.NewSpline(Pathing.Spline.PathType.Linear, false, Vector3.zero, new Vector3(0, 0, 10));
        CameraSplineMoverTarget mover = host.AddComponent<CameraSplineMoverTarget>();
        LogicTests.Set(mover, "spline", line);
        LogicTests.Set(mover, "speed", 4f);
        // At speed 4 for 0.5 seconds, the mover travels 2 along the 10-long line, reaching
        // (0,0,2).
        Engine.Step(0.5f);
        SplineTests.Near(new Vector3(0, 0, 2), mover.GetPosition());
        CameraZoomTarget zoom = host.AddComponent<CameraZoomTarget>();
        zoom.linearPosition = player;
        zoom.linearDirection = Value<CameraValueTarget>(host, new Vector3(0, 90, 0));
        zoom.speed = 2f;
        zoom.max = 3f;
        // The direction (0,90,0) points along +x. Each GetPosition applies the scroll at speed 2:
        // the first call gives 2, and the second is clamped at the max of 3.
        Input.SetAxis("Mouse ScrollWheel", 1f);
        SplineTests.Near(player.value + new Vector3(2, 0, 0), zoom.GetPosition());
        SplineTests.Near(player.value + new Vector3(3, 0, 0), zoom.GetPosition());

        // Shakers: Perlin moves smoothly with time, the random one stays within its sphere, recoil kicks back then settles.
        CameraPerlinShaker perlin = host.AddComponent<CameraPerlinShaker>();
        Vector3 a = perlin.Process(pose).position;
        Engine.Step(0.01f);
        Vector3 b = perlin.Process(pose).position;
        // A 0.01-second step moves the Perlin shake, but by less than 0.05.
        Assert.True(a != b && (a - b).magnitude < 0.05f);
        CameraRandomShaker random = host.AddComponent<CameraRandomShaker>();
        Engine.Step(0.6f);
        Vector3 shake = random.Process(pose).position;
        // The random shake is nonzero and no longer than its intensity.
        Assert.True(shake != Vector3.zero && shake.magnitude <= random.intensity);
        CameraRecoilShaker recoil = host.AddComponent<CameraRecoilShaker>();
        recoil.time = 0.5f;
        // The test expects the first Process after the push to be at rest, and the second to be
        // pushed back in z and pitched (x above 180, so negative). After five more calls it is at
        // rest again.
        recoil.Push();
        Engine.Step(0.1f);
        SplineTests.Near(Vector3.zero, recoil.Process(pose).position);
        CameraTransform kicked = recoil.Process(pose);
        Assert.True(kicked.position.z < 0f && kicked.rotation.eulerAngles.x > 180f);
        for (int i = 0; i < 5; i++)
            recoil.Process(pose);
        SplineTests.Near(Vector3.zero, recoil.Process(pose).position);
    }

    [Fact]
    public void FxComponentsDestroyActivateAndRotate()
    {
        Engine.Reset();
        GameObject spark = new GameObject("Spark");
        // The delay is set while the object is inactive. It is still alive after 19 frames and
        // gone after 21, which brackets the one-second delay.
        spark.SetActive(false);
        spark.AddComponent<SelfDestruct>().delay = 1f;
        spark.SetActive(true);
        Frames(19);
        Assert.True(spark != null);
        Frames(2);
        Assert.True(spark == null);

        // A pooled copy goes back to its pool, and starts its delay again when taken out.
        GameObject prefab = new GameObject("Puff");
        prefab.SetActive(false);
        prefab.AddComponent<PoolableObject>();
        prefab.AddComponent<SelfDestruct>().delay = 0.5f;
        // Once its 0.5-second delay passes, the pooled copy is deactivated, not destroyed.
        // Instantiate then hands back the same object, which is still active five frames later
        // because its delay started again.
        GameObject puff = ObjectPoolController.Instantiate(prefab);
        Frames(11);
        Assert.True(puff != null && !puff.activeSelf);
        Assert.Same(puff, ObjectPoolController.Instantiate(prefab));
        Frames(5);
        Assert.True(puff.activeSelf);

        GameObject smoke = new GameObject("Smoke");
        GameObject emitter = new GameObject("Emitter");
        emitter.transform.parent = smoke.transform;
        ParticleSystem particles = emitter.AddComponent<ParticleSystem>();
        particles.Play();
        // SelfDestructFX on the parent outlives three frames of the child's playing particles. It
        // destroys the parent within one frame after the particles stop.
        smoke.AddComponent<SelfDestructFX>();
        Frames(3);
        Assert.True(smoke != null);
        particles.Stop();
        Frames(1);
        Assert.True(smoke == null);

        // A main camera is created so the torch has something to measure its distance against.
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject torch = new GameObject("Torch");
        torch.transform.position = new Vector3(0, 0, 20);
        ParticleSystem flame = torch.AddComponent<ParticleSystem>();
        SelfActivateFX near = torch.AddComponent<SelfActivateFX>();
        near.systems = new[] { flame };
        near.distance = 10f;
        // At 20 away with a 10 limit, emission is off. Moved to 5 away, it turns on within one
        // frame and the component stays enabled.
        Frames(2);
        Assert.False(flame.enableEmission);
        torch.transform.position = new Vector3(0, 0, 5);
        Frames(1);
        Assert.True(flame.enableEmission && near.enabled);

        SelfRotate spin = torch.AddComponent<SelfRotate>();
        spin.Speed = 90f;
        spin.VectorRot = Vector3.up;
        // At 90 degrees per second about up, twenty frames yield a yaw of 90.
        Frames(20);
        Assert.Equal(90f, torch.transform.eulerAngles.y, 1);
    }
}
