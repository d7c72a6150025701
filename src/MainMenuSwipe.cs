/*
 * Drives a scrolling list of buttons made of this object's children. The child whose name matches
 * the current selection is eased to scale 1, while the others shrink toward 0.8, and the scrollbar
 * eases to that child's slot. Several instances can coexist. Each frame an instance reacts only if
 * its priority is at least that of every active instance, and only if there is no
 * closeScreenUnselected or one belongs to this object. Lost selection is restored to the last
 * matched button, and the mouse wheel moves selection one child up or down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuSwipe: MonoBehaviour
{
    public GameObject scrollBar;
    GameObject LatestButtonSelected;
    float[] buttonPos;
    float distance;
    int CurrentButtonIndex = 0;
    float selectionMatches = 0;

    public float priority;

    MainMenuSwipe[] allScripts;
    closeScreenUnselected[] allScreen;

    bool canSwipe = false;

    /* ====> Start ====> */
    void Start()
    {
        buttonPos = new float[transform.childCount];
        distance = 1f / (buttonPos.Length - 1f);
        // The scrollbar starts at the top, which matches child 0, the child selected next.
        scrollBar.GetComponent<Scrollbar>().value = 1f;
        EventSystem.current.SetSelectedGameObject(transform.GetChild(CurrentButtonIndex).gameObject);

        for (int i = 0; i < buttonPos.Length; i++)
        {
            // Filled in reverse, so the first child maps to 1 (the top) and the last to 0. With 5
            // children, distance is 0.25 and buttonPos = {1, 0.75, 0.5, 0.25, 0}.
            buttonPos[buttonPos.Length - 1 - i] = distance * i;
        }
    }

    /* ====> Update ====> */
    void Update()
    {
        // Reset every frame and recomputed from the closeScreenUnselected objects found below.
        canSwipe = false;

        allScripts = FindObjectsOfType<MainMenuSwipe>();
        allScreen = FindObjectsOfType<closeScreenUnselected>();
        float[] allPriority = new float[allScripts.Length];

        for(int i = 0 ; i < allScripts.Length ; i++)
        {
            if(allScripts[i].gameObject.activeSelf)
            {
                allPriority[i] = allScripts[i].priority;
            }
            else
            {
                // Inactive instances count as -1, so a hidden menu does not outrank the visible
                // ones.
                allPriority[i] = -1;
            }
        }

        if(allScreen.Length == 0)
        {
            canSwipe = true;
        }
        else
        {
            for(int i = 0 ; i < allScreen.Length ; i ++)
            {
                // Swiping is allowed when a closeScreenUnselected sits on this object or names it
                // as its ScreenObject.
                if(allScreen[i].gameObject == this.gameObject || allScreen[i].ScreenObject == this.gameObject  )
                {
                    canSwipe = true;
                }
            }
        }

        // Si le système d'input est plus haut que les autres
        if(priority >= Mathf.Max(allPriority) && canSwipe)
        {
            // On boucle pour chaque bouton
            for (int i = 0; i < buttonPos.Length; i++)
            {
                if(EventSystem.current.currentSelectedGameObject != null)
                {
                    // Matching is by name, not by reference, so any selected object with the same
                    // name as a child counts as that child.
                    if (transform.GetChild(i).name == EventSystem.current.currentSelectedGameObject.name)
                    {
                        LatestButtonSelected = EventSystem.current.currentSelectedGameObject;
                        CurrentButtonIndex = i;
                        selectionMatches++;
                        // Each frame covers 10% of the remaining gap: moving from 1 toward 0.75
                        // gives 0.975 after one frame.
                        scrollBar.GetComponent<Scrollbar>().value = Mathf.Lerp(scrollBar.GetComponent<Scrollbar>().value, buttonPos[CurrentButtonIndex], 0.1f);

                    }
                    else
                    {
                        transform.GetChild(i).localScale = Vector2.Lerp(transform.GetChild(i).localScale, new Vector2(0.8f, 0.8f), 0.1f);

                    }
                }
                else
                {
                    // Reselects the last matched button whenever nothing is selected.
                    // LatestButtonSelected stays null until the first match.
                    EventSystem.current.SetSelectedGameObject(LatestButtonSelected);
                }
                
            }
            // selectionMatches only ever grows, so this restore runs only until the first match
            // has been found.
            if (selectionMatches <= 0)
            {
                EventSystem.current.SetSelectedGameObject(LatestButtonSelected);
            }

            if (EventSystem.current.currentSelectedGameObject != null)
            {
                // The selected object grows back toward scale 1 even if it is not one of this
                // list's children.
                EventSystem.current.currentSelectedGameObject.transform.localScale = Vector2.Lerp(EventSystem.current.currentSelectedGameObject.transform.localScale, new Vector2(1f, 1f), 0.1f);
            }

            //Control de la bare de scroll à la main

            if (Input.mouseScrollDelta.y > 0)
            {
                // Wheel up selects the previous child. The next frame's name match then updates
                // CurrentButtonIndex and the scrollbar.
                if (CurrentButtonIndex > 0)
                {
                    EventSystem.current.SetSelectedGameObject(transform.GetChild(CurrentButtonIndex - 1).gameObject);
                }

            }
            else if (Input.mouseScrollDelta.y < 0)
            {
                // Wheel down stops at the last child.
                if (CurrentButtonIndex + 1 < buttonPos.Length)
                {
                    EventSystem.current.SetSelectedGameObject(transform.GetChild(CurrentButtonIndex + 1).gameObject);
                }
            }
        }
    }
}
