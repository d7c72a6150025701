/*
 * Times a speedrun over 14 levels and keeps the best total per run type in
 * Speedruns/save<id>.json, using the current save slot's id. Awake starts a run with fresh timers.
 * Update adds frame time to the current level's timer while a player, camera kit and speedrun UI
 * exist, the player is alive and the camera is not in an action. PassToNextLevel, also bound to P,
 * loads the next level. After the last level it sums the timers and stores the run if it is not
 * slower than the stored one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpeedrunManager : MonoBehaviour
{
    SaveManager saveManager;
    public int currentLevelID;
    /// <summary>
    /// The value indexes runs, so ANY_PERCENT uses runs[0] and HUNDRED_PERCENT uses runs[1].
    /// </summary>
    public enum Type
    {
        ANY_PERCENT = 0,
        HUNDRED_PERCENT,
    }
    public Type type;

    [System.Serializable]
    public struct Run
    {
        public float[] timers;
        public float totalTime;
    }
    [System.Serializable]
    public struct Speedruns
    {
        public Run[] runs;
    }
    public Speedruns previousRun;
    public Speedruns currentRun;

    void CreateSpeedrun(int _id)
    {
        Speedruns _speedruns;

        _speedruns.runs = new Run[2];

        for (int i = 0; i < _speedruns.runs.Length; i++)
        {
            // One timer per level, indexed by currentLevelID from 0 to 13. A float.MaxValue total
            // means any first finished run of a type is stored.
            _speedruns.runs[i].timers = new float[14];
            _speedruns.runs[i].totalTime = float.MaxValue;
        }

        string path = Application.streamingAssetsPath + "/Speedruns/save" + _id.ToString() + ".json";
        string save = JsonUtility.ToJson(_speedruns, true);
        System.IO.File.WriteAllText(path, save);
    }

    public Speedruns GetSave(int _id)
    {
        string path = Application.streamingAssetsPath + "/Speedruns/save" + _id.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);


        return JsonUtility.FromJson<Speedruns>(save);
    }

    public void PassToNextLevel()
    {
        Toolbox.Instance.Get<AudioManager>().StopAll();
        currentLevelID++;
        // Level ids 0 to 13 map to scenes Level1 to Level14. Finishing id 3 makes it 4 and loads
        // "Level5"; finishing id 13 makes it 14 and ends the run.
        if (currentLevelID <= 13)
        {
            SceneManager.LoadScene("Level" + (currentLevelID + 1).ToString());
        }
        else
        {
            // The run's total is the sum of its level timers.
            for (int i = 0; i < currentRun.runs[(int)type].timers.Length; i++)
            {
                currentRun.runs[(int)type].totalTime += currentRun.runs[(int)type].timers[i];
            }
            // Equal totals also replace the stored run.
            if(currentRun.runs[(int)type].totalTime <= previousRun.runs[(int)type].totalTime)
            {
                // The other type keeps its stored run.
                previousRun.runs[(int)type] = currentRun.runs[(int)type];
                string path = Application.streamingAssetsPath + "/Speedruns/save" + saveManager.currentSave.ToString() + ".json";
                string save = JsonUtility.ToJson(previousRun, true);
                System.IO.File.WriteAllText(path, save);
            }
            SceneManager.LoadScene("SaveChoiceMenu");
        }
    }

    public void StartNewSpeedrun()
    {
        currentLevelID = 0;
        // The speedrun file for the current slot must exist, since GetSave reads it.
        previousRun = GetSave(saveManager.currentSave);
        // Only the chosen type's run gets timers. Its totalTime starts at 0, so the sum in
        // PassToNextLevel builds from nothing.
        currentRun.runs = new Run[2];
        currentRun.runs[(int)type].timers = new float[14];
    }

    void Awake()
    {
        saveManager = FindObjectOfType<SaveManager>();
        StartNewSpeedrun();
    }

    // Update is called once per frame
    void Update()
    {
        PlayerControler playeurControler = FindObjectOfType<PlayerControler>();
        CameraKit cameraKit = FindObjectOfType<CameraKit>();
        SpeedrunUI speedrunUI = FindObjectOfType<SpeedrunUI>();

        if(playeurControler != null && cameraKit != null && speedrunUI != null)
        {
            if(!playeurControler.isDead && !cameraKit.isOnAction)
            {
                currentRun.runs[(int)type].timers[currentLevelID] += Time.deltaTime;
            }

            speedrunUI.UpdateUI(currentLevelID, currentRun.runs[(int)type].timers[currentLevelID]);
        }

        if(Input.GetKeyDown(KeyCode.P))
        {
            PassToNextLevel();
        }
    }
}
