/*
 * Lever that flips isActive on each activation and plays a sound chosen from the state before the
 * flip. It calls Switch on linked objects that carry ISwitchable, and queues a 60° rod turn that
 * UpdateVisual plays out over the following frames.
 */
using UnityEngine;

public class SwitchObject : InteractObject
{
    public bool isActive;
    [SerializeField] private GameObject rod;
    public bool useDefaultAnimation = true;
    private float angleRotation;
    [SerializeField] private float rotateSpeed;


    // Start is called before the first frame update
    void Start()
    {
        Toolbox.Instance.Get<AudioManager>().Load("ButtonObjectOn", "LevelsSounds/Interactiv/Button/ButtonOn");
        Toolbox.Instance.Get<AudioManager>().Load("ButtonObjectOff", "LevelsSounds/Interactiv/Button/ButtonOff");

        base.Start();

        // Overrides any inspector value, so every switch starts off.
        isActive = false;
        angleRotation = 0;

    }

    // Update is called once per frame
    void Update()
    {
        base.Update();

        if (useDefaultAnimation) { 
            UpdateVisual();
        }
    }

    private void UpdateVisual()
    {
        // angleRotation holds the rotation still owed: positive while turning on, negative while
        // turning off. Each frame moves up to rotateSpeed × deltaTime toward 0 and trims the last
        // step so it lands exactly; for example, 1° owed with a 2.4° step rotates 1°. Toggling
        // mid-turn with 30° owed leaves -30°, so the rod turns back from where it is.
        if (angleRotation != 0)
        {
            float speed = rotateSpeed * Time.deltaTime;

            if (isActive)
            {
                angleRotation -= speed;
                if (angleRotation < 0)
                {
                    speed += angleRotation;
                    angleRotation = 0;
                }
                rod.transform.Rotate(transform.right, speed);
            }
            else
            {
                angleRotation += speed;
                if (angleRotation > 0)
                {
                    speed -= angleRotation;
                    angleRotation = 0;
                }
                rod.transform.Rotate(transform.right, -speed);
            }
        }
    }

    public override void Activate()
    {
        if (isActive)
        {
            Toolbox.Instance.Get<AudioManager>().Play("ButtonObjectOn", Camera.main.gameObject, "InGame/MainSFX", false, true);
        }else
        {
            Toolbox.Instance.Get<AudioManager>().Play("ButtonObjectOff", Camera.main.gameObject, "InGame/MainSFX", false, true);
        }

        isActive = !isActive;

        angleRotation += isActive ? 60 : -60;

        foreach (GameObject i in interactableObjects)
        {
            var interface_obj = i.GetComponent<ISwitchable>();
            if (interface_obj != null)
            {
                interface_obj.Switch();
            }
        }
    }
}
