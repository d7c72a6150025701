/*
 * Builds the speedrun results panel when a SpeedrunManager exists, and otherwise hides itself.
 * Start makes one RunUI row per level timer of the current run type and shows each row's
 * cumulative time. Rows for levels before currentLevelID also get a comparison with the previous
 * run. UpdateUI later refreshes one row and the total time.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedrunUI : MonoBehaviour
{
    [SerializeField]
    private GameObject runsFramework;
    [SerializeField]
    private GameObject runPrefab;

    [SerializeField]
    private Text totalScore;

    private GameObject[] runs;

	public SpeedrunManager sm;

	private void Awake()
	{
		sm = FindObjectOfType<SpeedrunManager>();
	}

	// Start is called before the first frame update
	void Start()
    {
		if (sm)
		{
			float totalTime = 0;
			bool isNotCompleted = false;

			// The array has room for 14 rows; the loop fills one per timer entry.
			runs = new GameObject[14];
			for (int i = 0; i < sm.currentRun.runs[(int)sm.type].timers.Length; i++)
			{
				runs[i] = Instantiate(runPrefab, runsFramework.transform);
				// Rows sit 40 units apart from y 680 down, so level 1 is at 680 and level 2 at
				// 640.
				runs[i].GetComponent<RectTransform>().localPosition = new Vector3(5, -40 * i + 680, 0);
				runs[i].GetComponent<RunUI>().ChangeTitle("Level " + (i + 1));

				// The first zero timer marks that level and all later ones as not completed, since
				// the flag is never cleared.
				if (sm.currentRun.runs[(int)sm.type].timers[i] == 0)
				{
					isNotCompleted = true;
				}

				if (isNotCompleted)
				{
					runs[i].GetComponent<RunUI>().IsNotCompleted();
				}
				else
				{
					// The row shows the running total, not the level's own time: timers 30 and 45
					// show 00:30 and 01:15.
					totalTime += sm.currentRun.runs[(int)sm.type].timers[i];
					runs[i].GetComponent<RunUI>().ChangeScore(totalTime);

					// Compares single-level times, not totals.
					if (i < sm.currentLevelID)
					{
						runs[i].GetComponent<RunUI>().CalculImprovement(sm.previousRun.runs[(int)sm.type].timers[i], sm.currentRun.runs[(int)sm.type].timers[i]);
					}
					else
					{
						runs[i].GetComponent<RunUI>().IsNotCompleted();
					}
				}
			}

			UpdateTotalTime(totalTime);
		}
		else
		{
			gameObject.SetActive(false);
		}
    }

	public void UpdateUI(int _id, float _seconds)
	{
		float totalTime = 0;

		// Sums every timer, where unfinished levels count as zero.
		for (int i = 0; i < sm.currentRun.runs[(int)sm.type].timers.Length; i++)
		{
			totalTime += sm.currentRun.runs[(int)sm.type].timers[i];
		}

		// Row _id gets the sum of all timers. This matches Start's cumulative value only while
		// later levels still hold zero.
		runs[_id].GetComponent<RunUI>().ChangeScore(totalTime);

		// Shows a difference only when an earlier time exists and the level has been won.
		if (sm.previousRun.runs[(int)sm.type].timers[_id] > 0 && FindObjectOfType<LevelManager>().isLevelWinned)
		{
			runs[_id].GetComponent<RunUI>().CalculImprovement(sm.previousRun.runs[(int)sm.type].timers[_id], sm.currentRun.runs[(int)sm.type].timers[_id]);
		}

		UpdateTotalTime(totalTime);
	}

	private void UpdateTotalTime(float totalTime)
	{
		int m = Mathf.FloorToInt(totalTime / 60);

		int s = Mathf.FloorToInt(totalTime - m * 60);
		// The milliseconds come from the fraction, so 75.25 prints as "01:15.250".
		float milis = (totalTime - Mathf.FloorToInt(totalTime)) * 1000;

		totalScore.text = m.ToString("00") + ":" + s.ToString("00") + "." + milis.ToString("000");
	}
}
