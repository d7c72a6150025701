/*
 * Declares two parameterless calls, Activ and Desactiv, for implementers.
 */
using UnityEngine;

public interface IILeverInteractable
{
    void Activ();
    void Desactiv();
}
