/*
 * Spinner overlay that becomes visible after a short delay and closes itself once no request is
 * flagged as running. Static flags let other views keep it invisible (PreventDisplay) or keep it
 * open (ForceDisplay). The static instance is set in Awake and cleared in OnDestroy.
 */
using UI;
using UnityEngine;

/// <summary>
/// View for displaying that the app is waiting for server response.
/// </summary>
public class ProcessingModal : View
{
	[SerializeField] private CanvasGroup canvasGroup = null;
	[SerializeField] private RectTransform roulette = null;
	[SerializeField] private float angle = 0f;
	[SerializeField] private float rotateDelay = 0f;
	[SerializeField] private float delayBeforeShowing = 0.2f;
	public static bool PreventDisplay = false;
	public static bool ForceDisplay = false;
	public static bool IsProcessingRequest = false;

	private static ProcessingModal instance;
	private float delayTimer;
	private float rotateTimer;

	public static ProcessingModal Instance
	{
		get { return instance; }
	}

	#region MonoBehaviourFunctions

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		canvasGroup.alpha = 0;
	}

	private void OnDestroy()
	{
		// When the modal goes away, this hides the home screen's loading background if a
		// HomeScreen exists.
		ShowLoadingBg(false);

		instance = null;
	}

	private void Update()
	{
		// For the first delayBeforeShowing seconds (0.2 by default) the modal stays transparent,
		// as set in Start, so quick requests never flash it.
		if (delayTimer < delayBeforeShowing)
		{
			delayTimer += Time.deltaTime;
		}
		else
		{
			if (!PreventDisplay)
			{
				canvasGroup.alpha = 1f;
			}

			rotateTimer += Time.deltaTime;
			if (rotateTimer > rotateDelay)
			{
				roulette.Rotate(0, 0, angle);
				// Subtracting keeps the leftover time: with rotateDelay 0.1 and a timer of 0.13,
				// it rotates once and keeps 0.03.
				rotateTimer -= rotateDelay;
			}

			// Runs only after the delay: closes every ProcessingModal view once neither processing
			// flag is set and ForceDisplay is off.
			if (!IsProcessingRequest && !WebCallManager.IsProcessingRequest && !ForceDisplay)
				UIManager.ForceCloseAllViewOfType<ProcessingModal>();
		}
	}
	#endregion //MonoBehaviourFunctions

	public static void ShowLoadingBg(bool show)
	{
		var homeScreen = UIManager.GetInstance<HomeScreen>();
		if (homeScreen != null)
		{
			homeScreen.ShowLoadingBg(show);
		}
	}
}
