/*
 * Checks the player, the ladder and the level cameras in small built levels. Player tests drive
 * the input axes and keys, then read position, facing, animator flags and the collider and gravity
 * switches. Ladder tests build a wall with four rungs and follow a climb up and a climb down.
 * Camera tests check which of the six cameras is active in each state, the wheel zoom, the intro
 * dolly and its skip, and the locked and tower zones. They also check what a death and a win leave
 * for the next level.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
    [Fact]
    public void WalksRelativeToTheCameraAndTurnsToItsWay()
    {
        LevelObjects level = Level();
        // Turning the camera to yaw 90 makes its forward +x, so the Vertical axis walks the player
        // along +x and turns it to face right.
        Camera.main.transform.rotation = Quaternion.Euler(30, 90, 0);
        Animator anim = level.Player.GetComponentInChildren<Animator>();
        Host.Axis("Vertical", 1);
        // 50 steps are one second, so landing between 5 and 7 puts the speed near 6 units a
        // second, with no drift in y or z.
        Host.Steps(50);
        Vector3 p = level.Player.transform.position;
        Assert.InRange(p.x, 5f, 7f);
        Assert.Equal(0, p.z, 3);
        Assert.Equal(0, p.y, 3);
        Assert.True(anim.GetBool("isMoving"));
        Near(Vector3.right, level.Player.transform.forward);

        Host.Axis("Vertical", 0);
        // For a camera facing +x, left is +z. 25 steps, half a second, cover about 3 units.
        Host.Axis("Horizontal", -1);
        Host.Steps(25);
        Assert.InRange(level.Player.transform.position.z, 2f, 4f);
        Host.Axis("Horizontal", 0);
        Host.Steps(2);
        Assert.False(anim.GetBool("isMoving"));

        // At twice the frame rate a second of walking covers the same ground.
        level.Player.transform.position = Vector3.zero;
        Host.Axis("Vertical", 1);
        Host.Steps(100, 0.01f);
        Assert.InRange(level.Player.transform.position.x, 5f, 7f);
    }

    [Fact]
    public void FallsThenLandsOnTheGround()
    {
        LevelObjects level = Level();
        // Starting 4 above the ground, the player is falling after 20 steps and below 3.5. It then
        // lands at exactly 0 and the flag clears.
        level.Player.transform.position = new Vector3(0, 4, 0);
        Animator anim = level.Player.GetComponentInChildren<Animator>();
        Host.Steps(20);
        Assert.True(anim.GetBool("isFalling"));
        Assert.True(level.Player.transform.position.y < 3.5f);
        Host.Steps(60);
        Assert.False(anim.GetBool("isFalling"));
        Assert.Equal(0, level.Player.transform.position.y, 3);
    }

    [Fact]
    public void NoMovingDuringACameraAction()
    {
        LevelObjects level = Level();
        // While CLOSE_UP is playing, the input is ignored and the player stays at the origin.
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.CLOSE_UP);
        Host.Axis("Vertical", 1);
        Host.Steps(20);
        Near(Vector3.zero, level.Player.transform.position);
    }

    [Fact]
    public void DeathTurnsOnTheRagdollUnlessInGodmode()
    {
        LevelObjects level = Level(l =>
        {
            GameObject bone = Make("Bone", l.Player.transform, typeof(BoxCollider), typeof(Rigidbody));
            bone.GetComponent<Rigidbody>().useGravity = false;
        });
        // Single holds only if the bone's collider is the one BoxCollider under the player. It
        // starts disabled.
        Collider bone = level.Player.GetComponentsInChildren<BoxCollider>().Single();
        Assert.False(bone.enabled);

        // G toggles godmode: after the first press Die does nothing, and the second press turns
        // godmode back off.
        Press(KeyCode.G);
        level.Player.Die();
        Assert.False(level.Player.isDead);

        Press(KeyCode.G);
        level.Player.Die();
        Assert.True(level.Player.isDead);
        Assert.Single(Playing("Death2"));
        // Death switches to the ragdoll. The bone's collider and gravity go on, and the player's
        // capsule, gravity and animator go off. It also sets noCameraMovement, the flag
        // NoDollyWhenTheCameraMustNotMove sets by hand to skip the dolly.
        Assert.True(bone.enabled);
        Assert.False(level.Player.GetComponent<CapsuleCollider>().enabled);
        Assert.False(level.Player.GetComponent<Rigidbody>().useGravity);
        Assert.True(bone.GetComponent<Rigidbody>().useGravity);
        Assert.False(level.Player.GetComponentInChildren<Animator>().enabled);
        Assert.True(Toolbox.Get<LevelCameraManager>().noCameraMovement);

        // A second death plays nothing more.
        Host.Steps(20);
        level.Player.Die("PlayerFallDeath");
        Assert.Empty(Playing("Death1"));
    }
}

public class LadderTests : EngineTest
{
    /// <summary>Four ladder pieces facing -z before a wall 4 high, with a floor on top behind it.</summary>
    static LevelObjects LadderLevel() => Level(l =>
    {
        GameObject wall = Make("Wall", null, typeof(BoxCollider));
        wall.transform.localScale = new Vector3(4, 4, 1);
        // The wall spans z 5.1 to 6.1 and y 0 to 4. The top block spans y 3 to 4 and z 6.1 to
        // 12.1, making a floor at height 4 behind the wall.
        wall.transform.position = new Vector3(0, 2, 5.6f);
        GameObject top = Make("Top", null, typeof(BoxCollider));
        top.transform.localScale = new Vector3(4, 1, 6);
        top.transform.position = new Vector3(0, 3.5f, 9.1f);
        for (int i = 0; i < 4; i++)
        {
            GameObject rung = Make("Rung" + i, null, typeof(BoxCollider));
            // Rungs stand at heights 0.5 to 3.5 at z 5, turned 180 so their local +z points along
            // world -z.
            rung.transform.SetPositionAndRotation(new Vector3(0, 0.5f + i, 5), Quaternion.Euler(0, 180, 0));
            // A rail on the wall and a step out in front, with room to climb between them.
            rung.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0.25f);
            rung.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0.025f);
            BoxCollider step = rung.AddComponent<BoxCollider>();
            step.size = new Vector3(1, 1, 0.3f);
            // Turned round, the rail spans world z 4.85 to 5.1 against the wall and the step spans
            // 4.2 to 4.5, leaving a gap from 4.5 to 4.85.
            step.center = new Vector3(0, 0, 0.65f);
            rung.AddComponent<Ladder>();
        }
        // The camera faces +z, so positive Vertical walks toward the ladder.
        Camera.main.transform.rotation = Quaternion.Euler(30, 0, 0);
    });

    [Fact]
    public void ClimbsFromBelowAndLeavesAtTheTop()
    {
        LevelObjects level = LadderLevel();
        Host.Axis("Vertical", 0.7f);
        Assert.True(StepUntil(() => level.Player.IsClimping, 100));
        // The climb snaps the player into the gap at z 4.7, and on the next step gravity is off.
        Near(new Vector3(0.1f, 0.3f, 4.7f), level.Player.transform.position);
        Host.Step();
        Assert.False(level.Player.GetComponent<Rigidbody>().useGravity);
        Assert.True(level.Player.GetComponentInChildren<Animator>().GetBool("isClimbing"));

        Assert.True(StepUntil(() => level.Player.transform.position.y > 2, 100));
        Assert.True(level.Player.IsClimping);
        // Past the top rung the player leaves the ladder above 3.5, with gravity back on.
        Assert.True(StepUntil(() => !level.Player.IsClimping, 100));
        Assert.True(level.Player.transform.position.y > 3.5f);
        Assert.True(level.Player.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void ClimbsDownFromTheTopAndLeavesOnTheGround()
    {
        LevelObjects level = LadderLevel();
        // The player starts on the top floor at z 7, facing the ladder. Negative Vertical walks it
        // toward the edge, and the climb places it at 3.5 and z 4.75, inside the gap.
        level.Player.transform.SetPositionAndRotation(new Vector3(0, 4, 7), Quaternion.Euler(0, 180, 0));
        Host.Axis("Vertical", -0.7f);
        Assert.True(StepUntil(() => level.Player.IsClimping, 100));
        Near(new Vector3(0, 3.5f, 4.75f), level.Player.transform.position);

        Assert.True(StepUntil(() => level.Player.transform.position.y < 1.5f, 200));
        Assert.True(level.Player.IsClimping);
        Assert.True(StepUntil(() => !level.Player.IsClimping, 100));
        Assert.True(level.Player.transform.position.y < 0.1f);
        Assert.True(level.Player.GetComponent<Rigidbody>().useGravity);
    }
}

public class CameraTests : EngineTest
{
    [Fact]
    public void OnlyTheStatesCameraIsActive()
    {
        LevelObjects level = Level();
        GameObject[] cams = level.Cameras.cameras;
        // Only index 2 is on at start, the FreeLook camera the zoom test calls tracking. Camera 0
        // looks at the player's lookAt point with a follow offset of 0.5 up and 1.6 forward.
        Assert.Equal(new[] { false, false, true, false, false, false }, cams.Select(c => c.activeSelf));
        Assert.False(level.Cameras.isOnAction);
        Assert.Same(level.Player.lookAt.transform, cams[0].GetComponent<CinemachineVirtualCamera>().m_LookAt);
        Assert.Equal(new Vector3(0, .5f, 1.6f), cams[0].GetComponent<CinemachineTransposer>().m_FollowOffset);

        // TRAVELING marks an action. DEATH clears it and turns on camera 4 alone, placed 15 above
        // the player at (2, 0, 3) and pitched 90 to look straight down.
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.TRAVELING);
        Assert.True(level.Cameras.isOnAction);
        level.Player.transform.position = new Vector3(2, 0, 3);
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.DEATH);
        Assert.False(level.Cameras.isOnAction);
        Assert.Equal(new[] { false, false, false, false, true, false }, cams.Select(c => c.activeSelf));
        Near(new Vector3(2, 15, 3), cams[4].transform.position);
        Assert.Equal(90, cams[4].transform.eulerAngles.x, 2);
    }

    [Fact]
    public void TheWheelZoomsTheTrackingOrbitsWithinTheirBounds()
    {
        LevelObjects level = Level(l =>
        {
            var orbits = l.Cameras.cameras[2].GetComponent<CinemachineFreeLook>().m_Orbits;
            // All three orbits start at height 2 and radius 3.
            for (int i = 0; i < 3; i++) orbits[i] = new CinemachineFreeLook.Orbit { m_Height = 2, m_Radius = 3 };
        });
        CinemachineFreeLook tracking = level.Cameras.cameras[2].GetComponent<CinemachineFreeLook>();
        float start = tracking.m_Orbits[0].m_Radius;
        Host.Axis("Mouse ScrollWheel", 1);
        Host.Steps(10);
        // Scrolling in shrinks the radius at once; over 200 steps the middle orbit stops at radius
        // 1 and height 2. Scrolling out stops it at radius 7.5 and height 5.
        Assert.True(tracking.m_Orbits[0].m_Radius < start);
        Host.Steps(200);
        Assert.Equal(1, tracking.m_Orbits[1].m_Radius, 3);
        Assert.Equal(2, tracking.m_Orbits[1].m_Height, 3);
        Host.Axis("Mouse ScrollWheel", -1);
        Host.Steps(200);
        Assert.Equal(7.5f, tracking.m_Orbits[1].m_Radius, 3);
        Assert.Equal(5, tracking.m_Orbits[1].m_Height, 3);
    }

    static TravelingController Dolly(LevelObjects l)
    {
        // This asks for the intro travel and builds camera 1 into a dolly on a path of four
        // default waypoints at speed 3, returning the controller.
        l.Cameras.travelAtStart = true;
        GameObject cam = l.Cameras.cameras[1];
        cam.AddComponent<CinemachineVirtualCamera>();
        cam.AddComponent<CinemachineTrackedDolly>();
        TravelingController travel = cam.AddComponent<TravelingController>();
        travel.vCamera = cam.GetComponent<CinemachineVirtualCamera>();
        travel.path = Make("Path", cam.transform).AddComponent<CinemachineSmoothPath>();
        travel.path.m_Waypoints = new CinemachineSmoothPath.Waypoint[4];
        travel.speed = 3;
        return travel;
    }

    [Fact]
    public void TheIntroDollyRunsToTheEndOfItsPath()
    {
        TravelingController travel = null;
        LevelObjects level = Level(l => travel = Dolly(l));
        Assert.True(level.Cameras.cameras[1].activeSelf);
        Assert.True(level.Cameras.isOnAction);
        CinemachineTrackedDolly track = travel.GetComponent<CinemachineTrackedDolly>();
        Host.Steps(20);
        // After 20 steps the dolly has left the start but not reached the end. Passing 3.2 comes
        // with the action cleared and the tracking camera on.
        Assert.InRange(track.m_PathPosition, 0.01f, 3.2f);
        Assert.True(StepUntil(() => !level.Cameras.isOnAction));
        Assert.True(track.m_PathPosition > 3.2f);
        Assert.True(level.Cameras.cameras[2].activeSelf);
    }

    [Fact]
    public void TheDollyIsSkippedOnceTheTransitionHasOpened()
    {
        LevelObjects level = Level(l => Dolly(l));
        // Space on the first step does not skip. After a release and 25 more steps, half a second,
        // Space ends the action and hands over to the tracking camera.
        Host.Key(KeyCode.Space, true);
        Host.Step();
        Assert.True(level.Cameras.isOnAction);
        Host.Key(KeyCode.Space, false);
        Host.Steps(25);
        Host.Key(KeyCode.Space, true);
        Host.Step();
        Assert.False(level.Cameras.isOnAction);
        Assert.True(level.Cameras.cameras[2].activeSelf);
    }

    [Fact]
    public void NoDollyWhenTheCameraMustNotMove()
    {
        // The flag is set before the level loads, so the dolly is skipped from the start and the
        // tracking camera is on at once.
        Toolbox.Get<LevelCameraManager>().noCameraMovement = true;
        LevelObjects level = Level(l => Dolly(l));
        Assert.True(level.Cameras.cameras[2].activeSelf);
    }

    [Fact]
    public void AfterADeathAndAWinTheNextLevelPlaysItsEntrance()
    {
        LevelObjects level = Level();
        level.Player.Die();
        Host.Steps(140);
        // Death has set noCameraMovement. Placing Big just above the player then counts as the
        // win, and Continue leads to the level choice menu. The next level still plays its dolly,
        // so the flag does not carry over.
        level.Big.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        level.UI.Continue();
        Host.Steps(120);
        Assert.Equal("LevelChoiceMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        level = Level(l => Dolly(l));
        Assert.True(level.Cameras.cameras[1].activeSelf);
    }

    [Fact]
    public void ALockedZoneHoldsTheCameraAtItsPivot()
    {
        TrackingLocked zone = null;
        LevelObjects level = Level(l =>
        {
            GameObject go = Make("LockedZone", null, typeof(BoxCollider));
            go.GetComponent<BoxCollider>().isTrigger = true;
            // The unit trigger spans z 4.5 to 5.5. Its pivot sits at (0, 6, 0), 5 up and 5 back
            // from the zone's centre.
            go.transform.position = new Vector3(0, 1, 5);
            zone = go.AddComponent<TrackingLocked>();
            zone.pivotPoint = Make("Pivot", go.transform);
            zone.pivotPoint.transform.localPosition = new Vector3(0, 5, -5);
        });
        Host.Axis("Vertical", 1);
        // Walking forward into the zone turns on camera 3, parented to the zone at the pivot. Once
        // the player is past z 5.5, the tracking camera returns.
        Assert.True(StepUntil(() => level.Cameras.cameras[3].activeSelf, 100));
        Assert.Same(zone.transform, level.Cameras.cameras[3].transform.parent);
        Near(new Vector3(0, 6, 0), level.Cameras.cameras[3].transform.position);
        Assert.True(StepUntil(() => level.Cameras.cameras[2].activeSelf, 100));
        Assert.True(level.Player.transform.position.z > 5.5f);
    }

    [Fact]
    public void TheTowerCameraCirclesThePlayerInItsZone()
    {
        GameObject towerCam = null;
        LevelObjects level = Level(l =>
        {
            GameObject zone = Make("TowerZone", null, typeof(BoxCollider));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.transform.localScale = new Vector3(10, 4, 10);
            // Scaled, the zone spans x -5 to 5, y -1 to 3 and z 5 to 15, so the player at z 8 is
            // inside and at -10 outside.
            zone.transform.position = new Vector3(0, 1, 10);
            TowerCamera tower = zone.AddComponent<TowerCamera>();
            towerCam = l.Cameras.cameras[5];
            Set(tower, "cameraPos", Make("Pivot").transform);
            Set(tower, "towerCamPos", towerCam.transform);
        });
        level.Player.transform.position = new Vector3(0, 0, 8);
        Host.Step();
        Assert.True(towerCam.activeSelf);
        Host.Steps(300);
        // The pivot is at the zone's x and z, at the player's height: the camera stands 28 away
        // beyond the player and 5 up.
        Near(new Vector3(0, 5, -18), towerCam.transform.position);
        level.Player.transform.position = new Vector3(0, 0, -10);
        Host.Step();
        Assert.True(level.Cameras.cameras[2].activeSelf);
    }
}
