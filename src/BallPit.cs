/*
 * When a collider carrying a GiantBall enters this trigger, it calls Interact on every listed
 * object that has an IInteractable, and does so only the first time.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallPit : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> interactableObjects = new List<GameObject>();
    private bool actived = false;
    private void OnTriggerEnter(Collider collider)
    {
        if (!actived && collider.GetComponent<GiantBall>())
        {
            foreach(GameObject i in interactableObjects)
            {
                if(i != null)
                {
                    IInteractable interactable = i.GetComponent<IInteractable>();
                    if(interactable != null)
                    {
                        interactable.Interact();
                        // The flag is set only when an interactable was actually found, so a list
                        // with none leaves the pit armed for a later ball.
                        actived = true;
                    }
                }
            }
        }
    }
}
