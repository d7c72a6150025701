/*
 * Play-mode tests for the level-choice menus and the speedrun mode, each building a minimal scene
 * by hand inside Host.Load and then stepping frames and feeding input through Host. SelectionTests
 * builds a world picker and two rings of seven planets with LevelChoice, drives them with Push,
 * and reads the hologram texts through WorldText and PlanetText; its fields are filled only once
 * LevelChoice's scene builder has run. SpeedrunTests builds split tables, record holograms and
 * menu buttons the same way, assigning component fields by name with Set, and checks timing,
 * saving and scene changes against SpeedrunManager and SaveManager. Save state is always prepared
 * before the scene it affects is loaded, through EditSave, SaveManager calls or the speedrun JSON
 * file.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SelectionTests : EngineTest
{
    /// <summary>
    /// The picker component, kept so tests can toggle or inspect its GameObject after the scene has
    /// loaded.
    /// </summary>
    WorldSelectionController selection;
    /// <summary>
    /// One ring per world, indexed like selection.worldsObject, so rings[0] belongs to World0.
    /// </summary>
    PlanetsController[] rings = new PlanetsController[2];
    /// <summary>
    /// worldTexts holds seven Text lines for the world hologram and planetTexts four for the planet
    /// hologram; both rings write into the same planetTexts.
    /// </summary>
    GameObject hologram, worldTexts, planetTexts;

    static GameObject Panel(string name)
    {
        // Builds a hologram panel that starts inactive, so the tests can tell when the controllers
        // switch it on.
        GameObject panel = Make(name, null, typeof(RectTransform), typeof(Image));
        ScreenAppear appear = panel.AddComponent<ScreenAppear>();
        appear.scale = Vector3.one;
        appear.speedAppear = 0.5f;
        // The appear target is a separate root RectTransform, not a child of the panel.
        appear.targetPos = (RectTransform)Make(name + "Target", null, typeof(RectTransform)).transform;
        ScreenDisappear disappear = panel.AddComponent<ScreenDisappear>();
        disappear.image = panel;
        // The disappear component starts disabled and points back at its own panel.
        disappear.enabled = false;
        panel.SetActive(false);
        return panel;
    }


    static GameObject Arrows()
    {
        // An arrow pair with Right and Left image children, hidden at start like the panels.
        GameObject arrows = Make("Arrows");
        Make("Right", arrows.transform, typeof(Image));
        Make("Left", arrows.transform, typeof(Image));
        arrows.SetActive(false);
        return arrows;
    }

    /// <summary>The level choice scene: the world picker and a ring of seven planets per world.</summary>
    void LevelChoice()
    {
        // Lists the scenes that may be loaded by name, so launching a planet can reach Level1.
        Host.BuildScenes = new[] { "LevelChoiceMenu", "Level1", "Level2" };
        Host.Load("LevelChoiceMenu", () =>
        {
            MainCamera();
            Make("EventSystem").AddComponent<EventSystem>();
            GameObject picker = Make("WorldSelection");
            picker.AddComponent<CinemachineVirtualCamera>();
            selection = picker.AddComponent<WorldSelectionController>();
            selection.HologramScreenWorld = hologram = Panel("WorldHologram");
            selection.screenText = worldTexts = Texts("WorldText", 7);
            selection.Arrows = Arrows();
            selection.worldsObject = new GameObject[2];
            planetTexts = Texts("PlanetText", 4);
            // Three gem images under the second planet text line; the finished-planet test reads
            // their alpha in child order.
            for (int i = 0; i < 3; i++) Make("Gem" + i, planetTexts.transform.GetChild(1), typeof(RawImage));
            for (int w = 0; w < 2; w++)
            {
                // Each world root is stored both in the picker's worldsObject array and as the
                // parent of its ring.
                GameObject world = selection.worldsObject[w] = Make("World" + w);
                // Worlds sit 100 units apart on x, so World1 starts at x = 100.
                world.transform.position = new Vector3(100 * w, 0, 0);
                // The world camera is made first, so it is child 0 of the world, and starts
                // inactive; entering a world is expected to activate it.
                Make("WorldCam", world.transform, typeof(CinemachineVirtualCamera)).SetActive(false);
                PlanetsController ring = rings[w] = Make("Ring", world.transform).AddComponent<PlanetsController>();
                // Every ring gets its own seven planet assets; the ring spawns them as its
                // children, which the ring test counts.
                ring.LevelsPrefabs = Enumerable.Range(0, 7).Select(i =>
                {
                    GameObject planet = Host.Asset(Make("Planet" + i, null, typeof(MeshRenderer)));
                    // Material "Planet" marks an open planet; locked ones are expected to show
                    // matLockedLevels, named "Locked".
                    planet.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Planet") };
                    // The level name feeds the planet title, so planet 0 reads "1 - Planet 0".
                    planet.AddComponent<LevelData>().lvlName = "Planet " + i;
                    return planet;
                }).ToArray();
                ring.matLockedLevels = new Material("Locked");
                ring.HologramScreen = Panel("PlanetHologram" + w);
                ring.Arrows = Arrows();
                ring.screenTexts = planetTexts;
                // The ring holds the picker object, which the ButtonB test expects to be
                // re-activated when leaving the ring.
                ring.WorldSelectionCam = picker;
            }
        });
    }

    /// <summary>Input held one frame, after the 0.3 s navigation cooldown.</summary>
    void Push(string axis, float value)
    {
        // Waits out the cooldown before each press, so back-to-back Push calls each count as a
        // separate move.
        Host.Steps(16);
        Host.Axis(axis, value);
        Host.Step();
        // Releasing the axis on the next frame makes the press last exactly one step.
        Host.Axis(axis, 0);
        Host.Step();
    }

    /// <summary>
    /// Child i of the text root is line i of the hologram; the text is read at call time, not
    /// cached.
    /// </summary>
    string WorldText(int i) => worldTexts.transform.GetChild(i).GetComponent<Text>().text;
    string PlanetText(int i) => planetTexts.transform.GetChild(i).GetComponent<Text>().text;

    [Fact]
    public void WorldsAreSummedUpAndOnlyAnOpenOneIsSelected()
    {
        LevelChoice();
        Host.Steps(30);
        Assert.True(hologram.activeSelf);
        // Right after loading, world 1 is summed up: 7 planets and 21 gems, three gem images for
        // each of the seven planets, none of them done in a fresh save.
        Assert.Equal("World - 1", WorldText(0));
        Assert.Equal("Planet explored : 0/7", WorldText(1));
        Assert.Equal("Gems collected : 0/21", WorldText(2));
        Assert.Single(Playing("man-down"));

        Push("Horizontal", 1);
        Assert.Equal("World - 2", WorldText(0));
        // World 2 has no progress, so its second line begins with "Locked" instead of a count.
        Assert.StartsWith("Locked", WorldText(1));
        Push("ButtonA", 1);
        // Confirming a locked world only plays the disabled sound and leaves the picker active.
        Assert.Single(Playing("disabledButton"));
        Assert.True(selection.gameObject.activeSelf);

        Push("Horizontal", -1);
        // Worlds do not wrap: from World 2, left goes to World 1 and a second left stays there, so
        // the index is clamped at 0.
        Push("Horizontal", -1);
        Assert.Equal("World - 1", WorldText(0));
        Push("Submit", 1);
        // Submit on an open world hides the picker and hands input to that world's ring only.
        Assert.False(selection.gameObject.activeSelf);
        Assert.True(rings[0].isControllerEnabled);
        Assert.False(rings[1].isControllerEnabled);
        Assert.True(selection.worldsObject[0].transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void TheRingWrapsShowsItsPlanetsAndLaunchesAnOpenLevel()
    {
        LevelChoice();
        // The ring is enabled by hand here, skipping the picker, so only the ring's own behaviour
        // is tested.
        rings[0].isControllerEnabled = true;
        Assert.Equal(7, rings[0].transform.childCount);
        Assert.Equal("Planet", rings[0].transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.name);
        // With an empty save only planet 0 is open; planets 1 to 6 carry the locked material.
        Assert.All(Enumerable.Range(1, 6), i => Assert.Equal("Locked", rings[0].transform.GetChild(i).GetComponent<Renderer>().sharedMaterial.name));
        Near(new Vector3(0, 0, -15), rings[0].transform.GetChild(0).position);

        // A few frames let the ring fill the planet hologram for the middle planet.
        Host.Steps(5);
        Assert.True(rings[0].HologramScreen.activeSelf);
        Assert.Equal("1 - Planet 0", PlanetText(0));
        Assert.Equal("Unexplored", PlanetText(1));
        Assert.Equal("Record : none", PlanetText(2));

        Push("Horizontal", 1);
        // Extra frames let the ring finish turning before the index and texts are checked.
        Host.Steps(60);
        Assert.Equal(1, rings[0].currentMidButtonIndex);
        // Turning the ring also moves SaveManager.currentLevelId to the same index.
        Assert.Equal(1, Toolbox.Get<SaveManager>().currentLevelId);
        Assert.Equal("Locked", PlanetText(0));
        Push("ButtonA", 1);
        Assert.Single(Playing("disabledButton"));

        Push("Horizontal", -1);
        Push("Horizontal", -1);
        // The ring wraps: from index 1, two lefts give 0 and then 6, the last of seven planets.
        Assert.Equal(6, rings[0].currentMidButtonIndex);
        // One right from 6 wraps back to planet 0, the open one, which then launches Level1.
        Push("Horizontal", 1);
        Host.Steps(60);
        Push("ButtonA", 1);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AFinishedPlanetShowsItsGemsAndRecordAndButtonBGoesBack()
    {
        // The save is edited and reloaded before the scene exists, so the ring reads the finished
        // level when it starts.
        EditSave(d =>
        {
            d.worlds[0].levels[0].isFinished = true;
            d.worlds[0].levels[0].gems = new[] { 1, 0, 1 };
            d.worlds[0].levels[0].timerRecord = 59.7f;
        });
        Toolbox.Get<SaveManager>().LoadSave(0);
        LevelChoice();
        // The picker is hidden so only the ring reacts to input, as after a real world choice.
        selection.gameObject.SetActive(false);
        rings[0].isControllerEnabled = true;
        Host.Steps(5);
        Assert.Equal("Gems collected :", PlanetText(1));
        // The record 59.7 s is shown as 00:00:59, so fractional seconds are cut, not rounded.
        Assert.Equal("Record : 00:00:59", PlanetText(2));
        // Gems {1, 0, 1} map to alphas {1, 0.5, 1}: collected gems are opaque, missing ones half
        // transparent.
        Assert.Equal(new[] { 1f, 0.5f, 1f }, planetTexts.transform.GetChild(1).GetComponentsInChildren<RawImage>().Select(r => r.color.a));
        Assert.False(planetTexts.transform.GetChild(3).gameObject.activeSelf);

        // ButtonB disables the ring and re-activates the picker, the reverse of the Submit path.
        Push("ButtonB", 1);
        Assert.False(rings[0].isControllerEnabled);
        Assert.True(selection.gameObject.activeSelf);
    }

    [Fact]
    public void BackFromALevelTheLastWorldAndPlanetAreOpen()
    {
        SaveManager saves = Toolbox.Get<SaveManager>();
        // Coming back from a level rather than the world menu, with world 0 planet 3 as the last
        // one played.
        saves.IsWorldChoiceMenu = false;
        saves.SetLevelId(0, 3);
        LevelChoice();
        Host.Step();
        // In that case the picker is skipped on the first frame and ring 0 opens on planet 3.
        Assert.False(selection.gameObject.activeSelf);
        Assert.True(rings[0].isControllerEnabled);
        Assert.Equal(3, rings[0].currentMidButtonIndex);
    }
}

public class SpeedrunTests : EngineTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Builds a split-table UI whose row prefab has title, improvement and score Text fields, plus
    /// a runs container and a total Text.
    /// </summary>
    static SpeedrunUI SplitTable()
    {
        SpeedrunUI ui = Make("SpeedrunUI").AddComponent<SpeedrunUI>();
        Set(ui, "runsFramework", Make("Runs"));
        GameObject row = Make("Row", null, typeof(RectTransform));
        RunUI run = row.AddComponent<RunUI>();
        foreach (string f in new[] { "title", "improvement", "score" }) Set(run, f, Make(f, row.transform, typeof(Text)).GetComponent<Text>());
        Set(ui, "runPrefab", Host.Asset(row));
        Set(ui, "totalScore", Make("Total", null, typeof(Text)).GetComponent<Text>());
        return ui;
    }

    [Fact]
    public void TheSpeedrunButtonOpensOnceUnlocked()
    {
        // The Story button sits under Speedrun in navigation, which is where selection goes while
        // Speedrun is locked.
        Button button = null, below = null;
        EventSystem events = null;
        Host.Load("GamemodeMenu", () =>
        {
            MainCamera();
            events = Make("EventSystem").AddComponent<EventSystem>();
            below = Make("Story", null, typeof(Button)).GetComponent<Button>();
            button = Make("Speedrun", null, typeof(Button)).GetComponent<Button>();
            button.navigation = new Navigation { selectOnDown = below };
            button.gameObject.AddComponent<SpeedrunButton>();
        });
        events.SetSelectedGameObject(button.gameObject);
        Host.Step();
        // With a fresh save the speedrun button is not interactable, selection moves down to Story
        // and the disabled sound plays once.
        Assert.False(button.interactable);
        Assert.Same(below.gameObject, events.currentSelectedGameObject);
        Assert.Single(Playing("disabledButton"));

        // Unlocking in the save and reselecting is enough; the button is expected to become
        // interactable and keep the selection.
        Toolbox.Get<SaveManager>().currentSaveData.isSpeedRunUnlocked = true;
        events.SetSelectedGameObject(button.gameObject);
        Host.Step();
        Assert.True(button.interactable);
        Assert.Same(button.gameObject, events.currentSelectedGameObject);
    }

    [Fact]
    public void ARunIsChosenOnceItsScreenIsFullSize()
    {
        Toolbox.AddManager<SpeedrunManager>();
        NavSpeedRun nav = null;
        GameObject any = null, hundred = null;
        Host.Load("SpeedrunMenu", () =>
        {
            MainCamera();
            Make("EventSystem").AddComponent<EventSystem>();
            nav = Make("Nav").AddComponent<NavSpeedRun>();
            Set(nav, "holoScreenAny", any = Make("Any"));
            Set(nav, "holoScreen100", hundred = Make("Hundred"));
        });
        Host.Steps(30);
        // After 30 frames the 100% screen is only about 0.8 scale, compared to one decimal, and
        // choosing that run is ignored.
        Assert.Equal(0.8f, hundred.transform.localScale.x, 1);
        nav.Load100PercentRun();
        Host.Step();
        Assert.Equal("SpeedrunMenu", Scene);

        // Once the screen is selected and given 40 frames to grow, the same call loads Level1 and
        // records the run type.
        EventSystem.current.SetSelectedGameObject(hundred);
        Host.Steps(40);
        nav.Load100PercentRun();
        Host.Step();
        Assert.Equal("Level1", Scene);
        Assert.Equal(SpeedrunManager.Type.HUNDRED_PERCENT, Toolbox.Get<SpeedrunManager>().type);
    }

    [Fact]
    public void LevelsAreTimedUnlessDeadOrInAnActionAndPOrContinueGoesOn()
    {
        Toolbox.AddManager<SpeedrunManager>();
        SpeedrunManager run = Toolbox.Get<SpeedrunManager>();
        SpeedrunUI table = null;
        LevelObjects level = Level(l => table = SplitTable());
        float[] timers = run.currentRun.runs[0].timers;
        Host.Steps(50);
        // After 50 frames the first level's timer is expected between 1 and 1.1 seconds, and the
        // row shows 00:01.
        Assert.InRange(timers[0], 1, 1.1f);
        Assert.Equal("00:01", ((Text)Get(Object.FindObjectsOfType<RunUI>()[0], "score")).text);
        // Switching the camera to the close-up state pauses the timer: 20 more frames leave it in
        // the same range.
        level.Cameras.ChangeAnimatorState((int)CameraKit.AnimatorState.CLOSE_UP);
        Host.Steps(20);
        Assert.InRange(timers[0], 1, 1.1f);

        level.UI.Continue();
        Host.Step();
        Assert.Equal("Level2", Scene);
        Assert.Equal(1, run.currentLevelID);
        // P skips straight to the next level, here Level2 to Level3.
        Press(KeyCode.P);
        Assert.Equal("Level3", Scene);
    }

    [Fact]
    public void InAHundredPercentRunTheBigGemKillsWhileMediumGemsAreLeft()
    {
        Toolbox.AddManager<SpeedrunManager>();
        Toolbox.Get<SpeedrunManager>().type = SpeedrunManager.Type.HUNDRED_PERCENT;
        Toolbox.Get<SpeedrunManager>().StartNewSpeedrun();
        LevelObjects level = Level(l => SplitTable());
        // Placing the big gem one unit above the player makes them touch on the next frame.
        level.Big.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        // In a 100% run, taking the big gem while medium gems remain kills the player instead of
        // winning the level.
        Assert.True(level.Player.isDead);
        Assert.False(level.Manager.isLevelWinned);
    }

    [Fact]
    public void AfterTheLastLevelTheRunIsKeptIfBetter()
    {
        Toolbox.AddManager<SpeedrunManager>();
        SpeedrunManager run = Toolbox.Get<SpeedrunManager>();
        string file = Application.streamingAssetsPath + "/Speedruns/save0.json";
        void Finish(float perLevel)
        {
            run.StartNewSpeedrun();
            // Level 13 is the last of 14, so PassToNextLevel ends the run and returns to the save
            // menu.
            run.currentLevelID = 13;
            for (int i = 0; i < 14; i++) run.currentRun.runs[0].timers[i] = perLevel;
            run.PassToNextLevel();
            Host.Step();
        }
        Finish(10);
        Assert.Equal("SaveChoiceMenu", Scene);
        SpeedrunManager.Speedruns saved = run.GetSave(0);
        // Fourteen levels at 10 s give 140; the other run category, never finished, keeps
        // float.MaxValue.
        Assert.Equal(140, saved.runs[0].totalTime);
        Assert.Equal(float.MaxValue, saved.runs[1].totalTime);
        string best = File.ReadAllText(file);
        Finish(11);
        // A slower run at 11 s per level (154) leaves the file byte-for-byte unchanged.
        Assert.Equal(best, File.ReadAllText(file));
        Finish(9);
        // A faster run at 9 s per level replaces it: 14 × 9 = 126.
        Assert.Equal(126, run.GetSave(0).runs[0].totalTime);
    }

    [Fact]
    public void TheSplitTableShowsCumulativeTimesAndImprovements()
    {
        Toolbox.AddManager<SpeedrunManager>();
        SpeedrunManager run = Toolbox.Get<SpeedrunManager>();
        run.currentRun.runs[0].timers[0] = 10;
        run.currentRun.runs[0].timers[1] = 20;
        // Level id 2 means levels 0 and 1 are done and row 2 is not yet played.
        run.currentLevelID = 2;
        run.previousRun.runs[0].timers[0] = 12;
        run.previousRun.runs[0].timers[1] = 15;
        SpeedrunUI table = null;
        Host.Load("SpeedrunRecap", () => table = SplitTable());
        Host.Step();
        RunUI[] rows = ((GameObject)Get(table, "runsFramework")).GetComponentsInChildren<RunUI>();
        string Cell(int row, string field) => ((Text)Get(rows[row], field)).text;
        Assert.Equal(14, rows.Length);
        // Improvements are per-level differences against the previous run: 10 − 12 gives -2.0 and
        // 20 − 15 gives +5.0, while scores add up, so row 1 shows 10 + 20 = 00:30.
        Assert.Equal(("Level 1", "00:10", "-2.0"), (Cell(0, "title"), Cell(0, "score"), Cell(0, "improvement")));
        Assert.Equal(("00:30", "+5.0"), (Cell(1, "score"), Cell(1, "improvement")));
        // A level not yet reached shows "-" and no improvement.
        Assert.Equal(("-", ""), (Cell(2, "score"), Cell(2, "improvement")));
        Near(new Vector3(5, 640, 0), rows[1].transform.localPosition);
        Assert.Equal("00:30.000", ((Text)Get(table, "totalScore")).text);
    }

    static UpdateTimersText Records(UpdateTimersText.HoloType type)
    {
        // A record hologram with seven time lines, a TotalTime object holding a Text child, and a
        // NoRecord object.
        UpdateTimersText records = Texts(type + "Records", 7).AddComponent<UpdateTimersText>();
        records.holoType = type;
        GameObject total = Make(type + "Total");
        Make("TotalText", total.transform, typeof(Text));
        Set(records, "TotalTime", total);
        Set(records, "NoRecord", Make(type + "NoRecord"));
        return records;
    }


    [Fact]
    public void RecordsShowWorldTimesAndTotalOrNoRecord()
    {
        // The stored speedrun file is rewritten before the scene loads, with 65.5 s on the first
        // level and 300 s in total.
        var runs = JsonUtility.FromJson<SpeedrunManager.Speedruns>(File.ReadAllText(Application.streamingAssetsPath + "/Speedruns/save0.json"));
        runs.runs[0].timers[0] = 65.5f;
        runs.runs[0].totalTime = 300;
        File.WriteAllText(Application.streamingAssetsPath + "/Speedruns/save0.json", JsonUtility.ToJson(runs, true));
        UpdateTimersText any = null, hundred = null;
        Host.Load("SpeedrunRecap", () =>
        {
            any = Records(UpdateTimersText.HoloType.Any);
            hundred = Records(UpdateTimersText.HoloType.Hundred);
        });
        Host.Step();
        // 65.5 s is shown as 01:05.500, while a level with no time shows dashes at half alpha.
        Assert.Equal("01:05.500", any.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("--.--.--", any.transform.GetChild(1).GetComponent<Text>().text);
        Assert.Equal(0.5f, any.transform.GetChild(1).GetComponent<Text>().color.a);
        Assert.Equal("05:00.000", ((GameObject)Get(any, "TotalTime")).GetComponentInChildren<Text>().text);
        // The 100% category has no finished run, so its total is hidden and NoRecord is shown
        // instead.
        Assert.False(((GameObject)Get(hundred, "TotalTime")).activeSelf);
        Assert.True(((GameObject)Get(hundred, "NoRecord")).activeSelf);
    }

    [Fact]
    public void StoryPlayAfterTheRecordsScreenIsNoSpeedrun()
    {
        // Gems {0, 1, 0} mean only the second medium gem was collected earlier, which the level
        // shows with the "Hologram" material.
        EditSave(d => d.worlds[0].levels[0].gems = new[] { 0, 1, 0 });
        Menus menus = null;
        Host.Load("SpeedrunRecap", () =>
        {
            MainCamera();
            menus = Make("@Menu").AddComponent<Menus>();
            Records(UpdateTimersText.HoloType.Any);
        });
        Host.Step();
        // The Loading scene's builder is registered here, so Menus.LoadScene can pass through it.
        Host.Scenes["Loading"] = () => Make("Loader").AddComponent<LoaderCallback>();
        menus.LoadScene("LevelChoiceMenu");
        Assert.True(StepUntil(() => Scene == "LevelChoiceMenu", 10));

        LevelObjects level = Level();
        Assert.Equal("Hologram", level.Medium[1].visual.GetComponent<Renderer>().sharedMaterials[0].name);
        level.Big.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        level.UI.Continue();
        // After the records screen, taking the big gem and continuing returns to the level-choice
        // menu rather than the next speedrun level.
        Assert.True(StepUntil(() => Scene == "LevelChoiceMenu", 200));
    }
}
