/*
 * Fills one row of the speedrun results with a level title, a mm:ss score and a colored time
 * difference against the previous run.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunUI : MonoBehaviour
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text improvement;
	[SerializeField]
	private Text score;

	[SerializeField]
	private Color improveMin;
	[SerializeField]
	private Color improveMax;
	[SerializeField]
	private Color decreaseMin;
	[SerializeField]
	private Color decreaseMax;

	public void ChangeTitle(string newTitle)
	{
		title.text = newTitle;
	}

	public void IsNotCompleted()
	{
		// An unfinished level shows a dash and no difference.
		improvement.text = "";
		score.text = "-";
	}

	public void CalculImprovement(float previousScore, float currentScore)
	{
		// A previous time of zero or less means there is nothing to compare, so the difference is
		// left blank.
		if(previousScore > 0)
		{
			// A positive value means this run was slower.
			float improve = (currentScore - previousScore);

			string floatingPoint = "0.0";
			// Format examples: 12.34 prints as "12.3" and 3.46 prints as "3.5".
			if (improve > 10)
			{
				floatingPoint = "00.0";
			}

			if (improve > 0)
			{
				improvement.text = "+" + improve.ToString(floatingPoint);
				// Color.Lerp clamps t, so the color reaches its maximum at a 5-second difference;
				// +2.5 sits halfway between decreaseMin and decreaseMax.
				improvement.color = Color.Lerp(decreaseMin, decreaseMax, improve / 5);
			}
			else
			{
				improvement.text = improve.ToString(floatingPoint);
				improvement.color = Color.Lerp(improveMin, improveMax, improve * -1 / 5);
			}
		}
		else
		{
			improvement.text = "";
		}
	}

	public void ChangeScore(float seconds)
	{
		// For 125.7 seconds, m is 2 and s is 5, which prints "02:05".
		int m = Mathf.FloorToInt(seconds / 60);

		int s = Mathf.FloorToInt(seconds - m * 60);

		score.text = m.ToString("00") + ":" + s.ToString("00");
	}
}
