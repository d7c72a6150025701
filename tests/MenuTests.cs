/*
 * Drives the menu scenes. Each test builds a scene from a camera, an event system and the
 * components under test, then steps frames and feeds input. The checks cover scene changes,
 * selection, sounds, screen animations, save slots, the swipe menu and the credits. Menu and
 * Screen are the shared builders, and MenuScenes registers a chain of menu scenes linked by their
 * back targets. Results are read through the active scene name, the selected object, the sounds
 * playing and the Toolbox managers.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.VFX;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
    /// <summary>
    /// This is read fresh on each use, so it reflects scene loads made by the steps in between.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>A menu scene: main camera, event system and what the build adds.</summary>
    static EventSystem Menu(string scene, Action build)
    {
        // Callers use the returned event system at once, so they rely on Load having run the
        // builder before it returns.
        EventSystem events = null;
        Host.Load(scene, () =>
        {
            MainCamera();
            events = Make("EventSystem").AddComponent<EventSystem>();
            build();
        });
        return events;
    }

    /// <summary>A screen that grows to its target, and shrinks away on ButtonB.</summary>
    static GameObject Screen(string name, GameObject first = null, GameObject next = null)
    {
        GameObject panel = Make(name, null, typeof(RectTransform), typeof(Image));
        // The panel starts at 500,500, the same point ScreenDisappear gets as startPos, so a
        // closed screen ends where it began. ScreenAppear carries it from scale 0.1 to its target
        // at 100,50.
        panel.transform.position = new Vector3(500, 500, 0);
        ScreenAppear appear = panel.AddComponent<ScreenAppear>();
        appear.scale = new Vector3(0.1f, 0.1f, 1);
        appear.speedAppear = 0.5f;
        appear.targetPos = (RectTransform)Make(name + "Target", null, typeof(RectTransform)).transform;
        appear.targetPos.position = new Vector3(100, 50, 0);
        appear.FirstSelected = first;
        // Both animations and the panel start off, so nothing moves until OpenScreen turns the
        // panel on and enables ScreenAppear.
        appear.enabled = false;
        ScreenDisappear disappear = panel.AddComponent<ScreenDisappear>();
        disappear.image = panel;
        disappear.startPos = new Vector3(500, 500, 0);
        disappear.nextSelected = next;
        disappear.enabled = false;
        panel.SetActive(false);
        return panel;
    }

    [Fact]
    public void TheVolumeSliderReadsAndWritesTheMixer()
    {
        // The mixer is a shared resource, so its level of -40 is set before the scene loads, ready
        // for the slider to read at start.
        AudioMixer mixer = Resources.Load<AudioMixer>("MainMixer");
        mixer.SetFloat("MusicsVolume", -40);
        Slider slider = null;
        ChangeGameVolume volume = null;
        Menu("Options", () =>
        {
            slider = Make("Volume", null, typeof(Slider)).GetComponent<Slider>();
            volume = slider.gameObject.AddComponent<ChangeGameVolume>();
            Set(volume, "audioMixGrp", mixer.FindMatchingGroups("Musics")[0]);
            Set(volume, "soundsPath", new[] { "Menus/UI/navButton" });
        });
        // 40 × log10(0.1) is -40, so the slider reads the mixer level back through the inverse of
        // the mapping checked below.
        Assert.Equal(0.1f, slider.value, 4);
        slider.value = 0.5f;
        volume.SetVolume();
        mixer.GetFloat("MusicsVolume", out float value);
        // A slider value of 0.5 maps to 40 × log10(0.5), about -12.04.
        Assert.Equal(40 * Math.Log10(0.5), value, 3);
        // The plain call changes the level silently. Passing true also plays the navigation sound,
        // once.
        Assert.Empty(Playing("navButton"));
        volume.SetVolume(true);
        Assert.Single(Playing("navButton"));
    }

    static void Intro()
    {
        Menu("Intro", () =>
        {
            IntroBehaviour intro = Make("Intro", null, typeof(VisualEffect)).AddComponent<IntroBehaviour>();
            Set(intro, "FadingStarsGo", Make("Stars", null, typeof(Image)));
            Set(intro, "ControllerFading", Make("Controller", null, typeof(Image)));
            Set(intro, "ControllerText", Make("ControllerText", null, typeof(Text)));
        });
    }

    [Fact]
    public void TheIntroTakesAnyKeyAfterFiveSeconds()
    {
        Intro();
        Host.Step();
        Assert.Single(Playing("lithium"));
        // Space is held from the start. At the default 0.02 s step, 240 steps are 4.8 s and 260
        // are 5.2 s, so the key is only taken once five seconds have passed.
        Host.Key(KeyCode.Space, true);
        Host.Steps(240);
        Assert.Equal("Intro", Scene);
        Host.Steps(20);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void TheIntroEndsWithItsFade()
    {
        Intro();
        // With no key pressed, 300 steps of 0.1 s leave the intro running at 30 s, and 20 more end
        // it by 32 s.
        Host.Steps(300, 0.1f);
        Assert.Equal("Intro", Scene);
        Host.Steps(20, 0.1f);
        Assert.Equal("MainMenu", Scene);
    }

    static void MenuScenes()
    {
        // These calls only register builders. SaveChoiceMenu and Credits lead back to MainMenu,
        // LevelChoiceMenu leads back to SaveChoiceMenu, and MainMenu has no previous scene.
        foreach (var (scene, previous) in new[] { ("MainMenu", ""), ("SaveChoiceMenu", "MainMenu"), ("LevelChoiceMenu", "SaveChoiceMenu"), ("Credits", "MainMenu") })
            Host.Scenes[scene] = () =>
            {
                MainCamera();
                Make("@Menu").AddComponent<Menus>().previousSceneName = previous;
            };
    }

    [Fact]
    public void MenusPlayTheirMusicGoBackAndLoadScenes()
    {
        MenuScenes();
        // This loads through SceneManager directly, so the registered MainMenu builder runs, and
        // two steps let its music start.
        SceneManager.LoadScene("MainMenu");
        Host.Steps(2);
        Assert.Single(Playing("lithium"));
        Object.FindObjectOfType<Menus>().LoadSceneWithMusic("SaveChoiceMenu");
        Host.Steps(2);
        Assert.Equal("SaveChoiceMenu", Scene);
        // Single means the main menu's music carried over instead of starting a second copy. The
        // load itself plays selectButton2.
        Assert.Single(Playing("lithium"));
        Assert.Single(Playing("selectButton2"));

        // ButtonB returns to the previousSceneName that MenuScenes gave the current scene.
        Press("ButtonB");
        Assert.Equal("MainMenu", Scene);
        Object.FindObjectOfType<Menus>().LoadSceneWithMusic("LevelChoiceMenu");
        Host.Steps(2);
        // The level choice and credits scenes stop the menu music.
        Assert.Empty(Playing("lithium"));
        Object.FindObjectOfType<Menus>().LoadSceneWithMusic("Credits");
        Host.Steps(2);
        Assert.Empty(Playing("lithium"));

        Press("ButtonB");
        Assert.Equal("MainMenu", Scene);
        Object.FindObjectOfType<Menus>().QuitGame();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void AnOpenScreenHoldsButtonBUnlessItIsTheLastBack()
    {
        Menus menus = null;
        GameObject screen = null;
        Menu("SaveChoiceMenu", () =>
        {
            menus = Make("@Menu").AddComponent<Menus>();
            menus.previousSceneName = "MainMenu";
            screen = Screen("Popup");
        });
        Host.Step();
        menus.OpenScreen(screen);
        Assert.True(screen.GetComponent<ScreenAppear>().enabled);
        // Opening a screen starts its ScreenAppear and plays selectButton1. While the screen is
        // open, ButtonB stays in the scene.
        Assert.Single(Playing("selectButton1"));
        Press("ButtonB");
        Assert.Equal("SaveChoiceMenu", Scene);

        // Once the open screen is also LastObjectBack, ButtonB goes back to the previous scene.
        menus.LastObjectBack = screen;
        Press("ButtonB");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void ScreensGrowInThenShrinkAwayAndHandOver()
    {
        Menus menus = null;
        GameObject screen = null, first = null, next = null;
        EventSystem events = Menu("MainMenu", () =>
        {
            menus = Make("@Menu").AddComponent<Menus>();
            first = Make("First");
            next = Make("Next");
            screen = Screen("Options", first, next);
            Make("ClickOff").AddComponent<closeScreenUnselected>().ScreenObject = screen;
        });
        Host.Step();
        menus.OpenScreen(screen);
        // ScreenAppear turns itself off when done, leaving the panel at its target and at full
        // scale. It enables ScreenDisappear and selects FirstSelected.
        Assert.True(StepUntil(() => !screen.GetComponent<ScreenAppear>().enabled, 100));
        Assert.True(Vector3.Distance(new Vector3(100, 50, 0), screen.transform.position) < 1);
        Assert.Equal(1, screen.transform.localScale.x, 1);
        Assert.True(screen.GetComponent<ScreenDisappear>().enabled);
        Assert.Same(first, events.currentSelectedGameObject);

        Press("ButtonB");
        Assert.Single(Playing("closeScreen"));
        // Closing hands back the other way. The panel deactivates and ScreenAppear is re-enabled.
        // Position and scale return to startPos and 1, and nextSelected is selected, so the screen
        // can open again.
        Assert.True(StepUntil(() => !screen.activeSelf, 50));
        Assert.False(screen.GetComponent<ScreenDisappear>().enabled);
        Assert.True(screen.GetComponent<ScreenAppear>().enabled);
        Near(new Vector3(500, 500, 0), screen.transform.position);
        Near(Vector3.one, screen.transform.localScale);
        Assert.Same(next, events.currentSelectedGameObject);

        // A click on nothing closes it too.
        menus.OpenScreen(screen);
        Assert.True(StepUntil(() => screen.GetComponent<ScreenDisappear>().enabled, 100));
        // Clearing the selection first makes the click land on nothing, which
        // closeScreenUnselected treats as a click off the screen. The button is held for one step,
        // then released.
        events.SetSelectedGameObject(null);
        Host.MouseButton(0, true);
        Host.Step();
        Host.MouseButton(0, false);
        Assert.True(StepUntil(() => !screen.activeSelf, 50));
    }

    [Fact]
    public void SaveSlotsShowEmptyCreateRenameAndErase()
    {
        Menus menus = null;
        GameObject popup = null, gamemode = null;
        GetSaveInformation[] slots = null;
        InputField field = null;
        Menu("SaveChoiceMenu", () =>
        {
            menus = Make("@Menu").AddComponent<Menus>();
            popup = Screen("NewSave");
            Make("Ok", popup.transform, typeof(Button));
            gamemode = Screen("Gamemode");
            // Three slots get ids 1 to 3, each with four Text children. Child 1 holds the name,
            // child 2 the play time and child 3 the progress, as the checks below read them.
            slots = Enumerable.Range(1, 3).Select(id =>
            {
                GameObject slot = Make("Slot" + id);
                for (int i = 0; i < 4; i++) Make("Child" + i, slot.transform, typeof(Text));
                GetSaveInformation info = slot.AddComponent<GetSaveInformation>();
                info.id = id;
                info.PopUpNewSave = popup;
                info.Menu = menus;
                return info;
            }).ToArray();
            field = Make("Name", null, typeof(InputField)).GetComponent<InputField>();
            field.gameObject.AddComponent<CreateSaveFile>();
        });
        Host.Step();
        // slots is zero-based, so Label(1, …) reads the slot whose id is 2.
        Text Label(int slot, int child) => slots[slot].transform.GetChild(child).GetComponent<Text>();
        Assert.All(slots, s => Assert.Equal("Empty", s.transform.GetChild(1).GetComponent<Text>().text));
        // An empty slot hides its time label.
        Assert.False(slots[0].transform.GetChild(2).gameObject.activeSelf);

        // Choosing an empty slot opens the new-save popup, selects its Ok button and makes the
        // slot's id the current save.
        slots[1].SaveButton(gamemode);
        Assert.True(popup.activeSelf);
        Assert.Equal("Ok", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal(2, Toolbox.Get<SaveManager>().currentSave);

        // An empty name is ignored and the slot stays Empty. A real name fills the slot with zero
        // time and zero progress and shows its last label.
        field.GetComponent<CreateSaveFile>().createFileSave();
        Assert.Equal("Empty", Label(1, 1).text);
        field.text = "Ada";
        field.GetComponent<CreateSaveFile>().createFileSave();
        Assert.Equal("Ada", Label(1, 1).text);
        Assert.Equal("00 h 00", Label(1, 2).text);
        Assert.Equal("00 %", Label(1, 3).text);
        Assert.True(slots[1].transform.GetChild(3).gameObject.activeSelf);
        // Renaming with an empty name changes nothing either; only the rename to Grace takes
        // effect.
        field.text = "";
        field.GetComponent<CreateSaveFile>().RenameSaveFile();
        field.text = "Grace";
        field.GetComponent<CreateSaveFile>().RenameSaveFile();
        Assert.Equal("Grace", Label(1, 1).text);

        // With currentSave back at 0, choosing the filled slot opens the gamemode screen instead
        // and loads its data. Erasing then empties that slot and leaves slot 1 untouched.
        Toolbox.Get<SaveManager>().currentSave = 0;
        slots[1].SaveButton(gamemode);
        Assert.True(gamemode.activeSelf);
        Assert.Equal("Grace", Toolbox.Get<SaveManager>().currentSaveData.name);
        menus.EraseSaveButton();
        Assert.Equal("Empty", Label(1, 1).text);
        Assert.Equal("Empty", Label(0, 1).text);
    }

    [Fact]
    public void TheSwipeMenuFollowsTheSelectionAndTheWheelWithASound()
    {
        MainMenuSwipe swipe = null, other = null;
        Scrollbar bar = null;
        EventSystem events = Menu("MainMenu", () =>
        {
            bar = Make("Scrollbar", null, typeof(Scrollbar)).GetComponent<Scrollbar>();
            swipe = Make("Swipe").AddComponent<MainMenuSwipe>();
            swipe.scrollBar = bar.gameObject;
            // With three buttons, the bar reads 1 on the first button and 0.5 on the middle one.
            foreach (string name in new[] { "Play", "Options", "Quit" }) Make(name, swipe.transform, typeof(Button));
            other = Make("OtherSwipe").AddComponent<MainMenuSwipe>();
            other.scrollBar = Make("OtherBar", null, typeof(Scrollbar));
            Make("Only", other.transform, typeof(Button));
            Make("Second", other.transform, typeof(Button));
            // The second menu starts inactive, so only the first takes input until the second is
            // turned on with a higher priority.
            other.gameObject.SetActive(false);
        });
        // The navigation sound is added after the scene is built, and the first selection made at
        // start plays nothing.
        events.gameObject.AddComponent<buttonNavSound>();
        Host.Steps(30);
        Assert.Equal("Play", events.currentSelectedGameObject.name);
        Assert.Equal(1, bar.value);
        // The unselected Options button sits shrunk at about 0.8 and grows to 1 once selected.
        Assert.Equal(0.8f, swipe.transform.GetChild(1).localScale.x, 1);
        Assert.Empty(Playing("navButton"));

        // One step of downward wheel followed by zero counts as a single move: one sound, then the
        // selection settles on Options after the swipe.
        Host.Axis("Mouse ScrollWheel", -1);
        Host.Step();
        Host.Axis("Mouse ScrollWheel", 0);
        Host.Step();
        Assert.Single(Playing("navButton"));
        Host.Steps(60);
        Assert.Equal("Options", events.currentSelectedGameObject.name);
        Assert.Equal(0.5f, bar.value, 2);
        Assert.Equal(1, swipe.transform.GetChild(1).localScale.x, 2);

        // A higher priority menu takes the input.
        other.priority = 1;
        other.gameObject.SetActive(true);
        Host.Step();
        Host.Axis("Mouse ScrollWheel", -1);
        Host.Step();
        Assert.NotEqual("Quit", events.currentSelectedGameObject.name);
    }

    [Fact]
    public void CreditsLoopAndTheEndCreditsUnlockSpeedrun()
    {
        Scrollbar credits = null;
        EndCredits end = null;
        Menu("Outro", () =>
        {
            credits = Make("Credits", null, typeof(Scrollbar)).GetComponent<Scrollbar>();
            // The scroll range of 0 to 0.9 is set through private fields.
            Set(credits.gameObject.AddComponent<CreditsScroll>(), "minValue", 0f);
            Set(credits.GetComponent<CreditsScroll>(), "maxValue", 0.9f);
            end = Make("EndCredits", null, typeof(RectTransform)).AddComponent<EndCredits>();
            end.startCreditsPos = Make("Start").transform;
            end.startCreditsPos.position = new Vector3(0, 100, 0);
            end.endText = Make("EndText", null, typeof(RectTransform));
            end.endCreditsPos = Make("End").transform;
            end.endCreditsPos.position = new Vector3(0, 50, 0);
        });
        // 50 steps are one second, after which the bar sits a third below 0.9. Passing 0.8 again
        // within 100 more steps shows it wrapping back to the top.
        Host.Steps(50);
        Assert.Equal(0.9f - 1 / 3f, credits.value, 2);
        Assert.True(StepUntil(() => credits.value > 0.8f, 100));
        // The end credits are still at their start height of 100. The end text then rises to the
        // end mark at 50 within 30 steps.
        Assert.True(end.transform.position.y > 99);
        Assert.True(StepUntil(() => end.endText.transform.position.y >= 50, 30));
        // Space after the end unlocks speedrun on save 0 and sends the game to the Loading scene.
        Host.Key(KeyCode.Space, true);
        Host.Steps(2);
        Assert.True(Toolbox.Get<SaveManager>().GetSave(0).isSpeedRunUnlocked);
        Assert.Equal("Loading", Scene);
    }
}
