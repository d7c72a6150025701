using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Moves the screen to targetPos, then grows it to targetPos's scale, then hands over to
/// ScreenDisappear.
/// </summary>
public class ScreenAppear: MonoBehaviour
{
    public Vector3 scale;
    public float speedAppear = 0.2f;
    public RectTransform targetPos;
    public GameObject FirstSelected;
    Image gameObjectImage;
    bool isOpening = false;

    // Start is called before the first frame update
    void Start()
    {
        transform.localScale = scale;
        gameObjectImage = transform.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // The first frame after enabling snaps the rotation and starting scale, so reopening the
        // screen replays the animation.
        if (!isOpening)
        {
            transform.rotation = targetPos.rotation; // on change la rotation pour aligner sur la target
            transform.localScale = scale; // on change la taille de l'objet pour O
            gameObjectImage = transform.GetComponent<Image>(); // On récup le component Image de l'objet
            isOpening = true;
        }


        if (isOpening)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos.position, speedAppear); // On fait bouger notre objet vers la target en utilisant lerp


            // Growth starts once the screen is within 10 units of the target on both x and y.
            if (transform.position.x >= targetPos.position.x - 10 && transform.position.x <= targetPos.position.x + 10 && transform.position.y >= targetPos.position.y - 10 && transform.position.y <= targetPos.position.y + 10) // Si la position de notre objet > target - 10 unités et < target + 10
            {
                transform.localScale = Vector3.Lerp(transform.localScale, targetPos.localScale, speedAppear); // On augmente la taille de l'objetqui fait sa taille originelle

                // Once within 0.01 of the target scale, this script turns off and ScreenDisappear
                // takes over.
                if(transform.localScale.x >= targetPos.localScale.x - 0.01 && transform.localScale.y >= targetPos.localScale.y - 0.01 && transform.localScale.x <= targetPos.localScale.x + 0.01 && transform.localScale.y <= targetPos.localScale.y + 0.01)
                {
                    if (FirstSelected != null)
                    {
                        EventSystem.current.SetSelectedGameObject(FirstSelected);
                    }
                    
                    isOpening = false;
                    gameObject.GetComponent<ScreenAppear>().enabled = false;

                    if(gameObject.GetComponent<ScreenDisappear>() != null)
                    {
                        gameObject.GetComponent<ScreenDisappear>().enabled = true;
                    }
                }
            }
        }   
    }
}
