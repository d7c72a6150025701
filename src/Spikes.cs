/*
 * Kills any entering collider whose tag contains "Player", assuming it also has a PlayerControler.
 */
using UnityEngine;

public class Spikes : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag.Contains("Player"))
        {
            other.GetComponent<PlayerControler>().Die("PlayerNormalDeath");
        }
    }
}
