/*
 * Tracks whether input comes from a joystick or the keyboard, treating a joystick as present when
 * the first reported joystick name is non-empty. It rechecks once every 50 frames. hasChanged is
 * raised only for the frame in which the type flips, so readers must poll it later in that same
 * frame, such as from LateUpdate.
 */
using UnityEngine;

public class ControllerManager : MonoBehaviour
{
    public enum ControllerType { None, Keyboard, Joystick }
    public ControllerType controllerType;

    public bool hasChanged;

    private int frameCount = 0;
    private int nbFrameInterTest = 50;

    private void Awake()
    {
        frameCount = 0;
        TestControllerType();
    }

    // Update is called once per frame
    void Update()
    {
        // Cleared at the start of every Update, so the change set by the test in Awake is cleared
        // in this component's first Update.
        hasChanged = false;

        if(frameCount % nbFrameInterTest == 0)
        {
            TestControllerType();
        }

        frameCount++;
        // Wraps back to 0 before the counter can overflow; frame 0 counts as a test frame.
        if(frameCount == int.MaxValue)
        {
            frameCount = 0;
        }
    }

    private void TestControllerType()
    {
        if(controllerType == ControllerType.None)
        {
            if (Input.GetJoystickNames().Length != 0 && Input.GetJoystickNames()[0].Length != 0)
            {
                controllerType = ControllerType.Joystick;
                hasChanged = true;
            }
            else
            {
                controllerType = ControllerType.Keyboard;
                hasChanged = true;
            }
            return;
        }

        if(controllerType == ControllerType.Keyboard)
        {
            if (Input.GetJoystickNames().Length != 0 && Input.GetJoystickNames()[0].Length != 0)
            {
                controllerType = ControllerType.Joystick;
                hasChanged = true;
                return;
            }
        }else if(controllerType == ControllerType.Joystick)
        {
            if (!(Input.GetJoystickNames().Length != 0 && Input.GetJoystickNames()[0].Length != 0))
            {
                controllerType = ControllerType.Keyboard;
                hasChanged = true;
                return;
            }
        }
        
    }
}
