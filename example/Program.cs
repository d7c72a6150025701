// The start: does the engine's part for one level. It builds the level as its scene would hold it,
// walks the player through the gems to the big gem, clicks Continue and prints what the scripts did.
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static void Set(object target, string field, object value)
    {
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, flags | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
    }

    static GameObject Gem(string name, Gem.Type type, float z, Transform parent)
    {
        GameObject go = Make(name, parent, typeof(BoxCollider));
        go.transform.position = new Vector3(0, 1, z);
        go.GetComponent<BoxCollider>().isTrigger = true;
        GameObject visual = Make("Visual", go.transform, typeof(MeshRenderer));
        visual.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material("GemMat") };
        Gem gem = go.AddComponent<Gem>();
        gem.type = type;
        gem.speed = 90;
        gem.visual = visual;
        gem.flare = Host.Asset(new GameObject("Flare"));
        if (type == global::Gem.Type.BIG)
        {
            gem.centralCrystal = Make("Central", visual.transform);
            gem.whirlingCrystal = new[] { Make("Whirl0", visual.transform), Make("Whirl1", visual.transform), Make("Whirl2", visual.transform) };
        }
        return go;
    }

    static int Main()
    {
        LevelManager level = null;
        InGameUI inGameUI = null;
        Text gemCounter = null;

        Host.Load("Level1", () =>
        {
            Make("Main Camera", null, typeof(Camera), typeof(CinemachineBrain)).tag = "MainCamera";
            GameObject ground = Make("Ground", null, typeof(BoxCollider));
            ground.transform.localScale = new Vector3(20, 1, 100);
            ground.transform.position = new Vector3(0, -0.5f, 40);

            GameObject player = Make("Player", null, typeof(Rigidbody), typeof(CapsuleCollider));
            player.tag = "Player";
            player.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            Make("Model", player.transform, typeof(Animator));
            PlayerControler controler = player.AddComponent<PlayerControler>();
            controler.speed = 300;
            controler.lookAt = Make("LookAt", player.transform);
            controler.lookAt.transform.localPosition = new Vector3(0, 1.5f, 0);
            Set(controler, "angularSpeed", 720f);
            Set(controler, "slideAngle", 40f);

            GameObject kit = Make("CameraKit", null);
            GameObject[] cameras = new GameObject[6];
            for (int i = 0; i < cameras.Length; i++) cameras[i] = Make("Camera" + i, kit.transform);
            cameras[0].AddComponent<CinemachineVirtualCamera>();
            cameras[0].AddComponent<CinemachineTransposer>();
            cameras[2].AddComponent<CinemachineFreeLook>();
            cameras[3].AddComponent<CinemachineFreeLook>();
            cameras[4].AddComponent<CinemachineVirtualCamera>();
            CameraKit cameraKit = kit.AddComponent<CameraKit>();
            cameraKit.cameras = cameras;
            cameraKit.numCamToTransition = (int)CameraKit.AnimatorState.TRACKING;

            GameObject ui = Make("InGameUI", null, typeof(Canvas));
            gemCounter = Make("LittleGemCount", ui.transform, typeof(Text)).GetComponent<Text>();
            inGameUI = ui.AddComponent<InGameUI>();
            Set(inGameUI, "littleGemText", gemCounter);
            Transition transition = Make("Transition", ui.transform).AddComponent<Transition>();
            transition.top = Make("Top", transition.transform, typeof(Image)).GetComponent<Image>();
            transition.down = Make("Down", transition.transform, typeof(Image)).GetComponent<Image>();
            transition.right = Make("Right", transition.transform, typeof(Image)).GetComponent<Image>();
            transition.left = Make("Left", transition.transform, typeof(Image)).GetComponent<Image>();

            WinUI winUI = Make("WinUI", null).AddComponent<WinUI>();
            winUI.canvasWin = Make("CanvasWin", winUI.transform, typeof(Canvas));
            GameObject panel = Make("Panel", winUI.canvasWin.transform, typeof(RectTransform), typeof(Image));
            ScreenAppear appear = panel.AddComponent<ScreenAppear>();
            appear.scale = new Vector3(0.1f, 0.1f, 1);
            appear.targetPos = (RectTransform)Make("PanelTarget", winUI.canvasWin.transform, typeof(RectTransform)).transform;
            winUI.objects = new GameObject[7];
            for (int i = 0; i < winUI.objects.Length; i++) winUI.objects[i] = Make("Recap" + i, panel.transform, typeof(RectTransform), typeof(Text));
            winUI.objects[4].GetComponent<Text>().text = "Time ";

            UI3D ui3d = Make("UI3D", null).AddComponent<UI3D>();
            ui3d.littelGemUI = Make("LittleGemSlot", ui3d.transform);
            ui3d.littleGemPrefab = Host.Asset(Gem("LittleGemUI", global::Gem.Type.SMALL, 0, null));
            ui3d.mediumGem = new[] { Make("MediumGemSlot0", ui3d.transform), Make("MediumGemSlot1", ui3d.transform), Make("MediumGemSlot2", ui3d.transform) };

            GameObject collectibles = Make("Collectibles", null);
            collectibles.AddComponent<Collectibles>();
            for (int i = 0; i < 4; i++) Gem("SmallGem" + i, global::Gem.Type.SMALL, 2 + i, collectibles.transform);
            for (int i = 0; i < 3; i++) Gem("MediumGem" + i, global::Gem.Type.MEDIUM, 7 + 2 * i, collectibles.transform);
            Gem("BigGem", global::Gem.Type.BIG, 14, collectibles.transform);

            level = Make("LevelManager", null).AddComponent<LevelManager>();
            level.collectibles = collectibles;
            level.HologramObjectMat = new Material("Hologram");
        });

        // The player holds forward until the big gem is taken.
        Host.Axis("Vertical", 1);
        for (int frame = 0; frame < 500 && !level.isLevelWinned; frame++) Host.Step();
        Host.Axis("Vertical", 0);
        Host.Steps(10);
        Console.WriteLine("Gem counter: " + gemCounter.text);
        Console.WriteLine("Medium gems recorded: " + string.Join(", ", level.mediumGemCount));
        Console.WriteLine("Level won: " + level.isLevelWinned);
        if (!level.isLevelWinned) return 1;

        SaveManager saves = Singleton<Toolbox>.Instance.Get<SaveManager>();
        SaveManager.SaveData slot = saves.GetSave(saves.currentSave);
        Console.WriteLine("Record: " + slot.worlds[0].levels[0].timerRecord.ToString("0.00") + " s");
        Console.WriteLine("Completion: " + slot.percentageFinished.ToString("0.00") + " %");
        Console.WriteLine("Next level open: " + !slot.worlds[0].levels[1].isLocked);

        // Continue on the win screen, then the fade out to the next scene.
        inGameUI.Continue();
        for (int frame = 0; frame < 500 && SceneManager.GetActiveScene().name == "Level1"; frame++) Host.Step();
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
        return 0;
    }
}
