/*
 * Shows the level's little gem count each frame. Continue either starts the level transition or,
 * in a speedrun, moves on to the next level.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour
{
    [SerializeField]
    private Text littleGemText;

    private LevelManager levelManager;

    void Awake()
    {
        levelManager = FindObjectOfType<LevelManager>();
    }

    // Update is called once per frame
    void Update()
    {
        LittleGem();
    }

    private void LittleGem()
    {
        string text = "";
        // Pads to three digits: 7 becomes "007" and 42 becomes "042". Counts of 100 or more print
        // as they are.
        if(levelManager.littleGemCount < 10)
        {
            text = "00";
        }
        else if(levelManager.littleGemCount < 100)
        {
            text = "0";
        }
        text += levelManager.littleGemCount;
        littleGemText.text = text;
    }

    public void Continue()
    {
		// The presence of a SpeedrunManager in the scene decides which path is taken.
		if (!FindObjectOfType<SpeedrunManager>())
		{
            levelManager.BeginTransition();
        }
        else
        {
            FindObjectOfType<SpeedrunManager>().PassToNextLevel();
        }
    }
}
