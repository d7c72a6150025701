/*
 * Sets cursor visibility every frame. Inside a level it hides the cursor unless a
 * FindCameraStartMenu object exists. Elsewhere it shows the cursor when the mouse moves and hides
 * it when a Vertical or Horizontal axis is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MouseManager : MonoBehaviour
{
    Vector3 lastMouseCoordinate = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(FindObjectOfType<LevelManager>())
        {
            if(!FindObjectOfType<FindCameraStartMenu>())
            {
                Cursor.visible = false;
            }
            else
            {
                Cursor.visible = true;
            }

        }
        else
        {
            // Movement is measured against the previous frame's position. With no movement and no
            // axis input, visibility stays as it was.
            Vector3 spaceBetween = Input.mousePosition - lastMouseCoordinate;
            lastMouseCoordinate = Input.mousePosition;
            if (spaceBetween.x != 0 || spaceBetween.y != 0)
            {
                Cursor.visible = true;
            }
            else
            {
                if (Input.GetAxisRaw("Vertical") != 0 || Input.GetAxisRaw("Horizontal") != 0)
                {
                    Cursor.visible = false;
                }
            }
        }
    }
}
