/*
 * Exercises hazards, enemies and decorative behaviours inside a level built by Level with a setup
 * callback, then steps the host and checks player deaths, played sounds, positions and spawned or
 * destroyed objects. Helper builders make the fixtures (trigger boxes, a canon with its ball and
 * explosion prefabs, debris, enemies with a trigger zone, music zones). Private fields are filled
 * by name through Set and read back through Get. Objects passed through Host.Asset are handed to
 * prefab fields that the scripts instantiate from. The assertions place the player at the origin
 * unless a test moves it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.VFX;
using Xunit;

public class HazardTests : EngineTest
{
    /// <summary>
    /// Triggers are the default. Pass false for solid bodies such as walls or enemies, which must
    /// block or collide instead.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 scale, bool trigger = true)
    {
        GameObject go = Make(name, null, typeof(BoxCollider));
        go.transform.position = position;
        go.transform.localScale = scale;
        go.GetComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Uses FindObjectsOfType, so it counts spawned instances still present in the scene.
    /// </summary>
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    [Fact]
    public void SpikesKillAndACrushingSpikeSlidesOutOnEntry()
    {
        CrushingSpike crusher = null;
        LevelObjects level = Level(l =>
        {
            crusher = Box("Crusher", new Vector3(-2, 1, 5), new Vector3(3, 2, 2)).AddComponent<CrushingSpike>();
            // A yaw of 90° turns the crusher's forward to +x. With distToGo 2 it should end at x =
            // -2 + 2 = 0, which the check after 30 steps expects.
            crusher.transform.rotation = Quaternion.Euler(0, 90, 0);
            crusher.distToGo = 2;
            crusher.speedMultiplier = 4;
            Box("Spikes", new Vector3(0, 0.5f, 10), Vector3.one).AddComponent<Spikes>();
        });
        level.Player.transform.position = new Vector3(0, 0, 5);
        Host.Step();
        // The crusher has already lost its collider after one step, long before its slide ends.
        Assert.Null(crusher.GetComponent<BoxCollider>());
        Host.Steps(30);
        // The crusher ends over the player's spot without killing it.
        Near(new Vector3(0, 1, 5), crusher.transform.position);
        Assert.False(level.Player.isDead);

        // The spikes box spans y 0..1 and z 9.5..10.5, so a player at (0, 0, 10) is inside it and
        // dies on the next step with the Death2 sound.
        level.Player.transform.position = new Vector3(0, 0, 10);
        Host.Step();
        Assert.True(level.Player.isDead);
        Assert.Single(Playing("Death2"));
    }

    [Fact]
    public void FallingKillsWithTheDeathCameraAndRemovesFallenEnemies()
    {
        GameObject enemy = null;
        LevelObjects level = Level(l =>
        {
            Box("Void", new Vector3(0, -20, 0), new Vector3(100, 10, 100)).AddComponent<FallingDeath>();
            // The void spans x and z -50..50 and y -25..-15, so the enemy at (30, -20, 30) starts
            // inside it. It is already gone once Level returns.
            enemy = Box("Beclier", new Vector3(30, -20, 30), Vector3.one, false);
            enemy.AddComponent<Rigidbody>().useGravity = false;
            Make("Model", enemy.transform, typeof(Animator));
            Set(enemy.AddComponent<Beclier>(), "triggerZone", Make("Zone").AddComponent<ColliderTriggeredByPlayer>());
        });
        Assert.False(enemy);
        // y = -18 lies inside the void's -25..-15 band.
        level.Player.transform.position = new Vector3(0, -18, 0);
        Host.Step();
        Assert.True(level.Player.isDead);
        Assert.Single(Playing("Death1"));
        // A fall death switches on the DEATH camera and gives the player a spin.
        Assert.True(level.Cameras.cameras[(int)CameraKit.AnimatorState.DEATH].activeSelf);
        Assert.NotEqual(Vector3.zero, level.Player.GetComponent<Rigidbody>().angularVelocity);
    }

    [Fact]
    public void TheGiantBallIsCappedHeldDuringActionsAndKills()
    {
        Rigidbody ball = null;
        LevelObjects level = Level(l =>
        {
            ball = Box("GiantBall", new Vector3(0, 1, 20), Vector3.one).AddComponent<Rigidbody>();
            ball.useGravity = false;
            ball.gameObject.AddComponent<GiantBall>();
        });
        // A speed of 10 comes back capped to a magnitude of 3.5 after one step, and gravity is
        // turned on for the ball.
        ball.velocity = new Vector3(0, 0, -10);
        Host.Step();
        Assert.Equal(3.5f, ball.velocity.magnitude, 3);
        Assert.True(ball.useGravity);

        // While the camera is in its CLOSE_UP state, the ball is held still with gravity off.
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.CLOSE_UP);
        Host.Step();
        Assert.Equal(Vector3.zero, ball.velocity);
        Assert.False(ball.useGravity);

        // (0, 1, 0) puts the ball on the player at the origin. One step kills the player, and the
        // ball now sits on the GiantBall layer.
        ball.transform.position = new Vector3(0, 1, 0);
        Host.Step();
        Assert.True(level.Player.isDead);
        Assert.Equal(LayerMask.NameToLayer("GiantBall"), ball.gameObject.layer);
    }

    /// <summary>
    /// Builds a canon → Body → Head → ShootingPoint chain with the muzzle 0.5 ahead of the head.
    /// The ball prefab has speed 10 and blast radius 2, and the canon fires once per period within
    /// range of the player.
    /// </summary>
    static Canon CanonAt(Vector3 position, float range)
    {
        GameObject go = Make("Canon");
        go.transform.position = position;
        Canon canon = go.AddComponent<Canon>();
        GameObject body = Make("Body", go.transform);
        GameObject head = Make("Head", body.transform);
        GameObject point = Make("ShootingPoint", head.transform);
        point.transform.localPosition = new Vector3(0, 0, 0.5f);
        Set(canon, "body", body);
        Set(canon, "head", head);
        Set(canon, "shootingPoint", point.transform);
        Set(canon, "prefabSmoke", Host.Asset(Make("Smoke")));

        GameObject ball = Box("CanonBall", Vector3.zero, Vector3.one * 0.3f);
        ball.AddComponent<Rigidbody>().isKinematic = true;
        CanonBall canonBall = ball.AddComponent<CanonBall>();
        canonBall.speed = 10;
        canonBall.explosionRadius = 2;
        Set(canonBall, "explosion", Host.Asset(Explosion()));
        Set(canonBall, "explosionFX", Host.Asset(Make("ExplosionFX")));
        Set(canon, "prefabCanonBall", Host.Asset(ball));

        canon.isActiv = true;
        canon.targetPlayer = true;
        canon.firingRate = 1;
        canon.hasActionRange = true;
        canon.actionRange = range;
        return canon;
    }

    static GameObject Explosion()
    {
        GameObject explosion = Box("Explosion", Vector3.zero, Vector3.one);
        explosion.AddComponent<Rigidbody>().isKinematic = true;
        explosion.AddComponent<MeshRenderer>();
        explosion.AddComponent<Explosion>();
        return explosion;
    }

    [Fact]
    public void TheCanonAimsFiresAndItsBallExplodesOnThePlayer()
    {
        Canon canon = null;
        LevelObjects level = Level(l => canon = CanonAt(new Vector3(3, 1, 10), 20));
        // As used here, StepUntil passes once its condition holds within the given number of
        // steps. The reload sound comes before any ball exists.
        Assert.True(StepUntil(() => Playing("CanonReload").Any(), 60));
        Assert.Empty(All<CanonBall>());
        Assert.True(StepUntil(() => All<CanonBall>().Any(), 20));
        Assert.Single(Playing("CanonFire"));
        GameObject body = ((GameObject)Get(canon, "body"));
        // The canon at (3, 1, 10) aims at the origin: the direction is (0 - 3, 0, 0 - 10) = (-3,
        // 0, -10). The body turns only in yaw, keeping pitch 0.
        Assert.Equal(0, body.transform.eulerAngles.x, 3);
        Assert.True(Vector3.Angle(body.transform.forward, new Vector3(-3, 0, -10)) < 1);

        // The ball is gone by the time its explosion appears. The kill lands one step later, and
        // the explosion removes itself within 40 steps.
        Assert.True(StepUntil(() => All<Explosion>().Any(), 100));
        Assert.Empty(All<CanonBall>());
        Host.Step();
        Assert.True(level.Player.isDead);
        Assert.Single(Playing("CanonImpact"));
        Assert.True(StepUntil(() => !All<Explosion>().Any(), 40));
    }

    [Fact]
    public void NoShotOutOfRangeOrOutOfSight()
    {
        Level(l =>
        {
            // This canon is 30 from the player, beyond its range of 20.
            CanonAt(new Vector3(0, 1, 30), 20);
            // This one is only 5 away, but the wall below stands between it and the origin.
            CanonAt(new Vector3(5, 1, 0), 20);
            // The wall spans x 2.5..3.5, y -1..3 and z -2..2, covering the line from (5, 1, 0) to
            // the player. It is not a trigger, so it blocks.
            Box("Wall", new Vector3(3, 1, 0), new Vector3(1, 4, 4), false);
        });
        Host.Steps(100);
        Assert.Empty(All<CanonBall>());
    }

    [Fact]
    public void AMissedBallExplodesAfterFiveSeconds()
    {
        Canon canon = null;
        Level(l =>
        {
            canon = CanonAt(new Vector3(0, 1, -10), 20);
            // A yaw of 180° faces -z, away from the player at the origin, and the canon fires
            // straight ahead instead of aiming.
            canon.targetPlayer = false;
            canon.transform.rotation = Quaternion.Euler(0, 180, 0);
        });
        Assert.True(StepUntil(() => All<CanonBall>().Any(), 60));
        // Switching the canon off after the first ball keeps a second ball from muddying the
        // timing check.
        canon.isActiv = false;
        // At the 0.02 s step implied by the charging test, five seconds is 250 steps. So nothing
        // may explode within 240 steps, but something must within the next 20.
        Host.Steps(240);
        Assert.Empty(All<Explosion>());
        Assert.True(StepUntil(() => All<Explosion>().Any(), 20));
    }

    [Fact]
    public void TheExplosionBreaksBlocksIntoDebris()
    {
        GameObject block = null;
        GameObject explosion = null;
        Level(l =>
        {
            block = Make("Block");
            block.transform.position = new Vector3(10, 1, 0);
            Set(block.AddComponent<DestructibleBlock>(), "destructedPartPrefab", Host.Asset(Debris()));
            GameObject part = Box("Part", new Vector3(10, 1, 0), Vector3.one, false);
            // The part is a solid child of the block and shares its position.
            part.transform.SetParent(block.transform);
            part.AddComponent<DestructiblePart>();
            explosion = Host.Asset(Explosion());
        });
        // The explosion, scaled 3 at (10, 1, 1), overlaps the part at (10, 1, 0). Within 3 steps
        // the block is replaced by the two debris pieces, both moving.
        Object.Instantiate(explosion, new Vector3(10, 1, 1), Quaternion.identity).transform.localScale = Vector3.one * 3;
        Host.Steps(3);
        Assert.False(block);
        Rigidbody[] pieces = All<Rigidbody>().Where(r => r.name.StartsWith("Piece")).ToArray();
        Assert.Equal(2, pieces.Length);
        Assert.All(pieces, p => Assert.NotEqual(Vector3.zero, p.velocity));
        // The debris pieces are cleared after another 260 steps.
        Host.Steps(260);
        Assert.Empty(All<Rigidbody>().Where(r => r.name.StartsWith("Piece")));
    }

    /// <summary>
    /// Two rigidbody pieces at local x -0.5 and +0.5, whose names start with Piece so the test can
    /// find them.
    /// </summary>
    static GameObject Debris()
    {
        GameObject debris = Make("Debris");
        for (int i = 0; i < 2; i++)
        {
            GameObject piece = Make("Piece" + i, debris.transform, typeof(Rigidbody));
            piece.transform.localPosition = new Vector3(i - 0.5f, 0, 0);
        }
        return debris;
    }

    [Fact]
    public void MeteorsFallInTheirZoneMarkTheirLandingAndExplode()
    {
        MeteorZone zone = null;
        LevelObjects level = Level(l =>
        {
            zone = Make("MeteorZone").AddComponent<MeteorZone>();
            zone.transform.position = new Vector3(20, 0, 0);
            // A 6 × 6 zone centred at (20, 0, 0) gives starting x in 17..23 and z in -3..3, as
            // asserted below.
            zone.impactZone = new Vector2(6, 6);
            zone.multipicaterRate = 1;
            zone.isActiv = true;
            GameObject meteor = Box("Meteor", Vector3.zero, Vector3.one);
            meteor.AddComponent<Rigidbody>().isKinematic = true;
            Meteor m = meteor.AddComponent<Meteor>();
            Set(m, "light", Make("Light", meteor.transform, typeof(Light)).transform);
            Set(m, "explosionFX", Host.Asset(Make("MeteorFX")));
            Set(zone, "meteorPrefab", Host.Asset(meteor));
        });
        Assert.True(StepUntil(() => All<Meteor>().Any(), 60));
        Meteor falling = All<Meteor>().Single();
        Vector3 start = falling.transform.position;
        Assert.InRange(start.x, 17, 23);
        Assert.InRange(start.z, -3, 3);
        Assert.InRange(start.y, 10.5f, 15.5f);
        // Spawned meteors are parented to the zone.
        Assert.Same(zone.transform, falling.transform.parent);
        Host.Steps(20);
        Assert.Equal(1, falling.transform.localScale.x, 3);
        Assert.True(falling.transform.position.y < start.y);
        // The meteor's only child, its light, stays at world y 1 while the meteor falls, marking
        // the landing spot.
        Assert.Equal(1, falling.transform.GetChild(0).position.y, 3);

        Assert.True(StepUntil(() => !falling, 300));
        Assert.Single(Playing("MeteorExplode"));
        // The impact is about 20 from the player, so the player survives.
        Assert.False(level.Player.isDead);
    }

    [Fact]
    public void AMeteorKillsThePlayerItHits()
    {
        GameObject meteor = null;
        LevelObjects level = Level(l =>
        {
            meteor = Box("Meteor", new Vector3(0, 20, 0), Vector3.one);
            meteor.AddComponent<Rigidbody>().isKinematic = true;
            Meteor m = meteor.AddComponent<Meteor>();
            Set(m, "light", Make("Light", meteor.transform, typeof(Light)).transform);
            Set(m, "explosionFX", Host.Asset(Make("MeteorFX")));
        });
        meteor.transform.position = new Vector3(0, 1, 0);
        Host.Step();
        Assert.True(level.Player.isDead);
        // The meteor that killed the player is still present after that step.
        Assert.Single(All<Meteor>());
    }

    /// <summary>
    /// Builds an enemy facing -z (yaw 180°) toward the origin. The body box spans y 0..2 above its
    /// feet, and the trigger zone covers x -4..4, y 0..2 and z 2..10, so a player at (0, 0, 4) is
    /// inside it and one at the origin is not.
    /// </summary>
    static GameObject Enemy<T>(string name, Vector3 position, out ColliderTriggeredByPlayer zone) where T : MonoBehaviour
    {
        GameObject enemy = Make(name, null, typeof(BoxCollider), typeof(Rigidbody));
        enemy.transform.position = position;
        enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
        enemy.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        enemy.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        enemy.GetComponent<Rigidbody>().useGravity = false;
        Make("Model", enemy.transform, typeof(Animator));
        zone = Box("Zone", new Vector3(0, 1, 6), new Vector3(8, 2, 8)).AddComponent<ColliderTriggeredByPlayer>();
        T script = enemy.AddComponent<T>();
        Set(script, "triggerZone", zone);
        Set(script, "angularSpeed", 360f);
        return enemy;
    }

    [Fact]
    public void ThePunchEnemyChasesWindsUpPunchesAndRecovers()
    {
        PunchGouin enemy = null;
        LevelObjects level = Level(l =>
        {
            enemy = Enemy<PunchGouin>("PunchGouin", new Vector3(0, 0, 9), out _).GetComponent<PunchGouin>();
            Set(enemy, "rallyPoint", Make("Rally").transform);
            ((Transform)Get(enemy, "rallyPoint")).position = new Vector3(0, 0, 9);
            Set(enemy, "speed", 200f);
            Set(enemy, "range", 2.5f);
            Set(enemy, "attackPreparationTime", 0.3f);
            Set(enemy, "attackDuration", 0.5f);
            Set(enemy, "recoveringTime", 0.5f);
            // The player comes from straight behind it.
            enemy.transform.rotation = Quaternion.identity;
        });
        Animator anim = enemy.GetComponentInChildren<Animator>();
        Host.Steps(5);
        // Without the player in its zone, the enemy stays at its rally point.
        Near(new Vector3(0, 0, 9), enemy.transform.position);

        level.Player.transform.position = new Vector3(0, 0, 4);
        Host.Step();
        Assert.Single(Playing("enemyFoundPlayer"));
        Assert.True(StepUntil(() => anim.GetBool("isPreparing"), 100));
        // A range of 2.5 from the player at z = 4 puts the stop near z = 6.5, inside the 6..6.6
        // window.
        Assert.InRange(enemy.transform.position.z, 6, 6.6f);
        Assert.False(level.Player.isDead);
        Assert.True(StepUntil(() => anim.GetBool("isAttacking"), 30));
        // During the attack it faces -z, having turned 180° from its start.
        Assert.True(Vector3.Angle(enemy.transform.forward, -Vector3.forward) < 2);
        Assert.Single(Playing("whoosh_01"));
        Assert.True(StepUntil(() => level.Player.isDead, 30));
        Assert.True(StepUntil(() => anim.GetBool("isRecovering"), 30));
        // After recovering, it heads back toward its rally point at z = 9.
        Assert.True(StepUntil(() => !anim.GetBool("isRecovering"), 40));
        // It walks back toward its rally point before the level reloads.
        Assert.True(StepUntil(() => enemy.transform.position.z > 5, 40));
    }

    [Fact]
    public void ThePunchEnemyFallsUnderGravityAloneWhileItWalks()
    {
        PunchGouin enemy = null;
        Level(l =>
        {
            enemy = Enemy<PunchGouin>("PunchGouin", new Vector3(0, 5, 9), out _).GetComponent<PunchGouin>();
            // The enemy starts 5 above the ground with gravity on, and its rally point is ahead at
            // z = 14, so it walks while falling.
            enemy.GetComponent<Rigidbody>().useGravity = true;
            Set(enemy, "rallyPoint", Make("Rally").transform);
            ((Transform)Get(enemy, "rallyPoint")).position = new Vector3(0, 0, 14);
            Set(enemy, "speed", 200f);
        });
        Host.Steps(25);
        // About half a second of gravity: -9.81 times 0.54 s.
        Assert.InRange(enemy.GetComponent<Rigidbody>().velocity.y, -5.5f, -5f);
        // Passing z = 9.5 shows it walked toward the rally point during the same frames.
        Assert.True(enemy.transform.position.z > 9.5f);
    }

    [Fact]
    public void TheChargingEnemyAimsWhileThePlayerIsInSightThenCharges()
    {
        Beclier enemy = null;
        LevelObjects level = Level(l =>
        {
            enemy = Enemy<Beclier>("Beclier", new Vector3(2, 0, 9), out _).GetComponent<Beclier>();
            Set(enemy, "chargeSpeed", 400f);
            Set(enemy, "aimingTime", 0.5f);
            Set(enemy, "chargingTime", 1f);
        });
        Animator anim = enemy.GetComponentInChildren<Animator>();
        Host.Steps(5);
        // With the player at the origin, outside the zone, the enemy does not start aiming.
        Assert.False(anim.GetBool("isPreparing"));

        // Entering the zone at (0, 0, 4) starts aiming and plays the found sound within one step.
        level.Player.transform.position = new Vector3(0, 0, 4);
        Host.Step();
        Assert.True(anim.GetBool("isPreparing"));
        Assert.Single(Playing("enemyFoundPlayer"));
        Assert.True(StepUntil(() => anim.GetBool("isCharging"), 40));
        // Aim direction from (2, 0, 9) to (0, 0, 4) is (-2, 0, -5).
        Assert.True(Vector3.Angle(enemy.transform.forward, new Vector3(-2, 0, -5)) < 2);
        Assert.Single(Playing("whoosh_02"));
        // At twice the frame rate it covers as much ground in 0.4 s.
        Host.Steps(40, 0.01f);
        // Forty steps of 0.01 s are 0.4 s of charge, taking z from 9 down into 5.5..7.
        Assert.InRange(enemy.transform.position.z, 5.5f, 7f);
        Assert.True(StepUntil(() => !anim.GetBool("isCharging"), 60));
    }
}

public class DecorTests : EngineTest
{
    [Fact]
    public void BobbingSpinningAndPinnedTransforms()
    {
        GameObject parent = null, bob = null, pinned = null, upright = null, sized = null, counter = null;
        Gem gem = null;
        Level(l =>
        {
            bob = Make("Bobbing");
            Set(bob.AddComponent<ElevationMovement>(), "visual", Make("BobVisual", bob.transform));
            gem = GemObject("DecorGem", Gem.Type.SMALL, null, new Vector3(0, 5, 50));
            gem.isDecorative = true;
            parent = Make("Parent");
            pinned = Make("Pinned", parent.transform);
            pinned.AddComponent<FixedPosition>();
            upright = Make("Upright", parent.transform);
            FixedRotation fixedRotation = upright.AddComponent<FixedRotation>();
            fixedRotation.fixX = fixedRotation.fixZ = true;
            sized = Make("Sized", parent.transform);
            sized.transform.localScale = Vector3.one * 2;
            sized.AddComponent<FixedScale>();
            counter = Make("Counter", parent.transform);
            counter.AddComponent<counterRotate>();
        });
        Transform bobVisual = bob.transform.GetChild(0);
        float top = 0, bottom = 0, yaw = gem.transform.eulerAngles.y;
        for (int i = 0; i < 160; i++)
        {
            Host.Step();
            top = Mathf.Max(top, bobVisual.localPosition.y);
            bottom = Mathf.Min(bottom, bobVisual.localPosition.y);
        }
        // Over 160 steps the bobbing visual swings between +0.05 and -0.05 around its start.
        Assert.Equal(0.05f, top, 2);
        Assert.Equal(-0.05f, bottom, 2);
        // The decorative gem's visual bobs within 0.13, and its yaw keeps changing.
        Assert.True(Mathf.Abs(gem.visual.transform.localPosition.y) <= 0.13f);
        Assert.NotEqual(yaw, gem.transform.eulerAngles.y);

        // The parent is moved, rotated and scaled to 2 in one go. Each child below must undo its
        // own part of that change.
        parent.transform.position = new Vector3(3, 0, 0);
        parent.transform.rotation = Quaternion.Euler(30, 40, 50);
        parent.transform.localScale = Vector3.one * 2;
        Host.Step();
        // The pinned child stays at its world position, the origin.
        Near(Vector3.zero, pinned.transform.position);
        Assert.Equal(0, upright.transform.eulerAngles.x, 2);
        Assert.Equal(0, upright.transform.eulerAngles.z, 2);
        // The child had local scale 2 under a parent of scale 1, so its world scale was 2. Keeping
        // it at 2 under a parent of scale 2 means its local scale drops to 1.
        Near(Vector3.one * 2, sized.transform.lossyScale);
        // The counter-rotating child keeps world forward along +z despite the parent's rotation.
        Near(Vector3.forward, counter.transform.forward);
    }

    [Fact]
    public void ShootingStarsFlyAroundThePlayerAndVanish()
    {
        EventBackground events = null;
        LevelObjects level = Level(l =>
        {
            events = Make("Events").AddComponent<EventBackground>();
            GameObject star = Make("ShootingStar", null, typeof(Rigidbody));
            star.GetComponent<Rigidbody>().useGravity = false;
            star.AddComponent<ShootingStar>();
            Set(events, "prefabShootingStar", Host.Asset(star));
            Set(events, "shootingStarRate", 1f);
            Set(events, "delayShootingStar", 0.5f);
        });
        Assert.True(StepUntil(() => Object.FindObjectsOfType<ShootingStar>().Any(), 40));
        ShootingStar star = Object.FindObjectOfType<ShootingStar>();
        Vector3 p = star.transform.position;
        // A star spawns 60 out horizontally from the origin, 10 up, moving at 100, and is
        // destroyed within 200 steps.
        Assert.Equal(60, new Vector2(p.x, p.z).magnitude, 0);
        Assert.Equal(10, p.y, 0);
        Assert.Equal(100, star.GetComponent<Rigidbody>().velocity.magnitude, 1);
        Assert.True(StepUntil(() => !star, 200));

        // With the camera in CLOSE_UP and existing stars removed, no new star appears in 60 steps.
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.CLOSE_UP);
        foreach (ShootingStar s in Object.FindObjectsOfType<ShootingStar>()) Object.Destroy(s.gameObject);
        Host.Steps(60);
        Assert.Empty(Object.FindObjectsOfType<ShootingStar>());
    }

    [Fact]
    public void FireworksPlayWithTheirSound()
    {
        VisualEffect effect = null;
        Level(l =>
        {
            effect = Make("Fireworks", null, typeof(VisualEffect)).GetComponent<VisualEffect>();
            effect.gameObject.AddComponent<FireworksSound>();
        });
        // Height and LifeTime already hold values in their ranges right after setup.
        float height = effect.GetFloat("Height");
        Assert.InRange(height, 0.01f, 0.2f);
        Assert.InRange(effect.GetFloat("LifeTime"), 1, 1.5f);
        Assert.True(StepUntil(() => Enumerable.Range(1, 3).Any(i => Playing("Explosion " + i).Any()), 15));
        // An explosion sound plays within 15 steps, and Height later changes from its first value.
        Assert.True(StepUntil(() => effect.GetFloat("Height") != height, 90));
    }

    [Fact]
    public void MusicZonesPlayOnEnterAndStopOnExit()
    {
        GameObject play = null;
        LevelObjects level = Level(l =>
        {
            play = ZoneMusic("PlayZone", new Vector3(0, 1, 5), "Play", "Enter", true, l.Player.gameObject);
            ZoneMusic("StopZone", new Vector3(0, 1, 10), "Stop", "Exit", false, l.Player.gameObject);
        });
        // Nothing plays before the player enters a zone.
        Assert.Empty(Playing("lithium"));
        // The play zone, scaled (4, 2, 2) at z = 5, spans z 4..6, so the player at z = 5 enters it
        // and starts the music.
        level.Player.transform.position = new Vector3(0, 0, 5);
        Host.Step();
        Assert.Single(Playing("lithium"));
        Host.Step();
        // Being ephemeral, the play zone is destroyed one step after firing.
        Assert.False(play);
        // The stop zone acts on exit, so entering it at z = 10 leaves the music on.
        level.Player.transform.position = new Vector3(0, 0, 10);
        Host.Step();
        Assert.Single(Playing("lithium"));
        // z = 15 is past the stop zone's 9..11 span. Leaving it stops the music.
        level.Player.transform.position = new Vector3(0, 0, 15);
        Host.Step();
        Assert.Empty(Playing("lithium"));
    }

    /// <summary>
    /// The mode strings ("Play" or "Stop", "Enter" or "Exit") are set by field name, as is the
    /// player to compare against. `once` sets IsEphemeral.
    /// </summary>
    static GameObject ZoneMusic(string name, Vector3 position, string music, string trigger, bool once, GameObject player)
    {
        GameObject zone = Make(name, null, typeof(BoxCollider));
        zone.transform.position = position;
        zone.transform.localScale = new Vector3(4, 2, 2);
        zone.GetComponent<BoxCollider>().isTrigger = true;
        TriggeredCubeMusic cube = zone.AddComponent<TriggeredCubeMusic>();
        Set(cube, "musicMode", music);
        Set(cube, "triggerMode", trigger);
        Set(cube, "musicName", "ZoneMusic");
        Set(cube, "musicPath", "Menus/lithium");
        Set(cube, "gameObjectTriggerCompare", player);
        Set(cube, "IsEphemeral", once);
        return zone;
    }
}
