/*
 * Enumerates one null per frame until the animator's current state on the layer has the given
 * name; ends at once when the animator is missing or inactive.
 */
using System.Collections;
using UnityEngine;

public class WaitForAnimatorState : IEnumerable
{
    private Animator animator;
    private string state;
    private int layer;

    public WaitForAnimatorState(Animator animator, string state, int layer)
    {
        this.animator = animator;
        this.state = state;
        this.layer = layer;
    }

    public IEnumerator GetEnumerator()
    {
        while (animator != null && animator.isActiveAndEnabled
            && !animator.GetCurrentAnimatorStateInfo(layer).IsName(state))
        {
            yield return null;
        }
    }
}
