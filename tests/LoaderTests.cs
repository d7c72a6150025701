/*
 * Checks that a menu's scene load goes through the Loading scene, whose progress bar and loader
 * callback come from the registered builder, and that the bar shows each stage before the target
 * scene takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoaderTests : EngineTest
{
    [Fact]
    public void MenusLoadASceneThroughTheLoadingScreen()
    {
        Host.Scenes["Loading"] = () =>
        {
            new GameObject("ProgressBar", typeof(Slider)).AddComponent<LoadingProgressBar>();
            new GameObject("Loader").AddComponent<LoaderCallback>();
        };
        Menus menus = null;
        Host.Load("MainMenu", () =>
        {
            MainCamera();
            menus = new GameObject("@Menu").AddComponent<Menus>();
        });
        Host.Step();

        menus.LoadScene("LevelChoiceMenu");
        Host.Step();
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Toolbox.Get<LoaderManager>().GetLoadingProgress());

        // The first callback starts the load; the later ones leave it running, so it moves on.
        Slider slider = Object.FindObjectOfType<Slider>();
        var shown = new List<float>();
        // The loop records the bar once per step and stops at the scene change or after ten steps,
        // so a stalled load fails below instead of hanging. Three values mean the target became
        // active on the third step.
        while (SceneManager.GetActiveScene().name == "Loading" && shown.Count < 10)
        {
            Host.Step();
            shown.Add(slider.value);
        }
        Assert.Equal("LevelChoiceMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { 0f, 0.5f, 1f }, shown);
    }
}
