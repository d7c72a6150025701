/*
 * Button handler that asks the scene's LevelManager to restart the level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartLevel: MonoBehaviour
{
    public void RestartButton()
    {
        FindObjectOfType<LevelManager>().RestartLevel();
    }
}
