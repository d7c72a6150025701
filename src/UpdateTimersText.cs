/*
 * Fills a best-times panel for one world of the current save's speedrun record. Child i shows
 * level i of world worldID from the run chosen by holoType; it is greyed out as "--.--.--" when
 * there is no time. TotalTime shows the run total, or gives way to NoRecord when the total is not
 * below float.MaxValue. Times are formatted as mm:ss.mmm.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateTimersText: MonoBehaviour
{
    public enum HoloType
    {
        /// <summary>
        /// The enum values are used as indexes into runs: Any is 0 and Hundred is 1.
        /// </summary>
        Any,
        Hundred
    }

    [SerializeField]
    private GameObject TotalTime;
    [SerializeField]
    private GameObject NoRecord; 

    public int worldID;
    public HoloType holoType = HoloType.Any;

    // Start is called before the first frame update
    void Start()
    {
        // Ensures the manager exists before the Get call below.
        Singleton<Toolbox>.Instance.AddManager<SpeedrunManager>();

        SpeedrunManager speedrunManager = Singleton<Toolbox>.Instance.Get<SpeedrunManager>();
        SaveManager saveManager = Singleton<Toolbox>.Instance.Get<SaveManager>();

        NoRecord.SetActive(false);
        TotalTime.SetActive(true);

        // With null timers nothing is filled in: NoRecord stays hidden and TotalTime is shown with
        // its existing text.
        if (speedrunManager.GetSave(saveManager.currentSave).runs[(int)holoType].timers != null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Timers form a flat array with 7 entries per world. For example, world 2, child 3
                // reads index 3 + 14 = 17, so the panel should have at most 7 children.
                if (speedrunManager.GetSave(saveManager.currentSave).runs[(int)holoType].timers[i + worldID * 7] > 0)
                {
                    transform.GetChild(i).GetComponent<Text>().color = new Color(1, 1, 1, 1);
                    transform.GetChild(i).GetComponent<Text>().text = ConvertTime(speedrunManager.GetSave(saveManager.currentSave).runs[(int)holoType].timers[i + worldID * 7]);
                }
                else
                {
                    transform.GetChild(i).GetComponent<Text>().text = "--.--.--";
                    transform.GetChild(i).GetComponent<Text>().color = new Color(1, 1, 1, 0.5f);
                }
            }

            // float.MaxValue marks a run with no recorded total.
            if(speedrunManager.GetSave(saveManager.currentSave).runs[(int)holoType].totalTime < float.MaxValue)
            {
                TotalTime.GetComponentInChildren<Text>().text = ConvertTime(speedrunManager.GetSave(saveManager.currentSave).runs[(int)holoType].totalTime);
            }
            else
            {
                NoRecord.SetActive(true);
                TotalTime.SetActive(false);
            }
            
        }
    }

    string ConvertTime(float totalTime)
    {
        //PARSE
        int minutes = Mathf.FloorToInt(totalTime / 60F);
        // Example: 125.4567 gives minutes 2, seconds 5 and milliseconds 456, shown as "02:05.456".
        // 100 minutes or more show three minute digits.
        int seconds = Mathf.FloorToInt(totalTime - minutes * 60);
        // Cut down as the seconds are, so 999.6 ms shows 999, not "1000".
        float milliseconds = Mathf.Floor((totalTime - Mathf.FloorToInt(totalTime)) * 1000);

        return minutes.ToString("00") + ":" + seconds.ToString("00") + "." + milliseconds.ToString("000");
    }
}
