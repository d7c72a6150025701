/*
 * BallPit triggers objects through this one-call contract. InteractibleEffect implements it by
 * activating its object, then deactivating it after endTimer seconds and restoring the timer so it
 * can be reused.
 */
using UnityEngine;

public interface IInteractable
{
    void Interact();
}

public class InteractibleEffect : MonoBehaviour, IInteractable
{
    public float endTimer;
    private float endTimerSaved;

    void IInteractable.Interact()
    {
        gameObject.SetActive(true);
    }

    private void Awake()
    {
        endTimerSaved = endTimer;
    }

    private void Update()
    {
        endTimer -= Time.deltaTime;
        if (endTimer <= 0)
        {
            endTimer = endTimerSaved;
            gameObject.SetActive(false);
        }
    }
}
