/*
 * Shrinks a UI image shut and then hands over to ScreenAppear. CloseMenuTab, called on a B press
 * or by the menu controllers, sets isClosing and starts CoroutineMenu. The coroutine narrows
 * actualScale.x each frame until it falls below 0.03, then y. It then resets the image to startPos
 * at full scale, hides it, selects nextSelected, disables this component and enables ScreenAppear.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScreenDisappear : MonoBehaviour
{
    [SerializeField]
    private float closingSpeed = 7f;

    private Vector3 actualScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Keeps the coroutine loop running; cleared once the image is fully closed.
    /// </summary>
    private bool isClosing = true;
    public GameObject image;
    public Vector3 startPos;
    public GameObject nextSelected;
    private RectTransform rectTransform;

    private void Start()
    {
        Toolbox.Instance.Get<AudioManager>().Load("closeScreen", "Menus/UI/closeScreen");
        rectTransform = image.GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (Input.GetButtonDown("ButtonB"))
            CloseMenuTab();
    }

    private IEnumerator CoroutineMenu()
    {
        while (isClosing)
        {
            // At the default speed of 7, each axis takes about 0.14 s to fall from 1 below 0.03.
            if (actualScale.x >= 0.03f)
            {
                actualScale.x -= closingSpeed * Time.deltaTime;
            }
            else if (actualScale.y >= 0.03f)
            {
                actualScale.y -= closingSpeed * Time.deltaTime;
            }
            else
            {
                isClosing = false;
                rectTransform.position = startPos;
                // The scale is restored before hiding, so the image reappears at full size.
                actualScale = new Vector3(1f, 1f, 1f);
                rectTransform.localScale = actualScale;
                rectTransform.gameObject.SetActive(false);
                EventSystem.current.SetSelectedGameObject(nextSelected);
                gameObject.GetComponent<ScreenDisappear>().enabled = false;
                gameObject.GetComponent<ScreenAppear>().enabled = true;
            }

            rectTransform.localScale = actualScale;

            yield return null;
        }
    }

    public void CloseMenuTab(bool playSound = true)
    {
        isClosing = true;
        if (playSound)
            Toolbox.Instance.Get<AudioManager>().Play("closeScreen", gameObject, "Interface", false);

        StartCoroutine(CoroutineMenu());
    }
}
