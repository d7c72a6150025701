/*
 * Checks the persistent service toolbox, the audio manager, save slots and level progress by
 * calling them directly and advancing the engine with Host.Step or Host.Steps between checks.
 * Every class derives from EngineTest and reaches managers through Toolbox.Get. Sound checks read
 * playback through Playing, and progress checks first build a level with Level. Order matters in
 * several places, because scene loads and object destruction take effect only once the host steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServiceLocatorTests : EngineTest
{
    [Fact]
    public void FirstAccessBuildsThePersistentToolboxWithItsSixManagers()
    {
        // The first read of Instance builds the toolbox; the next assertion shows that the six
        // managers already exist as its children.
        Toolbox toolbox = Singleton<Toolbox>.Instance;
        MonoBehaviour[] managers = { toolbox.Get<AudioManager>(), toolbox.Get<SaveManager>(), toolbox.Get<LevelCameraManager>(),
            toolbox.Get<MouseManager>(), toolbox.Get<ControllerManager>(), toolbox.Get<LoaderManager>() };
        // The `m &&` test relies on Unity's bool conversion for objects, so a manager that is
        // missing or destroyed fails the check.
        Assert.All(managers, m => Assert.True(m && m.transform.parent == toolbox.transform));

        SceneManager.LoadScene("MainMenu");
        // LoadScene only records the pending scene. The step applies it, so reading the active
        // scene before this step would still give the old name.
        Host.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // The toolbox is the same instance after the load, which shows it outlives the scene
        // change along with its managers.
        Assert.Same(toolbox, Singleton<Toolbox>.Instance);
        Assert.True(toolbox.Get<SaveManager>());

        toolbox.AddManager<SpeedrunManager>();
        SpeedrunManager speedrun = toolbox.Get<SpeedrunManager>();
        // A second AddManager for a type that is already present keeps the first instance instead
        // of replacing it.
        toolbox.AddManager<SpeedrunManager>();
        Assert.Same(speedrun, toolbox.Get<SpeedrunManager>());

        // RemoveManager drops the manager from lookup at once, but the object itself is only gone
        // after the following step, as the last assertion checks.
        toolbox.RemoveManager<SpeedrunManager>();
        Assert.Null(toolbox.Get<SpeedrunManager>());
        Host.Step();
        Assert.False(speedrun);
    }
}

public class SoundTests : EngineTest
{
    [Fact]
    public void PlaysALoadedClipOnAPooledSourceRoutedToItsGroup()
    {
        AudioManager audio = Toolbox.Get<AudioManager>();
        GameObject speaker = new GameObject("Speaker");
        audio.Load("nav", "Menus/UI/navButton");
        audio.Load("music", "Menus/lithium");

        // The third argument names the mixer group that the pooled source is routed to.
        audio.Play("nav", speaker, "Interface");
        audio.Play("music", speaker, "Musics", loop: true);
        Assert.Equal("Interface", Playing("navButton").Single().outputAudioMixerGroup.name);
        // The group's mixer also holds a Master group.
        Assert.Equal("Master", Playing("navButton").Single().outputAudioMixerGroup.audioMixer.FindMatchingGroups("Master")[0].name);

        // The same name never plays twice at once; interrupting restarts it.
        Host.Steps(5);
        // After five steps the clip has advanced. A plain replay keeps the one running source, so
        // its time stays above zero.
        audio.Play("nav", speaker);
        Assert.Single(Playing("navButton"));
        Assert.True(Playing("navButton")[0].time > 0);
        // The fifth argument is the one that interrupts, setting the running source's time back to
        // 0.
        audio.Play("nav", speaker, null, false, true);
        Assert.Equal(0, Playing("navButton")[0].time);

        // A clip that does not loop stops once played through; a looping one goes on.
        Host.Steps(20);
        // Twenty steps later the non-looping nav clip has finished and is no longer listed.
        // Playing the looping music again still leaves a single source.
        Assert.Empty(Playing("navButton"));
        audio.Play("music", speaker, "Musics", loop: true);
        Assert.Single(Playing("lithium"));

        audio.Play("nav", speaker);
        // StopAll given a name stops every other sound and leaves that one playing.
        audio.StopAll("music");
        Assert.Empty(Playing("navButton"));
        Assert.Single(Playing("lithium"));
        audio.Stop("music");
        Assert.Empty(Playing("lithium"));

        // Once the name is unloaded, Play starts nothing. The check scans every AudioSource under
        // the manager, because there is no clip name left to search by.
        audio.Unload("nav");
        audio.Play("nav", speaker);
        Assert.Empty(Toolbox.Get<AudioManager>().GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying));
    }

    [Fact]
    public void FollowsItsMovingObject()
    {
        AudioManager audio = Toolbox.Get<AudioManager>();
        GameObject speaker = new GameObject("Speaker");
        audio.Load("music", "Menus/lithium");
        audio.Play("music", speaker, "Musics", loop: true);

        speaker.transform.position = new Vector3(3, 4, 5);
        // The source moves to the speaker's new position when UpdatePosition is called.
        audio.UpdatePosition("music");
        Assert.Equal(new Vector3(3, 4, 5), Playing("lithium")[0].transform.position);
    }

    [Fact]
    public void PlaysNothingWhenThePoolIsBusy()
    {
        AudioManager audio = Toolbox.Get<AudioManager>();
        GameObject speaker = new GameObject("Speaker");
        // The `<=` bound makes PoolSize + 1 requests, one more than the pool holds. The extra
        // request plays nothing, so exactly PoolSize sources run.
        for (int i = 0; i <= audio.PoolSize; i++)
        {
            audio.Load("s" + i, "Menus/lithium");
            audio.Play("s" + i, speaker, "Musics", loop: true);
        }
        Assert.Equal(audio.PoolSize, Playing("lithium").Length);
    }
}

public class SaveSlotTests : EngineTest
{
    [Fact]
    public void CreateLoadRenameAndEraseASlot()
    {
        SaveManager saves = Toolbox.Get<SaveManager>();
        // Slot 0 is current by default, and slot 1 starts empty.
        Assert.Equal(0, saves.currentSave);
        Assert.True(saves.GetSave(1).isEmpty);

        saves.CreateSave(1, "Ada");
        SaveManager.SaveData created = saves.GetSave(1);
        Assert.False(created.isEmpty);
        // A new save has 2 worlds of 7 levels, 14 in all, and only world 0 level 0 is unlocked.
        Assert.Equal(2, created.worlds.Length);
        Assert.All(created.worlds, w => Assert.Equal(7, w.levels.Length));
        Assert.Single(created.worlds.SelectMany(w => w.levels), l => !l.isLocked);
        Assert.False(created.worlds[0].isLocked);
        Assert.False(created.worlds[0].levels[0].isLocked);
        Assert.True(created.worlds[1].isLocked);

        saves.LoadSave(1);
        Assert.Equal(1, saves.currentSave);
        Assert.Equal("Ada", saves.currentSaveData.name);

        saves.RenameSave(1, "Grace");
        Assert.Equal("Grace", saves.GetSave(1).name);
        // Renaming changes the stored slot but not the currentSaveData loaded before it, which
        // keeps the old name.
        Assert.Equal("Ada", saves.currentSaveData.name);

        saves.EraseSave(1);
        Assert.True(saves.GetSave(1).isEmpty);
        // Erasing marks the slot empty but keeps its name.
        Assert.Equal("Grace", saves.GetSave(1).name);
    }

    [Fact]
    public void LevelDataOutOfRangeIsALockedPlaceholder()
    {
        SaveManager saves = Toolbox.Get<SaveManager>();
        Assert.Equal("level0", saves.GetLevelData(0, 0).name);
        // Level index 7 is one past the last of the 7 levels, and world 2 is one past the last of
        // the 2 worlds. Both give the same locked placeholder.
        foreach (SaveManager.Level level in new[] { saves.GetLevelData(0, 7), saves.GetLevelData(2, 0) })
        {
            Assert.True(level.isLocked);
            Assert.False(level.isFinished);
            Assert.Equal(int.MaxValue, level.timerRecord);
            Assert.Equal(new int[3], level.gems);
        }
    }
}

public class ProgressTests : EngineTest
{
    [Fact]
    public void FinishingALevelRecordsItAndOpensTheNextOne()
    {
        LevelObjects level = Level();
        SaveManager saves = Toolbox.Get<SaveManager>();
        // SetLevelId chooses which level the following SaveProgress and UnlockNextLevel calls
        // write to.
        saves.SetLevelId(0, 0);

        level.Manager.timerRecord = 42;
        saves.SaveProgress(1, 0, 1);
        saves.UnlockNextLevel();
        SaveManager.Level done = saves.GetSave(0).worlds[0].levels[0];
        Assert.True(done.isFinished);
        Assert.Equal(42, done.timerRecord);
        Assert.False(saves.GetSave(0).worlds[0].levels[1].isLocked);
        // UnlockNextLevel puts the level's own gem array in the save.
        Assert.Equal(level.Manager.mediumGemCount, done.gems);

        level.Manager.mediumGemCount = new[] { 0, 0, 0 };
        level.Manager.timerRecord = 50;
        saves.SaveProgress(1, 1, 0);
        SaveManager.SaveData data = saves.GetSave(0);
        // The slower second run (50) leaves the record at 42, while its gems come from the new
        // SaveProgress arguments.
        Assert.Equal(42, data.worlds[0].levels[0].timerRecord);
        Assert.Equal(new[] { 1, 1, 0 }, data.worlds[0].levels[0].gems);
        // 92 = 42 + 50: the total counts every run, including the one that set no record.
        Assert.Equal(92, data.totalTime);
        Assert.Equal(3f / 56f * 100, data.percentageFinished, 3);
    }

    [Fact]
    public void TheLastLevelOfAWorldOpensTheNextWorldAndTheLastWorldOpensNothing()
    {
        Level();
        SaveManager saves = Toolbox.Get<SaveManager>();
        // Level 6 is the last of world 0's 7 levels, so finishing it unlocks world 1 and that
        // world's first level.
        saves.SetLevelId(0, 6);
        saves.UnlockNextLevel();
        Assert.False(saves.GetSave(0).worlds[1].isLocked);
        Assert.False(saves.GetSave(0).worlds[1].levels[0].isLocked);

        // The save file is read as text before and after. Identical text shows that finishing the
        // last level of the last world writes nothing.
        string before = System.IO.File.ReadAllText(Application.streamingAssetsPath + "/Saves/save0.json");
        saves.SetLevelId(1, 6);
        saves.UnlockNextLevel();
        Assert.Equal(before, System.IO.File.ReadAllText(Application.streamingAssetsPath + "/Saves/save0.json"));
    }

    [Fact]
    public void SpeedrunUnlockIsSavedInTheSlot()
    {
        SaveManager saves = Toolbox.Get<SaveManager>();
        // The unlock shows both in the stored slot and in the loaded currentSaveData.
        saves.UnlockSpeedrun();
        Assert.True(saves.GetSave(0).isSpeedRunUnlocked);
        Assert.True(saves.currentSaveData.isSpeedRunUnlocked);
    }
}
