/*
 * While any mouse button is held and the selection is empty or an object with FakeComponentButton,
 * this asks ScreenObject's ScreenDisappear to close its tab, repeating every frame. MainMenuSwipe
 * uses this component's presence and ScreenObject to decide which list may react.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class closeScreenUnselected: MonoBehaviour
{
    public GameObject ScreenObject;

    void Update()
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            if (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<FakeComponentButton>() != null)
            {
                if (ScreenObject != null)
                {
                    // ScreenObject must carry a ScreenDisappear component.
                    ScreenObject.GetComponent<ScreenDisappear>().CloseMenuTab(true);
                }
                else
                {
                    Debug.Log("/!\\ " + this.gameObject.name + " :  [SerializeField] Screen = null");
                }
            }
        }
    }
}
