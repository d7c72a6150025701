/*
 * A lever that, while something touches it and E or ButtonA is pressed, sets every child
 * TransformBloc active and moving and swaps its own material to colorEvent[1]; any child still in
 * MS_INVALID puts colorEvent[0] back each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeverBloc : MonoBehaviour
{
    public List<Material> colorEvent = new List<Material>();
    bool InputKeyActiv;

    private void Awake()
    {

    }

    void Update()
    {
        TransformBloc[] transformBlocs = gameObject.GetComponentsInChildren<TransformBloc>();

        // The press is taken once per contact, since InputKeyActiv is cleared after use and set
        // again only by a new collision.
        if (Input.GetKeyDown(KeyCode.E) || Input.GetAxisRaw("ButtonA") == 1f)
        {
            if (InputKeyActiv)
            {
                gameObject.GetComponent<MeshRenderer>().material = colorEvent[1];
                foreach (TransformBloc i in transformBlocs)
                {
                    i.SetMovState(EMovState.MS_MOVING);
                    i.SetState(true);
                }

                InputKeyActiv = false;
            }
        }
        
            foreach (TransformBloc i in transformBlocs)
      {
            // MS_INVALID is the enum's zero value, so children never switched keep the lever on
            // the first material.
            if(i.MoveState == EMovState.MS_INVALID)
            {
                gameObject.GetComponent<MeshRenderer>().material = colorEvent[0];
                if(gameObject)
                {
                    gameObject.GetComponent<MeshRenderer>().material = gameObject.GetComponent<LeverBloc>().colorEvent[0];
                }
                
            }  
        }
    }

    private void OnCollisionEnter(Collision collision)
    {      
                InputKeyActiv = true;
    }

    private void OnCollisionExit(Collision collision)
    {
                InputKeyActiv = false;
    }
}
