/*
 * Declares one parameterless Switch call for implementing types.
 */
using UnityEngine;

public interface ISwitchable
{
    void Switch();
}
