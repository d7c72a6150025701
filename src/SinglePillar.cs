/*
 * An interactable pillar whose body turns 120 degrees about y over 1.5 seconds each time it is
 * activated. currentNumber cycles 1, 2, 3, 1. The pillar is usable only when it is not turning and
 * its parent PuzzlePillar is not completed. Start loads a slide sound chosen by objectType.
 * Activate plays the sound and starts the turn, and Update finishes the turn and stops the sound.
 */
using UnityEngine;

public class SinglePillar : InteractObject
{
    private enum ObjectType
    {
        Metal, Rock
    }
    #region Attributes
    public GameObject body;
    public int currentNumber;
    public bool isRotating;
    private float rotationScale;

    [SerializeField]
    private ObjectType objectType = ObjectType.Rock;

    private Vector3 currentTransfo;
    private Vector3 wantedTransfo;
    private float timer;
    #endregion

    #region Methods
    public override void Activate()
    {
        Singleton<Toolbox>.Instance.Get<AudioManager>().Play("PillarSlide", gameObject, "InGame/SecondarySFX");

        currentTransfo = body.transform.rotation.eulerAngles;
        // Yaw decreases by rotationScale; Start sets it to 120.
        wantedTransfo = new Vector3(currentTransfo.x, currentTransfo.y - rotationScale, currentTransfo.z);
        timer = 0;
        isRotating = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs InteractObject's Start as well, before this setup.
        base.Start();

        // The sound path uses the enum name, so Rock loads ".../Pillar/Rock Slide".
        Singleton<Toolbox>.Instance.Get<AudioManager>().Load("PillarSlide", "LevelsSounds/Interactiv/Pillar/" + objectType.ToString() + " Slide");

        rotationScale = 120;
        currentNumber = 1;
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();

        // Expects a PuzzlePillar on this object or above it, looked up every frame.
        if(!isRotating && !GetComponentInParent<PuzzlePillar>().isCompleted)
		{
            SetIsUsable(true);
		}
		else
		{
            SetIsUsable(false);
		}
        
		if(isRotating) 
        {
            timer += Time.deltaTime / 1.5f;
            // The Euler vectors are lerped directly, and Vector3.Lerp clamps t at 1. The last
            // frame snaps to the exact target below.
            body.transform.rotation = Quaternion.Euler(Vector3.Lerp(currentTransfo, wantedTransfo, timer));

            if (timer >= 1)
            {
                body.transform.rotation = Quaternion.Euler(wantedTransfo);
                isRotating = false;
                Singleton<Toolbox>.Instance.Get<AudioManager>().Stop("PillarSlide");
                // Three steps make a full turn (3 x 120 = 360), so the number wraps after 3.
                currentNumber++;
                if (currentNumber > 3)
                {
                    currentNumber = 1;
                }
            }
        }
    }
    #endregion
}
