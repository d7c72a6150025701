/*
 * Drives the interactable components through the engine test host. Each fact builds a level whose
 * setup callback places objects and fills their serialized fields by name with Set. It then
 * presses ButtonA, or calls the component directly, and advances frames. The helpers Interactable,
 * Button, Effect and Door build the shared fixtures, so prompts, timers, carried objects, pillar
 * codes, chess pushes, doors and the object cycler are all checked from the player's starting
 * spot. Frame counts are chosen to land just before or after a component's timer, at about 50
 * steps to a second, as the level timer check measures.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InteractTests : EngineTest
{
    /// <summary>An interactable one unit ahead of the player, its trigger reaching the player.</summary>
    static T Interactable<T>(string name, Vector3 position, float useTime = 0.5f) where T : InteractObject
    {
        GameObject go = Make(name, null, typeof(BoxCollider));
        go.transform.position = position;
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        T interact = go.AddComponent<T>();
        interact.useTimer = useTime > 0;
        Set(interact, "useTime", useTime);
        return interact;
    }

    /// <summary>
    /// Holds ButtonA for one step and then releases it, so consecutive calls give separate presses
    /// rather than one long hold.
    /// </summary>
    static void PressA()
    {
        Host.Axis("ButtonA", 1);
        Host.Step();
        Host.Axis("ButtonA", 0);
    }

    /// <summary>
    /// The effect starts inactive so that its activation can be asserted as the result of a use;
    /// endTimer 1 is the one-second span that TheButtonSquashesAndSwapsItsMaterial times.
    /// </summary>
    static GameObject Effect()
    {
        GameObject effect = Make("Effect");
        effect.AddComponent<InteractibleEffect>().endTimer = 1;
        effect.SetActive(false);
        return effect;
    }

    /// <summary>
    /// The visual's two materials are named NotUsed and Used so the swap under changeMaterial can
    /// be read off sharedMaterial.name; the target list holds the single object the button acts on.
    /// </summary>
    static ButtonObject Button(GameObject target, float useTime = 0.5f)
    {
        ButtonObject button = Interactable<ButtonObject>("Button", new Vector3(0, 1, 1), useTime);
        GameObject visual = Make("ButtonVisual", button.transform, typeof(MeshRenderer));
        visual.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material("NotUsed"), new Material("Used") };
        Set(button, "visual", visual);
        Set(button, "changeMaterial", true);
        Set(button, "interactableObjects", new System.Collections.Generic.List<GameObject> { target });
        return button;
    }

    [Fact]
    public void ThePromptShowsInRangeAndFacingAndButtonAUses()
    {
        GameObject effect = null;
        ButtonObject button = null;
        // Level runs the setup callback, so effect and button are captured through the assignments
        // inside the lambda.
        LevelObjects level = Level(l => button = Button(effect = Effect()));
        GameObject canvas = (GameObject)Get(button, "UICanvas");
        Host.Step();
        Assert.True(canvas.activeSelf);
        // The prompt's first child is expected at the button's screen point; z is set to 0 so that
        // only the screen x and y are compared.
        Vector3 screen = Camera.main.WorldToScreenPoint(button.transform.position);
        Near(new Vector3(screen.x, screen.y, 0), canvas.transform.GetChild(0).position);
        Renderer glow = button.GetComponentInChildren<Renderer>();

        PressA();
        Assert.True(effect.activeSelf);
        Assert.Single(Playing("ButtonOn"));

        // The timer holds it for useTime, then it can be used again.
        Host.Step();
        Assert.False(canvas.activeSelf);
        // Pressed on the first step and hidden after the next one, the prompt shows again 26 steps
        // later, about 28 steps in all, just past the 0.5 s useTime.
        Host.Steps(26);
        Assert.True(canvas.activeSelf);

        // Facing away keeps the player inside the trigger but hides the prompt. Moving to z -5
        // leaves the trigger, so the prompt stays hidden even when facing the button again.
        level.Player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Host.Step();
        Assert.False(canvas.activeSelf);
        level.Player.transform.position = new Vector3(0, 0, -5);
        level.Player.transform.rotation = Quaternion.identity;
        Host.Steps(2);
        Assert.False(canvas.activeSelf);
    }

    [Fact]
    public void HighlightWhileUsableAndSingleUse()
    {
        ButtonObject button = null;
        GameObject lamp = null;
        Level(l =>
        {
            lamp = Make("Lamp", null, typeof(MeshRenderer));
            lamp.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Lamp"), new Material("Lamp") };
            button = Button(lamp);
            Set(button, "singleActivation", true);
        });
        Host.Step();
        // While the button is usable, the lamp's second material is replaced by BrighteningMat.
        // After a use with singleActivation, the original pair comes back and the prompt does not
        // reappear, even 60 steps later.
        Assert.Equal(new[] { "Lamp", "BrighteningMat" }, lamp.GetComponent<Renderer>().sharedMaterials.Select(m => m.name));
        PressA();
        Host.Steps(60);
        Assert.Equal(new[] { "Lamp", "Lamp" }, lamp.GetComponent<Renderer>().sharedMaterials.Select(m => m.name));
        Assert.False(((GameObject)Get(button, "UICanvas")).activeSelf);
    }

    [Fact]
    public void TheButtonSquashesAndSwapsItsMaterial()
    {
        ButtonObject button = null;
        GameObject effect = null;
        Level(l => button = Button(effect = Effect()));
        Host.Step();
        GameObject visual = (GameObject)Get(button, "visual");
        PressA();
        Host.Steps(3);
        // Three steps after the press the visual is mid-squash and shows the Used material; 33
        // steps after, it is back to full scale with NotUsed.
        Assert.True(visual.transform.localScale.x < 1);
        Assert.Equal("Used", visual.GetComponent<Renderer>().sharedMaterial.name);
        Host.Steps(30);
        Near(Vector3.one, visual.transform.localScale);
        Assert.Equal("NotUsed", visual.GetComponent<Renderer>().sharedMaterial.name);
        // The effect shows for its endTimer, then hides.
        Assert.True(effect.activeSelf);
        // By this point 59 steps, about 1.2 s, have passed since the press, beyond the effect's
        // endTimer of 1.
        Host.Steps(25);
        Assert.False(effect.activeSelf);
    }

    /// <summary>
    /// Builds a door at (5,0,5) whose closed marker is a child at the door's origin and whose open
    /// marker sits 3 units higher. Timed doors use an openTime of 3 s, and scaleMode is checked in
    /// ADoorTogglesAndSlides by the door's y scale reaching 0.
    /// </summary>
    static Door Door(string name, bool timed = false, bool scale = false)
    {
        GameObject go = Make(name);
        go.transform.position = new Vector3(5, 0, 5);
        Door door = go.AddComponent<Door>();
        Set(door, "speed", 2f);
        Set(door, "basePosition", Make("Closed", go.transform));
        GameObject open = Make("Open");
        open.transform.position = new Vector3(5, 3, 5);
        Set(door, "openPosition", open);
        Set(door, "visual", Make("DoorVisual", go.transform));
        Set(door, "isTimed", timed);
        Set(door, "openTime", 3f);
        Set(door, "scaleMode", scale);
        Set(door, "timerFeedback", Make("Clock", null, typeof(Image)).GetComponent<Image>());
        return door;
    }

    [Fact]
    public void TheLeverTogglesTurnsItsRodAndSwitchesItsTargets()
    {
        SwitchObject lever = null;
        Door door = null;
        Level(l =>
        {
            door = Door("Door");
            lever = Interactable<SwitchObject>("Lever", new Vector3(0, 1, 1));
            Set(lever, "rod", Make("Rod", lever.transform));
            Set(lever, "rotateSpeed", 120f);
            Set(lever, "interactableObjects", new System.Collections.Generic.List<GameObject> { door.gameObject });
        });
        Host.Step();
        // One press turns the lever on, opens the door in its list and plays ButtonOff.
        PressA();
        Assert.True(lever.isActive);
        Assert.True(door.isOpen);
        Assert.Single(Playing("ButtonOff"));
        Host.Steps(40);
        GameObject rod = ((GameObject)Get(lever, "rod"));
        // After 40 steps the rod should lean 60 degrees from up; at 120 degrees per second, 0.8 s
        // is more than the half second that tilt takes from upright.
        Assert.Equal(60, Vector3.Angle(rod.transform.up, Vector3.up), 1);

        // The second press comes well after the 0.5 s useTime and turns both the lever and the
        // door back off, and the rod returns upright.
        Host.Steps(30);
        PressA();
        Assert.False(lever.isActive);
        Assert.False(door.isOpen);
        Host.Steps(40);
        Assert.Equal(0, Vector3.Angle(rod.transform.up, Vector3.up), 1);
    }

    [Fact]
    public void APortableObjectIsCarriedAndDropped()
    {
        PortableObject box = null;
        GameObject shelf = null;
        LevelObjects level = Level(l =>
        {
            shelf = Make("Shelf");
            box = Interactable<PortableObject>("Box", new Vector3(0, 1, 1));
            box.transform.SetParent(shelf.transform);
            // Gravity is off so the box stays in place until it is picked up.
            box.gameObject.AddComponent<Rigidbody>().useGravity = false;
        });
        Host.Step();
        PressA();
        // Picking up reparents the box to the player at local (0, 0.5, 0.5) and makes it
        // kinematic. Dropping returns it to its previous parent, the shelf, rather than to the
        // scene root.
        Assert.Same(level.Player.transform, box.transform.parent);
        Near(new Vector3(0, 0.5f, 0.5f), box.transform.localPosition);
        Assert.True(box.GetComponent<Rigidbody>().isKinematic);

        Host.Steps(30);
        PressA();
        Assert.Same(shelf.transform, box.transform.parent);
        Assert.False(box.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ThePillarCodeFiresItsTargetsOnce()
    {
        PuzzlePillar puzzle = null;
        Door door = null;
        Level(l =>
        {
            door = Door("Door");
            puzzle = Make("Puzzle").AddComponent<PuzzlePillar>();
            // The three pillars sit at x -1, 0 and 1, and each trigger covers the player, so one
            // press turns all of them together.
            for (int i = 0; i < 3; i++)
            {
                SinglePillar pillar = Interactable<SinglePillar>("Pillar" + i, new Vector3(i - 1, 1, 1), 0);
                pillar.transform.SetParent(puzzle.transform);
                pillar.body = Make("Body", pillar.transform);
                puzzle.pillars[i] = pillar;
            }
            puzzle.code = new[] { 3, 3, 3 };
            Set(puzzle, "interactableObjects", new System.Collections.Generic.List<GameObject> { door.gameObject });
        });
        Host.Step();
        PressA();
        Assert.All(puzzle.pillars, p => Assert.True(p.isRotating));
        Assert.Single(Playing("Rock Slide"));
        Host.Steps(80);
        // After the first turn, every number has gone from 1 to 2 and the body yaw is 240 degrees;
        // the code 3,3,3 is not matched yet.
        Assert.All(puzzle.pillars, p => Assert.Equal(2, p.currentNumber));
        Assert.Equal(240, puzzle.pillars[0].body.transform.eulerAngles.y, 1);
        Assert.False(puzzle.isCompleted);

        // The second turn reaches 3,3,3, which completes the puzzle and opens the door. A third
        // press after completion leaves the numbers at 3 and the door open, so the targets fire
        // only once.
        PressA();
        Host.Steps(80);
        Assert.True(puzzle.isCompleted);
        Assert.True(door.isOpen);
        PressA();
        Host.Steps(80);
        Assert.All(puzzle.pillars, p => Assert.Equal(3, p.currentNumber));
        Assert.True(door.isOpen);
    }

    [Fact]
    public void ThreeTurnsBringAPillarBackToOne()
    {
        SinglePillar pillar = null;
        Level(l =>
        {
            PuzzlePillar puzzle = Make("Puzzle").AddComponent<PuzzlePillar>();
            pillar = Interactable<SinglePillar>("Pillar", new Vector3(0, 1, 1), 0);
            pillar.transform.SetParent(puzzle.transform);
            pillar.body = Make("Body", pillar.transform);
            // The same pillar fills all three slots. Three turns of 80 steps each take its number
            // from 1 through 2 and 3 back to 1, and its body back to facing forward.
            puzzle.pillars = new[] { pillar, pillar, pillar };
        });
        Host.Step();
        for (int i = 0; i < 3; i++)
        {
            PressA();
            Host.Steps(80);
        }
        Assert.Equal(1, pillar.currentNumber);
        Assert.Equal(0, Vector3.Angle(pillar.body.transform.forward, Vector3.forward), 1);
    }

    [Fact]
    public void ChessPiecesSlideAwayFromThePlayerAndAreMirrored()
    {
        ChessPuzzle puzzle = null;
        LevelObjects level = Level(l =>
        {
            puzzle = Make("Chess").AddComponent<ChessPuzzle>();
            puzzle.transform.position = new Vector3(-1, 0, 2);
            puzzle.ScaledChess = Make("ScaledChess");
            puzzle.chessPieces = new System.Collections.Generic.List<GameObject>();
        });
        // These setup calls run after Level, outside the callback, so the grid is built on the
        // placed puzzle. The second AddChessPiece(1,2) hits an occupied cell and adds nothing,
        // which leaves two pieces.
        puzzle.SetGridSize();
        puzzle.SetCasePosition();
        // Cells (1,0), (1,1) and (1,2) map to grid indices 3, 4 and 5, that is, x * 3 + y.
        puzzle.AddChessPiece(1, 0);
        puzzle.AddChessPiece(1, 2);
        puzzle.AddChessPiece(1, 2);
        Assert.Equal(2, puzzle.chessPieces.Count);
        ChessPiece piece = puzzle.chessPieces[0].GetComponent<ChessPiece>();
        // Standing at z 0.8, in front of the piece at (1,0), the player pushes it one cell away
        // along +z. Both the piece and its scaled mirror then sit at local (1, 0, 1), so cell
        // (x,y) sits at local (x, 0, y).
        level.Player.transform.position = new Vector3(0, 0, 0.8f);
        Host.Steps(3);

        PressA();
        Host.Steps(10);
        Assert.Equal((1, 1), (piece.x, piece.y));
        Near(new Vector3(1, 0, 1), piece.transform.localPosition);
        Near(new Vector3(1, 0, 1), piece.scaledPiece.transform.localPosition);
        Assert.False(puzzle.grid[3].isOccupied);
        Assert.True(puzzle.grid[4].isOccupied);

        // The cell beyond is taken, so the piece stays.
        level.Player.transform.position = new Vector3(0, 0, 1.8f);
        Host.Steps(3);
        PressA();
        Host.Steps(10);
        Assert.Equal((1, 1), (piece.x, piece.y));

        // Removing the blocker at (1,2) frees index 5, so the next push moves the piece there; a
        // further push leaves it at (1,2).
        puzzle.RemoveChessPiece(1, 2);
        Assert.Single(puzzle.chessPieces);
        Assert.False(puzzle.grid[5].isOccupied);
        PressA();
        Host.Steps(10);
        Assert.Equal((1, 2), (piece.x, piece.y));
        PressA();
        Host.Steps(10);
        Assert.Equal((1, 2), (piece.x, piece.y));
    }

    [Fact]
    public void ADoorTogglesAndSlides()
    {
        Door door = null, squash = null;
        Level(l =>
        {
            door = Door("Door");
            squash = Door("Squash", scale: true);
        });
        Host.Step();
        GameObject visual = (GameObject)Get(door, "visual");
        // Interact and Switch both start a door opening. After 30 steps the sliding visual is at
        // the open marker (5,3,5) and the scaled door's y scale is 0; a second Interact slides the
        // visual back to (5,0,5).
        door.Interact();
        squash.Switch();
        Assert.Single(Playing("MetalDoor"));
        Host.Steps(30);
        Near(new Vector3(5, 3, 5), visual.transform.position);
        Assert.Equal(0, squash.transform.localScale.y, 3);
        door.Interact();
        Host.Steps(30);
        Near(new Vector3(5, 0, 5), visual.transform.position);
    }

    [Fact]
    public void ATimedDoorOpensForItsTimeWithClockSounds()
    {
        Door door = null;
        Level(l => door = Door("Door", timed: true));
        Host.Step();
        Image clock = (Image)Get(door, "timerFeedback");
        // A second Interact while the timed door is open leaves it open with its clock running.
        door.Interact();
        door.Interact();
        Assert.True(door.isOpen);
        Assert.True(clock.enabled);
        Assert.Single(Playing("Clock(slow)"));
        Assert.Single(Playing("Clock(begin)"));
        // With openTime 3, the door is still open at 110 steps (about 2.2 s), with the clock
        // changed from slow to fast ticking. By 155 steps (about 3.1 s) it has closed, the clock
        // image is hidden and the end sound plays.
        Host.Steps(110);
        Assert.True(door.isOpen);
        Assert.Empty(Playing("Clock(slow)"));
        Assert.Single(Playing("Clock(fast)"));
        Host.Steps(45);
        Assert.False(door.isOpen);
        Assert.False(clock.enabled);
        Assert.Empty(Playing("Clock(fast)"));
        Assert.Single(Playing("Clock(end)"));
    }

    [Fact]
    public void TheCyclerKeepsOneObjectActiveAndFades()
    {
        ObjectActivator cycler = null;
        GameObject[] objects = null;
        Level(l =>
        {
            objects = Enumerable.Range(0, 3).Select(i => Make("Platform" + i, null, typeof(MeshRenderer))).ToArray();
            foreach (GameObject o in objects) o.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Platform") };
            cycler = Make("Cycler").AddComponent<ObjectActivator>();
            Set(cycler, "objects", objects.ToList());
            // Only index 1 starts active. Interact and Switch each advance to the next object and
            // wrap from the last back to index 0.
            Set(cycler, "firstObjectActivatedId", 1);
            Set(cycler, "timer", 2f);
            Set(cycler, "fadeTime", 1f);
            cycler.isFading = true;
        });
        bool[] Active() => objects.Select(o => o.activeSelf).ToArray();
        Assert.Equal(new[] { false, true, false }, Active());
        cycler.Interact();
        Assert.Equal(new[] { false, false, true }, Active());
        ((ISwitchable)cycler).Switch();
        Assert.Equal(new[] { true, false, false }, Active());

        // Without isAutomated, 150 steps (3 s) change nothing. Once automated, object 0's alpha is
        // partly faded 75 steps in, and 105 steps in, past the 2 s timer, object 1 is active at
        // full alpha.
        Host.Steps(150);
        Assert.Equal(new[] { true, false, false }, Active());
        cycler.isAutomated = true;
        Host.Steps(75);
        Assert.InRange(objects[0].GetComponent<Renderer>().material.GetColor("_BaseColor").a, 0.1f, 0.99f);
        Host.Steps(30);
        Assert.Equal(new[] { false, true, false }, Active());
        Assert.Equal(1, objects[1].GetComponent<Renderer>().material.GetColor("_BaseColor").a);
    }
}
