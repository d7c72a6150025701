/*
 * Holds a level's display name, shown by the level menu, and a music path.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
    public string lvlName;
    public string MusicPath;
    
}
