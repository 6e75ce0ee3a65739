/*
 * Shows trivia rules from TriviaConfig and the campaign logo, then lets the player pick a brand. A
 * pick stores the brand on TriviaManager, locks the buttons behind a loading overlay and asks
 * PromoManager to start the trivia. The static callback then opens the question screen on success
 * or a no-pass popup otherwise. This view closes only after UIManager reports the next view shown
 * or the popup closed.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DRAVAVELTriviaSelectionScreen : View
{
	[SerializeField]
	private RawImage logoImg;

	[SerializeField]
	private TextMeshProUGUI numQuestionTmp;
	[SerializeField]
	private TextMeshProUGUI timeAvailableTmp;

	[SerializeField]
	private List<UButton> brandBtns;

	void Start()
	{
		LocalyticsManager.TagScreen ("trivia_selection_screen");

		Dictionary<string, string> tags = new Dictionary<string, string>();
		tags.Add("screen_views", "trivia_selection_screen");
		LocalyticsManager.TagEvent("screen_views", tags);
		
		// The same dictionary is cleared and reused for the trivia flow event.
		tags.Clear();
		tags.Add("flow", "started");
		LocalyticsManager.TagEvent("trivia", tags);

		ProcessingModal.ForceDisplay = false;

		numQuestionTmp.text = Manager<TriviaManager>.Instance.config.numQuestionAsked.ToString();
		timeAvailableTmp.text = Manager<TriviaManager>.Instance.config.secondPerAnswer.ToString();

		if (Manager<PromoManager>.Instance.ActiveTriviaCampaign.logo != null)
		{
			logoImg.texture = Manager<PromoManager>.Instance.ActiveTriviaCampaign.logo.texture;
			logoImg.color = Color.white;
		}
	}

	/// <summary>
	/// brand is the integer passed by the UI and is cast straight to EBrand.
	/// </summary>
	public void OnBrandSelected(int brand)
	{
		Manager<TriviaManager>.Instance.SelectedBrand = (EBrand)brand;

		Dictionary<string, string> tags = new Dictionary<string, string>();
		tags.Add("brand", ((EBrand)brand).ToString());
		LocalyticsManager.TagEvent("trivia", tags);

		ChangeScreen (true);

		// OnPostTriviaStart removes itself on its first call.
		PromoManager.OnPostTriviaStart += OnPostTriviaStart;

		Manager<PromoManager>.Instance.PostTriviaStart(10.0f, true);
	}

	private void OnPostTriviaStart(bool success, string error)
	{
		PromoManager.OnPostTriviaStart -= OnPostTriviaStart;

		if (success)
		{
			ShowTrivia ();
		} else
		{
			ShowNoPass();
		}
	}

	private void ShowTrivia()
	{
		UIManager.OnShowedView += OnTriviaShowed;
		UIManager.ShowView<DRAVAVELTriviaQuestionScreen> (ViewLayers.Prompt);
	}

	private void OnTriviaShowed(IView screen, IViewInfo viewInfo)
	{
		if (screen.GetType() == typeof(DRAVAVELTriviaQuestionScreen))
		{
			UIManager.OnShowedView -= OnTriviaShowed;

			Close ();
		}
	}

	private void ShowNoPass()
	{
		PromoCampaign campaign = Manager<PromoManager>.Instance.ActiveTriviaCampaign;

		// The popup text comes from the campaign's noMoreItem entry.
		DRAVAVELGenericPopupInfo viewInfo = new DRAVAVELGenericPopupInfo(campaign.noMoreItem.title, campaign.noMoreItem.description, campaign.noMoreItem.ctaTitle);

		UIManager.OnClosedView += OnNoPassClosed;
		UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal, viewInfo);
	}

	private void OnNoPassClosed(IView screen, IViewInfo viewInfo)
	{
		if (screen.GetType() == typeof(DRAVAVELGenericPopup))
		{
			UIManager.OnClosedView -= OnNoPassClosed;

			// Releases the campaign image only once the popup reports closed, then closes this
			// view.
			Manager<PromoManager>.Instance.ActiveTriviaCampaign.ReleaseImage();

			Close ();
		}
	}

	private void Close()
	{
		UIManager.CloseView (this);
	}

	private void ChangeScreen(bool displayLoading)
	{
		LockInput (true);

		if (displayLoading)
		{
			ProcessingModal.ForceDisplay = true;
			UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
		}
	}

	private void LockInput(bool isLocked)
	{
		// Disables the UButton components rather than their GameObjects, so the buttons stay
		// visible.
		for (int i = 0; i<brandBtns.Count; i++)
		{
			brandBtns [i].enabled = !isLocked;
		}
	}
}
