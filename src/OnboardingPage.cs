/*
 * Wraps one onboarding page for the screen that owns it. It shows or hides the page together with
 * its indicator dot, reveals the page's art, and passes the end of its outro on to any OnOutroDone
 * subscriber.
 */
using System;
using UnityEngine;

public class OnboardingPage : MonoBehaviour
{
    public GameObject page, dot;

    [SerializeField]
    public GameObject art;

    [NonSerialized]
    public Animator animator;

    public GenericEventHandler OnOutroDone;

    void Start()
    {
        animator = gameObject.GetComponent<Animator>();
    }

    public void Toggle(bool toggle)
    {
        page.SetActive(toggle);
        dot.SetActive(toggle);
    }

    public void LoadingDone()
    {
        art.SetActive(true);
    }

    public void OutroDone()
    {
        if (OnOutroDone != null)
            OnOutroDone();
    }
}
