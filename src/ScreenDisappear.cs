using UnityEngine;


[RequireComponent(typeof(Animator))]

public class ScreenDisappear : MonoBehaviour
{
    private Animator animator;
    private bool closing;
    private bool isAlreadyClosed;
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        closing = false;
        // Set true when enabled, so Update disables the object in the same frame unless
        // CloseMenuTab runs first.
        isAlreadyClosed = true;
    }

    /// <summary>
    /// Acts only when the requested state differs from the current one, so repeated calls do not
    /// retrigger the animator.
    /// </summary>
    public void CloseMenuTab(bool closing)
    {
        if (this.closing != closing)
        {
            isAlreadyClosed = false;
            this.closing = closing;
            animator.SetBool("closing", this.closing);
        }
    }

    private void Update()
    {

        // Once the non-looping "UI_Anim" state has played to the end, the flag is cleared and the
        // object marked to be disabled.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1
        && !animator.GetCurrentAnimatorStateInfo(0).loop
        && animator.GetCurrentAnimatorStateInfo(0).IsName(
             "UI_Anim"))
        {
            closing = false;
            animator.SetBool("closing", this.closing);
            isAlreadyClosed = true;
        }

        if(isAlreadyClosed)
        {
            this.gameObject.SetActive(false);
        }
    }
}
