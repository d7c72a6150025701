/*
 * Keeps only the object at the current index of a list active and steps to the next one, wrapping
 * around. A step happens on Interact, on Switch, or every timer seconds when automated. Start
 * shows firstObjectActivatedId first. An optional fade lowers the active object's alpha during the
 * last fadeTime seconds before an automated step, and each step restores full alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectActivator : MonoBehaviour, ISwitchable, IInteractable
{
    [SerializeField]
    int firstObjectActivatedId;
    [SerializeField]
    int currentObjectActivated;
    public bool isAutomated;
    [SerializeField]
    private float timer;
    private float currentTimer;

    public bool isFading;

    [SerializeField]
    private List<GameObject> objects = new List<GameObject>();
    [SerializeField]
    private float fadeTime = 2;

    public void Interact()
    {
        // Modulo wraps the index; with 3 objects, index 2 goes back to 0.
        currentObjectActivated = (currentObjectActivated+1)%objects.Count;
        ActivateObjects();
    }
    public void Switch()
    {
        currentObjectActivated = (currentObjectActivated + 1) % objects.Count;
        ActivateObjects();
    }

    private void Start()
    {
        currentObjectActivated = firstObjectActivatedId;
        ActivateObjects();
        currentTimer = timer;
    }

    void Update()
    {
        // currentTimer counts down from timer, so fading starts once fewer than fadeTime seconds
        // remain.
        if (isFading && currentTimer < fadeTime)
        {
            Fade();
        }

        // Only an automated cycler counts down.
        if (isAutomated && currentTimer < 0)
        {
            currentObjectActivated = (currentObjectActivated + 1) % objects.Count;
            ActivateObjects();
            currentTimer = timer;
        }
        else if (isAutomated)
        {
            currentTimer -= Time.deltaTime;
        }
    }

    void Fade ()
    {
        foreach (Renderer child in objects[currentObjectActivated].GetComponentsInChildren<Renderer>())
        {
            Color currentColor = child.material.GetColor("_BaseColor");
            // Alpha runs from 1 at currentTimer = fadeTime down to 0.1 at 0; with fadeTime 2 and 1
            // s left it is 0.55.
            child.material.SetColor("_BaseColor", new Color(currentColor.r, currentColor.g, currentColor.b, 0.9f * currentTimer / fadeTime + 0.1f));
        }
    }

    void ActivateObjects()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                // Null entries are skipped here.
                objects[i].SetActive(i == currentObjectActivated);
            }
        }
        foreach (Renderer child in objects[currentObjectActivated].GetComponentsInChildren<Renderer>())
        {

            Color currentColor = child.material.GetColor("_BaseColor");
            // Alpha is reset to 1 so an object faded out earlier shows fully when it comes back.
            child.material.SetColor("_BaseColor", new Color(currentColor.r, currentColor.g, currentColor.b, 1));
        }
    }

    
}
