/*
 * Drives a swipeable onboarding carousel. A PageScrollRect reports when a drag starts, updates and
 * ends, and the screen then snaps its content to whole pages, each as wide as the screen, with the
 * Drag coroutine. The page dots and the Next, sign-in and register buttons follow the page under
 * the content. Each page's art is switched on only after a snap lands on a different page.
 * currentPage is shared by the Next button, the drag-end handler and the coroutine, while
 * lastIndex remembers whose art is showing. The first UIManager report that this view was shown
 * starts the intro and the first page's art.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class OnboardingScreen : View
{
    #region Private Fields

    public List<OnboardingPage> onboardingPages;

    private int currentPage = 0;

    [SerializeField]
    private GameObject SignInButton, RegisterButton, NextButton, NextArrow;

    [SerializeField]
    private PageScrollRect scrollElements;

    [SerializeField]
    private HorizontalLayoutGroup scrollContent;

    [SerializeField]
    private GridLayoutGroup grid;

    [SerializeField]
    private List<GameObject> PageDotsList;

    [SerializeField]
    float dragSpeed;

    private float dragStartTime;

    private float dragStartPosition;

    private float dragEndPosition;

    private Vector2 dragVelocity = Vector2.zero;

    private Coroutine dragCoroutine;

    /// <summary>
    /// Blocks further Next clicks until a Drag coroutine reaches its target; in this class only
    /// Drag sets it back to false.
    /// </summary>
    private bool nextTransition;

    /// <summary>
    /// Page whose art Drag last started; it begins at 0, which matches StartAnim(0) on first show.
    /// </summary>
    private int lastIndex;

    #endregion Private Fields

    #region MonoBehaviour Methods

    public override void Init(IViewInfo info)
    {
        LocalyticsManager.TagScreen("onboarding_screen");

        UIManager.OnShowedView += OnShowedView;

        scrollElements.DragStarted += OnDragStarted;
        scrollElements.DragEnded += OnDragEnded;
        scrollElements.DragUpdated += OnDragUpdated;

        // One cell equals the screen width in canvas units, e.g. 1080 px at scale factor 1.5 gives
        // 720, so one page fills the view.
        grid.cellSize = new Vector2(
            Mathf.Round(Screen.width / UIManager.Canvas.scaleFactor),
            grid.cellSize.y
        );

        // Negative right padding of one page width offsets the layout's trailing space so the last
        // page can be centred.
        scrollContent.padding.right = -Mathf.RoundToInt(
            Screen.width / UIManager.Canvas.scaleFactor
        );
    }

    #endregion MonoBehaviour Methods

    #region Private Methods

    public void OnDragStarted()
    {
        // Stops a snap in progress so Drag does not keep moving the content under the user's
        // finger.
        if (dragCoroutine != null)
        {
            StopCoroutine(dragCoroutine);
            dragCoroutine = null;
        }
    }

    public void OnDragUpdated(Vector2 velocity)
    {
        // Zero readings are skipped, so dragVelocity keeps the last real direction for
        // OnDragEnded.
        if (velocity != Vector2.zero)
        {
            dragVelocity = velocity;
        }

        // Dots follow the nearest page while dragging, e.g. x -1700 with 1080-wide cells gives
        // 1.57, which rounds to page 1.
        int index = Mathf.RoundToInt(
            Mathf.Abs(scrollElements.content.transform.localPosition.x) / grid.cellSize.x
        );
        index = Mathf.Clamp(index, 0, onboardingPages.Count - 1);
        ResetPageDots();
        TurnOnPageDots(index);
    }

    public void OnDragEnded()
    {
        Vector3 position = scrollElements.content.transform.localPosition;
        // Floor picks the page whose left edge has been passed, and leftward motion moves one page
        // further: x -1300 with 1080 cells floors to 1, becomes 2 if velocity.x < 0, and snaps to
        // -2160.
        int index = Mathf.FloorToInt(Mathf.Abs(position.x) / grid.cellSize.x);
        if (dragVelocity.x < 0f)
        {
            index += 1;
        }
        index = Mathf.Clamp(index, 0, onboardingPages.Count - 1);
        float newPostiion = index * -grid.cellSize.x;
        currentPage = index;
        CenterOn(newPostiion);
        ResetPageDots();
        TurnOnPageDots(index);
    }

    private void ResetAnims()
    {
        for (int i = 0; i < onboardingPages.Count; i++)
        {
            onboardingPages[i].art.SetActive(false);
        }
    }

    private void StartAnim(int index)
    {
        onboardingPages[index].art.SetActive(true);
    }

    public void CenterOn(float position)
    {
        dragStartPosition = scrollElements.content.transform.localPosition.x;
        dragEndPosition = position;
        dragStartTime = Time.time;

        dragCoroutine = StartCoroutine(Drag());
    }

    private IEnumerator Drag()
    {
        // t is elapsed time over dragSpeed, so dragSpeed is the snap duration in seconds: from 0
        // to -720 with dragSpeed 0.3, the content is at -360 after 0.15 s. Lerp clamps t at 1, so
        // the loop ends within 10 units of the target, and the assignment below lands exactly on
        // it.
        while (
            Mathf.Abs(scrollElements.content.transform.localPosition.x - dragEndPosition) > 10f
        )
        {
            scrollElements.content.transform.localPosition = new Vector3(
                Mathf.Lerp(
                    dragStartPosition,
                    dragEndPosition,
                    (Time.time - dragStartTime) / dragSpeed
                ),
                scrollElements.content.transform.localPosition.y,
                scrollElements.content.transform.localPosition.z
            );
            yield return new WaitForSeconds(0.01f);
        }

        scrollElements.content.transform.localPosition = new Vector3(
            dragEndPosition,
            scrollElements.content.transform.localPosition.y,
            scrollElements.content.transform.localPosition.z
        );
        dragCoroutine = null;
        this.nextTransition = false;

        // Art restarts only when the snap ends on a page other than the one already showing, so
        // snapping back to the same page keeps its art running.
        if (lastIndex != currentPage)
        {
            ResetAnims();
            StartAnim(currentPage);
            lastIndex = currentPage;
        }
    }

    private void ResetPageDots()
    {
        for (int i = 0; i < PageDotsList.Count; i++)
        {
            PageDotsList[i].GetComponent<PageDot>().Toggle(false);
        }
    }

    private void TurnOnPageDots(int index)
    {
        // An index past the last dot returns early and leaves the buttons as they were.
        if (index >= PageDotsList.Count)
        {
            return;
        }

        // NextArrow is only hidden here, once the user has moved past the first page.
        if (index > 0)
        {
            NextArrow.SetActive(false);
        }
        // Index 3 is treated as the final page: Next hides, and sign-in and register appear.
        NextButton.SetActive(index != 3);
        SignInButton.SetActive(index == 3);
        RegisterButton.SetActive(index == 3);

        ResetPageDots();
        PageDotsList[index].GetComponent<PageDot>().Toggle(true);
    }

    void OnDestroy()
    {
        scrollElements.DragStarted -= OnDragStarted;
        scrollElements.DragEnded -= OnDragEnded;
        scrollElements.DragUpdated -= OnDragUpdated;
    }

    #endregion Private Methods

    public void DebugMenu()
    {
    }

    public void Register()
    {
        // The onboarding preference key is saved before the view switches, on both the register
        // and sign-in paths.
        PreferenceKeysManager.Save("INITIAL_ONBOARDING");
        UIManager.ShowView<RegistrationScreen>();
    }

    public void SignIn()
    {
        PreferenceKeysManager.Save("INITIAL_ONBOARDING");
        UIManager.ShowView<SignInScreen>();
    }

    private new void OnShowedView(IView view, IViewInfo info)
    {
        // Reacts only to this view's own type, then unsubscribes so the intro runs once per
        // subscription made in Init.
        if (view.GetType() == this.GetType())
        {
            UIManager.OnShowedView -= OnShowedView;
            animator.SetTrigger("Intro");
            // The current page's art is activated, then all art is reset and page 0's art
            // restarted, leaving only the first page's art on.
            onboardingPages[currentPage].LoadingDone();
            ResetAnims();
            StartAnim(0);
        }
    }

    public void OnNextClicked()
    {
        // Ignores clicks while a snap is running; otherwise it advances one page, e.g. page 1 to 2
        // targets -2 × cell width.
        if (!nextTransition)
        {
            nextTransition = true;
            currentPage++;
            float newPostiion = currentPage * -grid.cellSize.x;
            CenterOn(newPostiion);
            ResetPageDots();
            TurnOnPageDots(currentPage);
        }
    }
}
