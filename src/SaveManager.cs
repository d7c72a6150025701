/*
 * Tracks the save slot, world and level being played, and reads and writes slots as save<id>.json
 * files under Saves in the streaming assets folder. Methods that change a slot first reload its
 * file, edit the parsed SaveData and write it back, so currentSaveData is replaced by what is on
 * disk. Awake loads slot 0, so that file must exist. SetLevelId must point the world and level
 * indexes at the played level before SaveProgress, UnlockNextLevel or GetGemState run. The first
 * two also read time and gems from the scene's LevelManager, so they need a level loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveManager : MonoBehaviour
{

    /// <summary>
    /// Slot used in the file path by SaveProgress, UnlockNextLevel and UnlockSpeedrun; only
    /// LoadSave sets it.
    /// </summary>
    public int currentSave;

    public int currentWorldId;
    public int currentLevelId;

    public SaveData currentSaveData;

    public bool IsWorldChoiceMenu = true;

    /// <summary>
    /// Serializable so that JsonUtility writes these nested structs and arrays into the slot's
    /// JSON.
    /// </summary>
    [System.Serializable]
    public struct Level
    {
        public string name;
        public bool isLocked;
        public bool isFinished;
        /// <summary>
        /// One entry per medium gem, where 1 means collected.
        /// </summary>
        public int[] gems;
        /// <summary>
        /// Best time in seconds. int.MaxValue marks a level with no record, so any real time is
        /// lower.
        /// </summary>
        public float timerRecord;
    }
    [System.Serializable]
    public struct World
    {
        public string name;
        public bool isLocked;
        public Level[] levels;
    }
    [System.Serializable]
    public struct SaveData
    {
        public bool isEmpty;
        public bool isSpeedRunUnlocked;
        public string name;
        public float percentageFinished;
        public float totalTime;
        public World[] worlds;
    }

    void Awake()
    {
        LoadSave(0);
    }

    // Start is called before the first frame update
    void Start()
    {
        
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetLevelId(int _currentWorld, int _currentLevel)
    {
        currentWorldId = _currentWorld;
        currentLevelId = _currentLevel;
    }

    public void CreateSave(int _id, string name)
    {
        // Builds 2 worlds of 7 locked levels each, with three empty gem slots per level, and opens
        // only the first level of the first world.
        SaveData sd;
        sd.isEmpty = false;
        sd.isSpeedRunUnlocked = false;
        sd.name = name;
        sd.percentageFinished = 0f;
        sd.totalTime = 0f;
        sd.worlds = new World[2];

        for (int i = 0; i < sd.worlds.Length; i++)
        {
            sd.worlds[i].name = "world" + i.ToString();
            sd.worlds[i].isLocked = true;
            sd.worlds[i].levels = new Level[7];
            for (int j = 0; j < sd.worlds[i].levels.Length; j++)
            {
                sd.worlds[i].levels[j].name = "level" + j.ToString();
                sd.worlds[i].levels[j].isLocked = true;
                sd.worlds[i].levels[j].isFinished = false;
                sd.worlds[i].levels[j].timerRecord = int.MaxValue;
                sd.worlds[i].levels[j].gems = new int[3];
            }
        }
        sd.worlds[0].isLocked = false;
        sd.worlds[0].levels[0].isLocked = false;

        // Any file already in the slot is overwritten, so its earlier progress is lost.
        string path = Application.streamingAssetsPath + "/Saves/save" + _id.ToString() + ".json";
        string save = JsonUtility.ToJson(sd, true);
        System.IO.File.WriteAllText(path, save);
    }

    /// <summary>
    /// Keeps the lower of the stored and current level time. Gems passed as 1 are set and gems
    /// already set are never cleared. The level is marked finished, then the completion percentage
    /// is recomputed.
    /// </summary>
    public void SaveProgress(int gem1, int gem2, int gem3)
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + currentSave.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);
        currentSaveData = JsonUtility.FromJson<SaveData>(save);

        if(currentSaveData.worlds[currentWorldId].levels[currentLevelId].timerRecord > FindObjectOfType<LevelManager>().timerRecord)
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId].timerRecord = FindObjectOfType<LevelManager>().timerRecord;
        }
        if(gem1 == 1)
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems[0] = 1;

        }
        if(gem2 == 1)
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems[1] = 1;
        }
        if(gem3 == 1)
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems[2] = 1;
        }

        currentSaveData.worlds[currentWorldId].levels[currentLevelId].isFinished = true;
        int totalLevelGem = 0;
        int currentLevelGem = 0;

        // Each level earns one point for being finished plus one per collected gem, out of
        // gems.Length + 1. For a slot built by CreateSave that is 14 × 4 = 56 points, so one
        // finished level with two gems gives 3 / 56 × 100 ≈ 5.36 percent.
        for (int i = 0; i < currentSaveData.worlds.Length; i++)
        {
            for (int j = 0; j < currentSaveData.worlds[i].levels.Length; j++)
            {
                if (currentSaveData.worlds[i].levels[j].isFinished)
                {
                    currentLevelGem++;
                }
                for (int k = 0; k < currentSaveData.worlds[i].levels[j].gems.Length; k++)
                {
                    if (currentSaveData.worlds[i].levels[j].gems[k] == 1)
                    {
                        currentLevelGem++;
                    }
                    totalLevelGem++;
                }
                totalLevelGem++;
            }
        }

        currentSaveData.percentageFinished = (((float)currentLevelGem / totalLevelGem) * 100);
        // The level time is added on every call, so saving the same level twice adds its time
        // twice.
        currentSaveData.totalTime += FindObjectOfType<LevelManager>().timerRecord;

        save = JsonUtility.ToJson(currentSaveData, true);
        System.IO.File.WriteAllText(path, save);
    }

    /// <summary>
    /// Reloads the slot, stores LevelManager's gem array in the played level, then unlocks the next
    /// level. From the last level of a world it opens the next world and that world's first level,
    /// e.g. world 0 level 6 opens world 1 level 0. From the last level of the last world it unlocks
    /// nothing.
    /// </summary>
    public void UnlockNextLevel()
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + currentSave.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);
        currentSaveData = JsonUtility.FromJson<SaveData>(save);

        for (int i = 0; i < currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems.Length; i++)
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems = FindObjectOfType<LevelManager>().mediumGemCount;
        }

        if (currentLevelId == currentSaveData.worlds[currentWorldId].levels.Length - 1)
        {
            if(currentWorldId != currentSaveData.worlds.Length - 1)
            {
                currentSaveData.worlds[currentWorldId + 1].isLocked = false;
                currentSaveData.worlds[currentWorldId + 1].levels[0].isLocked = false;
            }
        }
        else
        {
            currentSaveData.worlds[currentWorldId].levels[currentLevelId + 1].isLocked = false;
        }

        save = JsonUtility.ToJson(currentSaveData, true);

        System.IO.File.WriteAllText(path, save);

    }

    /// <summary>
    /// Reads a slot without changing currentSave or currentSaveData.
    /// </summary>
    public SaveData GetSave(int id)
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + id.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);

        return JsonUtility.FromJson<SaveData>(save);
    }

    /// <summary>
    /// Sets currentSave and replaces currentSaveData with the file's contents.
    /// </summary>
    public void LoadSave(int id)
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + id.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);
        currentSave = id;

        currentSaveData = JsonUtility.FromJson<SaveData>(save);
    }

    /// <summary>
    /// Only the name changes; the rest of the slot is written back as it was read.
    /// </summary>
    public void RenameSave(int id, string name)
    {
        SaveData _sd;

        _sd = GetSave(id);

        _sd.name = name;

        string path = Application.streamingAssetsPath + "/Saves/save" + id.ToString() + ".json";
        string save = JsonUtility.ToJson(_sd, true);

        System.IO.File.WriteAllText(path, save);
    }

    /// <summary>
    /// Only the isEmpty flag is set; worlds, times and gems stay in the file.
    /// </summary>
    public void EraseSave(int id)
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + id + ".json";
        string save = System.IO.File.ReadAllText(path);
        SaveData sd;

        sd = JsonUtility.FromJson<SaveData>(save);

        sd.isEmpty = true;

        save = JsonUtility.ToJson(sd, true);

        System.IO.File.WriteAllText(path, save);
    }

    /// <summary>
    /// Returns the array held in currentSaveData, not a copy, so writing into it changes the loaded
    /// data.
    /// </summary>
    public int[] GetGemState()
    {
        return currentSaveData.worlds[currentWorldId].levels[currentLevelId].gems;
    }

    public void UnlockSpeedrun()
    {
        string path = Application.streamingAssetsPath + "/Saves/save" + currentSave.ToString() + ".json";
        string save = System.IO.File.ReadAllText(path);
        currentSaveData = JsonUtility.FromJson<SaveData>(save);
        currentSaveData.isSpeedRunUnlocked = true;

        save = JsonUtility.ToJson(currentSaveData, true);

        System.IO.File.WriteAllText(path, save);
    }

    /// <summary>
    /// An out-of-range world or level id does not throw. It yields a locked, unfinished level named
    /// "level &lt;id&gt;" with no record and three empty gem slots, e.g. GetLevelData(2, 0) on a
    /// two-world slot.
    /// </summary>
    public Level GetLevelData(int idWorld, int idLevel)
    {
        Level _level = new Level();

        if(idWorld < currentSaveData.worlds.Length)
        {
            if (idLevel < currentSaveData.worlds[idWorld].levels.Length)
            {
                _level = currentSaveData.worlds[idWorld].levels[idLevel];
            }
            else
            {
                _level.name = "level " + idLevel;
                _level.isLocked = true;
                _level.isFinished = false;
                _level.timerRecord = int.MaxValue;
                _level.gems = new int[3];
            }
        }
        else
        {
            _level.name = "level " + idLevel;
            _level.isLocked = true;
            _level.isFinished = false;
            _level.timerRecord = int.MaxValue;
            _level.gems = new int[3];
        }
        return _level;
    }
}
