/*
 * Builds small levels around the player and checks the moving pieces. These are rotating and
 * translating platforms, rotating blocks, the lever, the pressure plate with its door, the
 * pushable box, the giant ball pit, the timed effect and the plain platform. Platform and Mover
 * are the shared builders, Yaw reads a whole-degree heading, and Shuttle lays out a waypoint
 * route. Most tests set private fields through Set inside the level builder. They then step frames
 * and check positions, states and the player's parent, which shows whether a platform carries it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlatformTests : EngineTest
{
    /// <summary>A platform under the player: a solid top and a trigger above it.</summary>
    static T Platform<T>(string name, Vector3 position) where T : Component
    {
        GameObject go = Make(name);
        go.transform.position = position;
        // The solid top is 0.2 high and centred on the object, so a platform at y -0.1 has its
        // upper face at 0, where the player stands.
        go.AddComponent<BoxCollider>().size = new Vector3(3, 0.2f, 3);
        BoxCollider trigger = go.AddComponent<BoxCollider>();
        trigger.size = new Vector3(3, 2, 3);
        // The trigger is 2 high with its centre 1 up, so it spans from the object's origin to 2
        // above it. Platforms at y -0.1 hold the player inside it; those at x 10 do not.
        trigger.center = new Vector3(0, 1, 0);
        trigger.isTrigger = true;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Adding half a degree before flooring rounds to whole degrees, and the modulo wraps 360 to 0.
    /// So 359.99997 reads as 0 and 89.6 as 90.
    /// </summary>
    static float Yaw(Component c) => Mathf.Floor(c.transform.eulerAngles.y + 0.5f) % 360;

    [Fact]
    public void TheRotatingPlatformTurnsByQuarterTurnsAndCarriesThePlayer()
    {
        RotatingPlatform platform = null;
        LevelObjects level = Level(l =>
        {
            platform = Platform<RotatingPlatform>("Rotating", new Vector3(0, -0.1f, 0));
            // At 90 degrees a second, a quarter turn takes one second, which is 50 steps at the
            // default 0.02 s.
            Set(platform, "rotateSpeed", 90f);
            platform.axis = RotatingPlatform.Axis.Y;
            platform.clockwise = true;
        });
        Assert.Same(platform.transform, level.Player.transform.parent);
        platform.Interact();
        Host.Steps(20);
        // The second Interact comes 20 steps into the turn, yet after 60 steps the yaw is exactly
        // 90. The turn runs through the call and stops at one quarter.
        platform.Interact();
        Host.Steps(40);
        Assert.Equal(90, Yaw(platform));
        // The player turns too because it is parented to the platform.
        Assert.Equal(90, Yaw(level.Player));

        // Moving the player out of the trigger unparents it after one step.
        level.Player.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        Assert.Null(level.Player.transform.parent);
    }

    [Fact]
    public void OnATimerItReversesAtItsLimits()
    {
        RotatingPlatform platform = null;
        Level(l =>
        {
            platform = Platform<RotatingPlatform>("Rotating", new Vector3(10, 0, 0));
            // At 6 degrees a frame, the way back to 0 ends at 359.99997.
            Set(platform, "rotateSpeed", 300f);
            // The timer is the pause at each quarter: 0.4 s, or 20 steps.
            Set(platform, "timer", 0.4f);
            platform.axis = RotatingPlatform.Axis.Y;
            platform.clockwise = true;
            platform.fullTurn = false;
            platform.angleLimit1 = RotatingPlatform.Angles.a0;
            platform.angleLimit2 = RotatingPlatform.Angles.a180;
        });
        platform.Switch();
        // rests collects each new whole multiple of 90 the yaw reaches, starting with 0. Yaw's
        // rounding lets the return to 359.99997 count as 0, and the limits at 0 and 180 turn it
        // back at each end.
        var rests = new List<float> { Yaw(platform) };
        for (int i = 0; i < 130; i++)
        {
            Host.Step();
            if (Yaw(platform) % 90 == 0 && Yaw(platform) != rests.Last()) rests.Add(Yaw(platform));
        }
        Assert.Equal(new[] { 0f, 90f, 180f, 90f, 0f, 90f }, rests.Take(6));
    }

    static TranslateBloc Mover(string name, Vector3 position, bool active, string type = "TyTr_SimpleMove")
    {
        // The lift sits on a Platform base and moves at speed 3 after a 0.2 s wait. type names an
        // ETypeTranslate value parsed at run time, and the move-by-unit setting climbs 3 units.
        TranslateBloc bloc = Platform<TranslateBloc>(name, position);
        bloc.isActiv = active;
        bloc.speed = 3;
        Set(bloc, "waitSecond", 0.2f);
        Set(bloc, "typeTranslate", System.Enum.Parse(typeof(TranslateBloc.ETypeTranslate), type));
        Set(bloc, "tr_MovebyUnit", new Tr_MovebyUnit { stateSimpleMove = Tr_MovebyUnit.EStateSimpleMove.EST_TranslateUp, NumberUnitDest = 3 });
        return bloc;
    }

    [Fact]
    public void TheMovingPlatformRisesItsUnitsCarryingThePlayerAndStops()
    {
        TranslateBloc bloc = null;
        LevelObjects level = Level(l => bloc = Mover("Lift", new Vector3(0, -0.1f, 0), true));
        Host.Steps(5);
        // The 0.2 s wait is 10 steps, so after 5 the lift has not moved.
        Assert.Equal(-0.1f, bloc.transform.position.y);
        Assert.True(StepUntil(() => bloc.MoveState == EMovState.MS_STOP, 1000));
        // Three units up from -0.1 ends at 2.9. The player on its top face, 0.1 higher, ends near
        // 3 and stays parented.
        Near(new Vector3(0, 2.9f, 0), bloc.transform.position);
        Assert.False(bloc.getState());
        Assert.Same(bloc.transform, level.Player.transform.parent);
        Assert.Equal(3, level.Player.transform.position.y, 1);
    }

    [Fact]
    public void InteractPausesAndResumesALoopingPlatform()
    {
        TranslateBloc bloc = null;
        Level(l =>
        {
            bloc = Mover("Lift", new Vector3(10, 0, 0), false);
            bloc.autoLoop = true;
        });
        // An inactive lift never starts: its state stays MS_INVALID until Interact.
        Host.Steps(20);
        Assert.Equal(EMovState.MS_INVALID, bloc.MoveState);
        ((IInteractable)bloc).Interact();
        Assert.True(StepUntil(() => bloc.transform.position.y > 1, 1000));
        // Switch pauses the lift mid-climb and holds its height exactly for 20 steps. A second
        // Switch resumes it.
        bloc.Switch();
        float y = bloc.transform.position.y;
        Host.Steps(20);
        Assert.Equal(y, bloc.transform.position.y);
        bloc.Switch();
        Assert.True(StepUntil(() => bloc.transform.position.y > 2.99f, 1000));
        // With autoLoop the lift comes back to 0 and is still moving, unlike the one-way lift that
        // stops.
        Assert.True(StepUntil(() => bloc.transform.position.y < 0.01f, 1000));
        Assert.Equal(EMovState.MS_MOVING, bloc.MoveState);
    }

    static TranslateBloc Shuttle(bool loop)
    {
        // This builds a ToDest mover at x 10 under a holder, with waypoints at x 12 and 14 in the
        // same holder.
        TranslateBloc bloc = null;
        Level(l =>
        {
            GameObject holder = Make("Holder");
            bloc = Mover("Shuttle", new Vector3(10, 0, 0), true, "TyTr_ToDest");
            bloc.transform.SetParent(holder.transform);
            bloc.autoLoop = loop;
            for (int i = 1; i <= 2; i++)
            {
                GameObject wp = Make("Waypoint" + i, holder.transform);
                wp.transform.position = new Vector3(10 + 2 * i, 0, 0);
                bloc._listPosDest.Add(new PosDest { go = wp });
            }
        });
        return bloc;
    }

    [Fact]
    public void AlongWaypointsItGoesToTheEndAndBack()
    {
        TranslateBloc bloc = Shuttle(true);
        // Only two waypoints were added, but the list holds three by the time the level runs.
        Assert.Equal(3, bloc._listPosDest.Count);
        // The looping mover reaches the last waypoint at 14 and comes back to its start at 10.
        Assert.True(StepUntil(() => bloc.transform.position.x > 13.99f, 2000));
        Assert.True(StepUntil(() => bloc.transform.position.x < 10.01f, 2000));
    }

    [Fact]
    public void WithoutLoopingEachLegStartsAtTheWaypointReached()
    {
        TranslateBloc bloc = Shuttle(false);
        float x = 10;
        // The predicate both checks and records. It ends early if x ever drops by more than 0.01;
        // otherwise it stores the new x and ends once x is exactly 14. So a backward move fails
        // the assertion below, and the run fails unless x lands on 14.
        Assert.True(StepUntil(() => bloc.transform.position.x < x - 0.01f || (x = bloc.transform.position.x) == 14, 2000));
        Assert.Equal(14, bloc.transform.position.x);
    }

    [Fact]
    public void TheRotatingBlocSpinsThroughItsSteps()
    {
        RotateBloc spinner = null, stepper = null;
        Level(l =>
        {
            spinner = Make("Spinner").AddComponent<RotateBloc>();
            spinner.isActiv = true;
            spinner.m_Rotate.Add(new CRotate { AxisX = false, AxisY = true, angle = 90, speed = 90 });
            stepper = Make("Stepper").AddComponent<RotateBloc>();
            stepper.isActiv = true;
            // With isLoop off, stepper deactivates itself after its two steps, which StepUntil
            // waits for.
            stepper.isLoop = false;
            stepper.m_Rotate.Add(new CRotate { AxisX = false, AxisY = true, angle = 90, speed = 90 });
            stepper.m_Rotate.Add(new CRotate { AxisX = false, AxisY = true, angle = -90, speed = 90 });
        });
        Host.Steps(48);
        Assert.Equal(90, Yaw(spinner));
        Assert.True(StepUntil(() => !stepper.isActiv));
        Assert.Equal(270, Yaw(stepper), 0);

        // The first switch sets it moving, the second pauses it.
        spinner.Switch();
        spinner.Switch();
        float yaw = spinner.transform.eulerAngles.y;
        Host.Steps(10);
        Assert.Equal(yaw, spinner.transform.eulerAngles.y);
    }

    [Fact]
    public void RandomStartOptionsPickSpeedDirectionAndAxes()
    {
        RotateBloc bloc = null;
        Level(l =>
        {
            bloc = Make("Random").AddComponent<RotateBloc>();
            // Only AxisX is given, as false. The random options then pick a speed of 3, 4 or 5, an
            // angle of ±1 and at least one axis.
            bloc.m_Rotate.Add(new CRotate { AxisX = false, angle = 90, speed = 90 });
            Set(bloc, "IsrandRotate", true);
            Set(bloc, "IsrandSpeed", true);
            Set(bloc, "IsrandSens", true);
        });
        CRotate step = bloc.m_Rotate[0];
        Assert.Contains(step.speed, new[] { 3f, 4f, 5f });
        Assert.Equal(1, Mathf.Abs(step.angle));
        Assert.True(step.AxisX || step.AxisY || step.AxisZ);
    }

    [Fact]
    public void TheLeverBlocStartsTheBlocsUnderItOnTouchAndE()
    {
        LeverBloc lever = null;
        TranslateBloc bloc = null;
        LevelObjects level = Level(l =>
        {
            lever = Make("LeverBloc", null, typeof(BoxCollider), typeof(MeshRenderer)).AddComponent<LeverBloc>();
            // The lever's default unit box spans z 2.5 to 3.5. From the origin E does nothing; at
            // z 2.4 the player stands against its face.
            lever.transform.position = new Vector3(0, 1, 3);
            lever.colorEvent = new List<Material> { new Material("Idle"), new Material("Used") };
            bloc = Mover("Bloc", new Vector3(0, 5, 3), false);
            // The bloc starts inactive as a child of the lever, among the blocs the lever starts.
            bloc.transform.SetParent(lever.transform);
        });
        Assert.Equal("Idle", lever.GetComponent<Renderer>().sharedMaterial.name);
        Press(KeyCode.E);
        Assert.Equal(EMovState.MS_INVALID, bloc.MoveState);

        level.Player.transform.position = new Vector3(0, 0, 2.4f);
        Host.Step();
        Press(KeyCode.E);
        Assert.Equal(EMovState.MS_MOVING, bloc.MoveState);
        Assert.True(bloc.isActiv);
        Assert.Equal("Used", lever.GetComponent<Renderer>().sharedMaterial.name);
    }

    [Fact]
    public void ThePressurePlateActsOnFirstArrivalAndLastDeparture()
    {
        Door door = null;
        GameObject box = null;
        LevelObjects level = Level(l =>
        {
            GameObject plate = Make("Plate", null, typeof(BoxCollider));
            // The unit trigger spans z 4.5 to 5.5, so the player at 4.5 is on its edge.
            plate.transform.position = new Vector3(0, 0, 5);
            plate.GetComponent<BoxCollider>().isTrigger = true;
            door = Make("Door").AddComponent<Door>();
            Set(door, "basePosition", Make("Closed"));
            Set(door, "openPosition", Make("Open"));
            Set(door, "visual", Make("DoorVisual"));
            Set(plate.AddComponent<SlabDown>(), "InteractObject", door.gameObject);
            box = Make("Box", null, typeof(BoxCollider), typeof(Rigidbody));
            box.transform.position = new Vector3(10, 0, 0);
            box.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            box.AddComponent<BoxTriggerPressurePlate>();
        });
        level.Player.transform.position = new Vector3(0, 0, 4.5f);
        Host.Step();
        Assert.True(door.isOpen);
        // With the box also on the plate, the player leaving keeps the door open. Only the box
        // leaving as well closes it.
        box.transform.position = new Vector3(0, 0, 5);
        Host.Step();
        level.Player.transform.position = Vector3.zero;
        Host.Step();
        Assert.True(door.isOpen);
        box.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        Assert.False(door.isOpen);
    }

    [Fact]
    public void ThePushedBoxIsPhysicalAndCappedThenFrozenOnTheGround()
    {
        GameObject box = null;
        LevelObjects level = Level(l =>
        {
            box = Make("Box", null, typeof(BoxCollider), typeof(Rigidbody));
            box.transform.position = new Vector3(5, 0, 0);
            box.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            box.AddComponent<BoxTriggerPressurePlate>();
        });
        Rigidbody rb = box.GetComponent<Rigidbody>();
        Assert.True(rb.isKinematic);
        Assert.False(level.Player.IsPushing);

        // The box spans z -0.5 to 0.5, so the player at -0.7 facing +z is against its near face.
        level.Player.transform.SetPositionAndRotation(new Vector3(5, 0, -0.7f), Quaternion.identity);
        // While pushed, the velocity is capped at 1 on each axis: 5 becomes 1 and -3 becomes -1.
        rb.velocity = new Vector3(5, 0, -3);
        Host.Step();
        Assert.True(level.Player.IsPushing);
        Assert.False(rb.isKinematic);
        Assert.Equal(1, rb.velocity.x);
        Assert.Equal(-1, rb.velocity.z);

        // Once the player walks away, the box turns kinematic again within two steps.
        level.Player.transform.position = new Vector3(0, 0, -5);
        Host.Steps(2);
        Assert.True(rb.isKinematic);
        Assert.False(level.Player.IsPushing);
    }

    [Fact]
    public void AGiantBallInThePitFiresItsTargetsOnce()
    {
        GameObject ball = null, effect = null;
        Level(l =>
        {
            GameObject pit = Make("Pit", null, typeof(BoxCollider));
            pit.transform.position = new Vector3(10, 0, 0);
            pit.GetComponent<BoxCollider>().isTrigger = true;
            effect = Make("Effect");
            effect.AddComponent<InteractibleEffect>().endTimer = 0.1f;
            effect.SetActive(false);
            // The list begins with null and an object with no interactable; the effect after them
            // still fires.
            Set(pit.AddComponent<BallPit>(), "interactableObjects", new List<GameObject> { null, Make("Nothing"), effect });
            ball = Make("Ball", null, typeof(BoxCollider), typeof(Rigidbody));
            ball.transform.position = new Vector3(20, 5, 0);
            ball.GetComponent<Rigidbody>().useGravity = false;
            ball.AddComponent<GiantBall>();
        });
        ball.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        Assert.True(effect.activeSelf);
        // Ten steps are 0.2 s, past the 0.1 s endTimer.
        Host.Steps(10);
        Assert.False(effect.activeSelf);
        // Taking the ball out and putting it back does not fire the effect again.
        ball.transform.position = new Vector3(20, 5, 0);
        Host.Step();
        ball.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void TheTimedEffectShowsForItsTimeEachTime()
    {
        InteractibleEffect effect = null;
        Level(l =>
        {
            effect = Make("Effect").AddComponent<InteractibleEffect>();
            effect.endTimer = 0.5f;
            effect.gameObject.SetActive(false);
        });
        for (int i = 0; i < 2; i++)
        {
            ((IInteractable)effect).Interact();
            // An endTimer of 0.5 is 25 steps, so the effect is shown at 20 steps and gone by 30.
            // The second pass shows the timer restarts on each Interact.
            Host.Steps(20);
            Assert.True(effect.gameObject.activeSelf);
            Host.Steps(10);
            Assert.False(effect.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ThePlainPlatformCarriesThePlayerWhileOnIt()
    {
        SimplePlateform platform = null;
        LevelObjects level = Level(l => platform = Platform<SimplePlateform>("Plain", new Vector3(0, -0.1f, 0)));
        Assert.Same(platform.transform, level.Player.transform.parent);
        // Moving the platform 2 along x takes the parented player with it in one step.
        platform.transform.position = new Vector3(2, -0.1f, 0);
        Host.Step();
        Assert.Equal(2, level.Player.transform.position.x, 3);
        level.Player.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        Assert.Null(level.Player.transform.parent);
    }
}
