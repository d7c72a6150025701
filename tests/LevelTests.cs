/*
 * Runs whole levels through the test host and checks what surrounds the gameplay: input-device
 * detection and the hints it swaps, cursor visibility, restarting, gem pickup and counters, the
 * win sequence with its saves and scene changes, the recap panel, and pausing. Each test starts
 * from Level, which returns a LevelObjects bundle, and then steps frames, presses keys or moves
 * gems onto the player to trigger pickups. Saves are read back through the SaveManager from
 * Toolbox, and EditSave changes the save before a level loads so that earlier progress can be set
 * up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class InputDeviceTests : EngineTest
{
    [Fact]
    public void HintsAndPromptFollowTheDeviceCheckedEvery50Frames()
    {
        GameObject pad = null, mouse = null;
        ButtonObject button = null;
        Level(l =>
        {
            HUD hud = Make("HUD").AddComponent<HUD>();
            Set(hud, "InputsController", pad = Make("PadHints"));
            Set(hud, "InputsMouse", mouse = Make("MouseHints"));
            button = Make("Button", null, typeof(BoxCollider)).AddComponent<ButtonObject>();
            Set(button, "visual", Make("Visual", button.transform));
        });
        // The starting device is the keyboard, so the mouse hints show and the button's prompt
        // uses the keyboard sprite.
        ControllerManager device = Toolbox.Get<ControllerManager>();
        Assert.Equal(ControllerManager.ControllerType.Keyboard, device.controllerType);
        Assert.True(mouse.activeSelf);
        Assert.False(pad.activeSelf);
        Image prompt = ((GameObject)Get(button, "UICanvas")).GetComponentInChildren<Image>();
        Assert.Equal("E_Keyboard_Key", prompt.overrideSprite.name);

        // After a pad name appears, the device must switch within 50 steps. The loop stops at 100
        // so that a missing switch fails the InRange check instead of hanging.
        Host.Joysticks("Pad");
        int frames = 0;
        while (device.controllerType == ControllerManager.ControllerType.Keyboard && frames < 100) { Host.Step(); frames++; }
        Assert.InRange(frames, 1, 50);
        Assert.Equal("A_Joystick_Button", prompt.overrideSprite.name);
        // The hints are checked one step after the device switch, by which time the pad hints show
        // and the mouse hints are hidden.
        Host.Step();
        Assert.True(pad.activeSelf);
        Assert.False(mouse.activeSelf);

        // An unplugged pad leaves an empty name in the first slot.
        Host.Joysticks("");
        // Fifty steps cover a full polling interval, so the device falls back to keyboard and the
        // prompt to its keyboard sprite.
        Host.Steps(50);
        Assert.Equal(ControllerManager.ControllerType.Keyboard, device.controllerType);
        Assert.Equal("E_Keyboard_Key", prompt.overrideSprite.name);
    }
}

public class CursorTests : EngineTest
{
    [Fact]
    public void OutsideALevelTheMouseShowsItAndAxesHideIt()
    {
        // Only the MouseManager is fetched here, with no level loaded.
        Toolbox.Get<MouseManager>();
        Host.Step();
        // Axis input hides the cursor, a mouse move shows it again, and it stays shown on the next
        // step while the mouse is still.
        Host.Axis("Horizontal", 1);
        Host.Step();
        Assert.False(Cursor.visible);
        Host.Axis("Horizontal", 0);
        Host.MousePosition(new Vector3(10, 20, 0));
        Host.Step();
        Assert.True(Cursor.visible);
        Host.Step();
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void InALevelItIsHiddenUnlessThePauseMenuIsUp()
    {
        Level();
        Host.MousePosition(new Vector3(10, 20, 0));
        Host.Step();
        Assert.False(Cursor.visible);
        // Adding a canvas with FindCameraStartMenu, as the pause menu has, is what brings the
        // cursor back inside a level.
        Make("PauseCanvas", null, typeof(Canvas)).AddComponent<FindCameraStartMenu>();
        Host.Step();
        Assert.True(Cursor.visible);
    }
}

public class LevelRunTests : EngineTest
{
    [Fact]
    public void MusicTimerAndRestartByR()
    {
        LevelObjects level = Level();
        LevelManager first = level.Manager;
        Assert.Single(Playing("odyssey"));
        Assert.Equal("Musics", Playing("odyssey")[0].outputAudioMixerGroup.name);
        // Fifty steps put the level timer near 1 s, which ties each step to about 0.02 s.
        Host.Steps(50);
        Assert.InRange(first.timerRecord, 0.9f, 1.1f);

        // R starts the transition. Thirty steps later the first LevelManager is destroyed (a
        // destroyed Unity object compares as false), a fresh one runs the same scene, and the
        // music plays only once.
        Press(KeyCode.R);
        Assert.True(level.Transition.isActive);
        Host.Steps(30);
        Assert.False(first);
        Assert.NotSame(first, level.Manager);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Single(Playing("odyssey"));
    }

    [Fact]
    public void TheRestartButtonAndDeathReload()
    {
        LevelObjects level = Level();
        LevelManager first = level.Manager;
        Make("RestartButton").AddComponent<RestartLevel>().RestartButton();
        Host.Steps(30);
        Assert.False(first);

        // Death waits 2 s before the fade.
        LevelManager second = level.Manager;
        level.Player.Die();
        // 95 steps is 1.9 s, still inside the wait, so the manager survives; 40 more steps cover
        // the fade and reload.
        Host.Steps(95);
        Assert.True(second);
        Host.Steps(40);
        Assert.False(second);
    }

    [Fact]
    public void MediumGemsTakenBeforeShowAsHolograms()
    {
        // The saved gem array marks medium gem 1 as taken. On load, its visual shows the Hologram
        // material, its UI3D slot is active, and the manager's count starts from the save.
        EditSave(d => d.worlds[0].levels[0].gems = new[] { 0, 1, 0 });

        LevelObjects level = Level();
        string[] Materials(int i) => level.Medium[i].visual.GetComponent<Renderer>().sharedMaterials.Select(m => m.name).ToArray();
        Assert.Equal(new[] { "Hologram" }, Materials(1));
        Assert.Equal(new[] { "Gem" }, Materials(0));
        Assert.True(level.UI3D.mediumGem[1].activeSelf);
        Assert.False(level.UI3D.mediumGem[0].activeSelf);
        Assert.Equal(new[] { 0, 1, 0 }, level.Manager.mediumGemCount);
    }

    [Fact]
    public void SaveKeysWorkOnlyOnSlotsOtherThanZero()
    {
        LevelObjects level = Level();
        SaveManager saves = Toolbox.Get<SaveManager>();
        // Slot 0 is compared as raw file text, so F5 and F3 must leave save0.json exactly as it
        // was.
        string slot0 = System.IO.File.ReadAllText(Application.streamingAssetsPath + "/Saves/save0.json");
        Press(KeyCode.F5);
        Press(KeyCode.F3);
        Assert.Equal(slot0, System.IO.File.ReadAllText(Application.streamingAssetsPath + "/Saves/save0.json"));

        // On slot 2, F5 marks the first level finished and F3 clears it. After these keys the
        // slot's name reads doragonne rather than the Ada it was created with, and F4 puts
        // doragonne back over an in-memory edit.
        saves.CreateSave(2, "Ada");
        saves.currentSave = 2;
        Press(KeyCode.F5);
        Assert.True(saves.GetSave(2).worlds[0].levels[0].isFinished);
        Press(KeyCode.F3);
        Assert.False(saves.GetSave(2).worlds[0].levels[0].isFinished);
        Assert.Equal("doragonne", saves.GetSave(2).name);
        saves.currentSaveData.name = "edited";
        Press(KeyCode.F4);
        Assert.Equal("doragonne", saves.currentSaveData.name);
    }
}

public class GemTests : EngineTest
{
    [Fact]
    public void SmallGemsFlyToTheCounter()
    {
        LevelObjects level = Level(l =>
        {
            // Seven small gems at (0,1,0), within the player's reach, are all taken in the first
            // step, with one LittleGem sound and a single Flare that has no parent.
            for (int i = 0; i < 7; i++) GemObject("SmallGem" + i, Gem.Type.SMALL, null, new Vector3(0, 1, 0));
        });
        Host.Step();
        Assert.Empty(Object.FindObjectsOfType<Gem>().Where(g => g.type == Gem.Type.SMALL && g.enabled));
        Assert.Single(Playing("LittleGem"));
        GameObject flare = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(g => g.name == "Flare(Clone)");
        Assert.Null(flare.transform.parent);
        // Each gem becomes a LittleGemTranslate under UI3D. The text stays 000 until they arrive
        // and reads 007 within 12 steps, and the flare is destroyed within 100 more.
        Assert.Equal(7, level.UI3D.GetComponentsInChildren<LittleGemTranslate>().Length);
        Assert.Equal("000", level.GemText.text);

        Host.Steps(12);
        Assert.Equal("007", level.GemText.text);
        Assert.Empty(level.UI3D.GetComponentsInChildren<LittleGemTranslate>());
        Host.Steps(100);
        Assert.False(flare);
    }

    [Fact]
    public void CounterPadsToThreeDigits()
    {
        LevelObjects level = Level();
        // The counter is zero-padded to three digits: 42 shows as 042, and adding 100 gives 142.
        level.Manager.AddLittleGem(42);
        Host.Step();
        Assert.Equal("042", level.GemText.text);
        level.Manager.AddLittleGem(100);
        Host.Step();
        Assert.Equal("142", level.GemText.text);
    }

    [Fact]
    public void MediumGemsAreNumberedAndRecorded()
    {
        LevelObjects level = Level();
        Assert.Equal(new[] { 0, 1, 2 }, level.Medium.Select(g => g.id).OrderBy(i => i));
        Gem second = level.Medium.First(g => g.id == 1);
        // Moving gem 1 one unit above the player collects it on the next step. Only index 1 of
        // mediumGemCount is set, and the level is not won.
        second.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        Assert.False(second);
        Assert.Equal(new[] { 0, 1, 0 }, level.Manager.mediumGemCount);
        Assert.True(level.UI3D.mediumGem[1].activeSelf);
        Assert.Single(Playing("MediumGem"));
        Assert.False(level.Manager.isLevelWinned);
    }
}

public class WinTests : EngineTest
{
    /// <summary>
    /// Waits the given number of seconds at 0.02 s a step, then moves the big gem onto the player;
    /// 5 seconds becomes 250 steps.
    /// </summary>
    static void TakeBigGem(LevelObjects level, float seconds)
    {
        Host.Steps((int)(seconds / 0.02f));
        level.Big.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
    }

    [Fact]
    public void WinningCelebratesSavesAndOpensTheNextLevel()
    {
        LevelObjects level = Level();
        TakeBigGem(level, 5);
        Assert.True(level.Manager.isLevelWinned);
        Assert.True(level.Player.GetComponentInChildren<Animator>().GetBool("isCelebrating"));
        Assert.Single(Playing("winMusic(vicious)"));
        Assert.Empty(Playing("odyssey"));
        Assert.True(level.Win.canvasWin.activeSelf);
        Assert.True(level.Win.thereIsNewRecord);
        // objects[4] holds the time text, in mm:ss below an hour, so about 5 s reads 00:05.
        Assert.Equal("Time 00:05", level.Win.objects[4].GetComponent<Text>().text);
        SaveManager.SaveData saved = Toolbox.Get<SaveManager>().GetSave(0);
        // The win writes to slot 0: the first level is marked finished, its record is about 5 s,
        // and the second level is unlocked.
        Assert.True(saved.worlds[0].levels[0].isFinished);
        Assert.InRange(saved.worlds[0].levels[0].timerRecord, 4.9f, 5.1f);
        Assert.False(saved.worlds[0].levels[1].isLocked);

        // The record timer stops once Continue is clicked; the fade then leads to the level choice.
        level.UI.Continue();
        Host.Step();
        // The record is read one step after Continue and must not change over 80 more steps. At
        // that point the scene is still Level1, and it becomes LevelChoiceMenu 30 steps later.
        float record = level.Manager.timerRecord;
        Host.Steps(80);
        Assert.Equal(record, level.Manager.timerRecord);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Host.Steps(30);
        Assert.Equal("LevelChoiceMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HoursShowFromOneHourAndASlowerRunIsNoRecord()
    {
        LevelObjects level = Level();
        // The first run saves a record near 1 s. The second starts at 3719.7 s, which is 1 h 1 min
        // 59.7 s, so it reads 01:01:59 with the fraction dropped and is not a new record.
        TakeBigGem(level, 1);
        Host.Steps(10);
        level.UI.Continue();
        Host.Steps(120);
        level = Level();
        level.Manager.timerRecord = 3719.7f;
        TakeBigGem(level, 0);
        Assert.False(level.Win.thereIsNewRecord);
        Assert.Equal("Time 01:01:59", level.Win.objects[4].GetComponent<Text>().text);
    }

    [Fact]
    public void TheLastLevelsFirstClearGoesToTheOutro()
    {
        LevelObjects level = Level(l => l.Manager.IsLastLevel = true);
        // SetLevelId(1,6) points the saves at world 1, level 6, whose finished flag the first
        // clear sets.
        Toolbox.Get<SaveManager>().SetLevelId(1, 6);
        TakeBigGem(level, 1);
        Assert.True(Toolbox.Get<SaveManager>().GetSave(0).worlds[1].levels[6].isFinished);
        level.UI.Continue();
        Host.Steps(120);
        Assert.Equal("Outro", SceneManager.GetActiveScene().name);

        // The flag was set in memory only; the end credits write it.
        level = Level(l => l.Manager.IsLastLevel = true);
        TakeBigGem(level, 1);
        level.UI.Continue();
        Host.Steps(120);
        Assert.Equal("Outro", SceneManager.GetActiveScene().name);

        // Once UnlockSpeedrun has run, finishing the last level leads to LevelChoiceMenu instead
        // of the Outro.
        Toolbox.Get<SaveManager>().UnlockSpeedrun();
        level = Level(l => l.Manager.IsLastLevel = true);
        TakeBigGem(level, 1);
        level.UI.Continue();
        Host.Steps(120);
        Assert.Equal("LevelChoiceMenu", SceneManager.GetActiveScene().name);
    }
}

public class WinRecapTests : EngineTest
{
    [Fact]
    public void PanelGemsSoundsRecordAndLastObject()
    {
        LevelObjects level = Level();
        // Taking all medium gems and the big gem in one step wins the level while every recap
        // object is still hidden.
        foreach (Gem gem in level.Medium.Append(level.Big)) gem.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        Assert.True(level.Manager.isLevelWinned);
        Assert.All(level.Win.objects, o => Assert.False(o.activeSelf));

        // Each StepUntil waits from where the previous one stopped and must return true, so these
        // checks follow the recap in order: screenAppear ends, object 0 shows, RecapGems1 and
        // RecapGems2 play, object 4 shows with RecapGems4, and object 6 comes last.
        Assert.True(StepUntil(() => !level.Win.screenAppear.enabled));
        Assert.True(StepUntil(() => level.Win.objects[0].activeSelf));
        Assert.True(StepUntil(() => Playing("RecapGems1").Any()));
        Assert.True(StepUntil(() => Playing("RecapGems2").Any()));
        Near(new Vector3(-1, 1.5f, 0), level.Win.objects[1].transform.position);
        Assert.True(StepUntil(() => level.Win.objects[4].activeSelf));
        Assert.Single(Playing("RecapGems4"));
        Assert.True(StepUntil(() => level.Win.objects[6].activeSelf));
        Assert.All(level.Win.objects, o => Assert.True(o.activeSelf));
    }

    [Fact]
    public void MissingGemsAndNoRecordAreSkipped()
    {
        // A saved record of 0.01 s cannot be beaten, so this win is not a new record.
        EditSave(d => d.worlds[0].levels[0].timerRecord = 0.01f);
        LevelObjects level = Level();
        level.Big.transform.position = level.Player.transform.position + Vector3.up;
        Host.Step();
        Assert.False(level.Win.thereIsNewRecord);
        bool anyGemSound = false;
        // The condition stops at the first gem sound or at object 6, and anyGemSound keeps any
        // sound seen, so a sound before object 6 fails the checks below. With no medium gems and
        // no record, objects 4 and 6 show, object 5 does not, and no gem sound plays.
        StepUntil(() => (anyGemSound |= Playing("RecapGems1").Any() || Playing("RecapGems4").Any()) || level.Win.objects[6].activeSelf);
        Assert.True(level.Win.objects[6].activeSelf);
        Assert.True(level.Win.objects[4].activeSelf);
        Assert.False(level.Win.objects[5].activeSelf);
        Assert.False(anyGemSound);
    }
}

public class PauseTests : EngineTest
{
    static StartMenu menu;

    /// <summary>
    /// Builds a level with a StartMenu whose startMenu is a PauseMenu canvas asset carrying
    /// FindCameraStartMenu, so an open menu can be found through that component.
    /// </summary>
    static LevelObjects PausableLevel() => Level(l =>
    {
        menu = Make("StartMenu").AddComponent<StartMenu>();
        menu.startMenu = Host.Asset(Make("PauseMenu", null, typeof(Canvas)));
        menu.startMenu.AddComponent<FindCameraStartMenu>();
    });

    [Fact]
    public void CancelOpensAndFreezesButtonBOrCancelCloses()
    {
        PausableLevel();
        // Cancel creates exactly one menu instance, freezes time and gives its canvas the main
        // camera. ButtonB removes it and restores the time scale, and a second Cancel closes a
        // menu that the first one opened.
        Press("Cancel");
        Assert.Single(Object.FindObjectsOfType<FindCameraStartMenu>());
        Assert.Equal(0, Time.timeScale);
        Assert.Same(Camera.main, Object.FindObjectOfType<FindCameraStartMenu>().GetComponent<Canvas>().worldCamera);
        Press("ButtonB");
        Assert.Empty(Object.FindObjectsOfType<FindCameraStartMenu>());
        Assert.Equal(1, Time.timeScale);
        Press("Cancel");
        Press("Cancel");
        Assert.Empty(Object.FindObjectsOfType<FindCameraStartMenu>());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void NotWhenDeadOrWon()
    {
        LevelObjects level = PausableLevel();
        // After Die, and again after LevelWinned, Cancel opens no menu and time keeps running.
        level.Player.Die();
        Press("Cancel");
        Assert.Empty(Object.FindObjectsOfType<FindCameraStartMenu>());

        level = PausableLevel();
        level.Manager.LevelWinned();
        Press("Cancel");
        Assert.Empty(Object.FindObjectsOfType<FindCameraStartMenu>());
        Assert.Equal(1, Time.timeScale);
    }
}
