/*
 * Rotates a block through a list of CRotate steps: each step turns the object about its chosen
 * local axes at speed degrees per second until its local angles lie within 1 of the step's target
 * angle, then moves to the next step, wrapping to the first when isLoop is set or clearing isActiv
 * otherwise. Start can randomize the first step's direction, speed and axes, and the starting
 * orientation.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;

/// <summary>
/// One rotation step: the axis flags pick the local axes, angle is the target in degrees whose sign
/// sets the turning direction, and speed is in degrees per second.
/// </summary>
[System.Serializable]
public class CRotate
{
    public bool AxisY = false;
    public bool AxisZ = false;
    public bool AxisX = true;
    public float angle = 1f;
    public float speed = 10f;
}

public class RotateBloc : TransformBloc
{
    public bool isLoop = true;
    private int currentRotation = 0;
    [SerializeField]public List<CRotate> m_Rotate = new List<CRotate>();
    [SerializeField] private bool IsrandRotate = false;
    [SerializeField] private bool IsrandSpeed = false;
    [SerializeField] private bool IsrandSens = false;

    void Start()
    {
        if (IsrandSens)
        {
            // Integer Random.Range excludes its maximum, so this gives 0 or 1 and the angle
            // becomes -1 or 1.
            int nRand = UnityEngine.Random.Range(0, 2);
            m_Rotate[currentRotation].angle = nRand == 0 ? -1 : 1;
        }
        if (IsrandSpeed)
        {
            // Integer range with an excluded maximum, so speed is 3, 4 or 5.
            m_Rotate[currentRotation].speed = UnityEngine.Random.Range(3, 6);
        }
        if (IsrandRotate)
        {
            m_Rotate[currentRotation].AxisX = UnityEngine.Random.Range(0, 2) == 1 ? true : false;
            m_Rotate[currentRotation].AxisY = UnityEngine.Random.Range(0, 2) == 1 ? true : false;
            m_Rotate[currentRotation].AxisZ = UnityEngine.Random.Range(0, 2) == 1 ? true : false;

            // If all three coin flips fail, one axis is forced on so the step still turns.
            if (!m_Rotate[currentRotation].AxisX && !m_Rotate[currentRotation].AxisY && !m_Rotate[currentRotation].AxisZ)
            {
                int Rdm = UnityEngine.Random.Range(1, 4);
                if (Rdm == 1)
                    m_Rotate[currentRotation].AxisX = true;
                else if (Rdm == 2)
                    m_Rotate[currentRotation].AxisY = true;
                else
                    m_Rotate[currentRotation].AxisZ = true;
            }

            Vector3 vRotate;
            // Each starting angle is a whole number from 0 to 360.
            vRotate.x = UnityEngine.Random.Range(0,361);
            vRotate.y = UnityEngine.Random.Range(0,361);
            vRotate.z = UnityEngine.Random.Range(0,361);
            transform.Rotate(vRotate);
        }
    }

    void Update()
    {
        // Any state other than MS_PAUSE rotates, including MS_INVALID and MS_STOP.
        if (isActiv && MoveState != EMovState.MS_PAUSE)
        {
            Rotate();
        }
    }

    public void Rotate()
    {
        // Bools convert to 0 or 1; e.g. AxisY alone with angle -90 gives axis (0,-1,0) once the
        // sign is applied, and target (0,-90,0), since the sign is applied twice in the
        // comparison.
        Vector3 rotationAxis = Vector3.right * Convert.ToInt32(m_Rotate[currentRotation].AxisX) + Vector3.up * Convert.ToInt32(m_Rotate[currentRotation].AxisY) + Vector3.forward * Convert.ToInt32(m_Rotate[currentRotation].AxisZ);
        float sens = (m_Rotate[currentRotation].angle) / Mathf.Abs(m_Rotate[currentRotation].angle);
        rotationAxis *= sens;
        // Compares the local rotation's angles, read from -180 to 180, with the target angle; a
        // single looping step skips this and spins forever.
        if (Vector3.Distance(new Vector3(Mathf.DeltaAngle(0, transform.localRotation.eulerAngles.x), Mathf.DeltaAngle(0, transform.localRotation.eulerAngles.y), Mathf.DeltaAngle(0, transform.localRotation.eulerAngles.z)),rotationAxis * m_Rotate[currentRotation].angle * sens ) >= 1f
            || isLoop && m_Rotate.Count == 1)
        {
            transform.Rotate(rotationAxis * m_Rotate[currentRotation].speed * Time.deltaTime);
        }
        else
        {
            if (currentRotation < m_Rotate.Count - 1)
                currentRotation++;
            else
            {
                if (isLoop)
                    currentRotation = 0;
                else
                    isActiv = false;
            }
        }
    }
}
