/*
 * Runs a timed multiple-choice quiz. Start loads the question list and the per-answer time,
 * StartNextQuestion builds shuffled answer items, and Update counts down until a pick or a timeout
 * reaches OnAnswerSelected. That handler freezes the timer and marks every item. ValidateAnswer
 * then waits three seconds before it either advances or ends. EndTrivia posts the result through
 * PromoManager, and once the post callback arrives it opens the won or failed screen, closing this
 * view only after that screen reports itself shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DRAVAVELTriviaQuestionScreen : View
{
	[SerializeField]
	private GameObjectRef itemTemplate;
	[SerializeField]
	private RawImage logoImg;
	[SerializeField]
	private Image timerImg;
	[SerializeField]
	private TextMeshProUGUI timerTmp;
	[SerializeField]
	private TextMeshProUGUI questionIdTmp;
	[SerializeField]
	private TextMeshProUGUI questionTmp;
	[SerializeField]
	private Transform itemContainer;

	/// <summary>
	/// Filled once in Start. questionId indexes it, and StartNextQuestion relies on questionId
	/// being below its Count.
	/// </summary>
	private List<TriviaQuestion> questions;
	private int questionId;
	/// <summary>
	/// Localized label. StartNextQuestion replaces any [x] in it with the 1-based question number,
	/// so questionId 0 shows as 1.
	/// </summary>
	private string questionIdLoc;

	/// <summary>
	/// Gates Update. It is true from StartNextQuestion until an answer or timeout, so the timeout
	/// path in Update fires at most once per question.
	/// </summary>
	private bool isTimerActive;
	private int totalTime;
	private float timeLeft;
	/// <summary>
	/// Wall-clock start of the current question. Remaining time is recomputed from it every frame
	/// rather than decremented.
	/// </summary>
	private DateTime startDate;

	/// <summary>
	/// Answer items currently under itemContainer, in shuffled display order; rebuilt for each
	/// question.
	/// </summary>
	private List<DRAVAVELTriviaAnswerItem> items;

	/// <summary>
	/// Outcome kept for OnPostTriviaResult, which picks the next screen from this value and does
	/// not use the post callback's arguments.
	/// </summary>
	private bool triviaResult;

	private void Start()
	{
		LocalyticsManager.TagScreen ("trivia_screen");

		Dictionary<string, string> tags = new Dictionary<string, string>();
		tags.Add("screen_views", "trivia_screen");
		LocalyticsManager.TagEvent("screen_views", tags);
		
		// The selection screen sets ForceDisplay to true while it waits to open this view, so it
		// is reset here.
		ProcessingModal.ForceDisplay = false;

		// Without a campaign logo the logo image is left as configured.
		if (Manager<PromoManager>.Instance.ActiveTriviaCampaign.logo != null)
		{
			logoImg.texture = Manager<PromoManager>.Instance.ActiveTriviaCampaign.logo.texture;
			logoImg.color = Color.white;
		}

		questions = Manager<TriviaManager>.Instance.GetQuestionList();
		questionIdLoc = LocalizationManager.GetText ("DRAVAVEL", "DRAVAVEL_Trivia_Question");

		questionId = 0;

		isTimerActive = false;
		totalTime = Manager<TriviaManager>.Instance.config.secondPerAnswer;

		StartNextQuestion ();
	}

	private void Update()
	{
		if (!isTimerActive)
		{
			return;
		}

		UpdateTimerDisplay ();

		// timeLeft was just clamped to zero, so reaching it counts as a timeout with no answer
		// chosen. OnAnswerSelected then clears isTimerActive.
		if (timeLeft <= 0)
		{
			OnAnswerSelected (this, false, true);
		}
	}

	private void Close()
	{
		UIManager.CloseView(this);
	}

	private void UpdateTimerDisplay()
	{
		// Example: totalTime 10 with 3.4 s elapsed gives timeLeft 6.6, shown as 7, with the fill
		// at (10 - 6.6) / 10 = 0.34. Past 10 s the clamp holds timeLeft at 0 and the fill at 1.
		timeLeft = totalTime - (float)(DateTime.Now - startDate).TotalSeconds;
		timeLeft = timeLeft < 0 ? 0 : timeLeft;

		timerTmp.text = Mathf.CeilToInt(timeLeft).ToString();
		timerImg.fillAmount = (totalTime - timeLeft) / totalTime;
	}

	private void ProceedToNextQuestion()
	{
		// Increments first, so the Count check tests the next index. Old items are destroyed only
		// when another question follows; after the last question they stay in place while the
		// result is posted.
		questionId++;
		if (questionId < questions.Count)
		{
			for (int i = 0; i < items.Count; i++)
			{
				Destroy (items [i].gameObject);
			}

			items.Clear ();

			StartNextQuestion ();
		}
		else
		{
			EndTrivia (true, false);
		}
	}

	private void StartNextQuestion()
	{
		// The timer restarts before the items exist. Calling UpdateTimerDisplay here shows the
		// full time at once instead of waiting for the next frame.
		isTimerActive = true;
		startDate = DateTime.Now;
		UpdateTimerDisplay ();

		questionIdTmp.text = questionIdLoc.Replace("[x]", (questionId+1).ToString());
		questionTmp.text = questions [questionId].question;

		List<DRAVAVELTriviaAnswerItem> pendingItems = new List<DRAVAVELTriviaAnswerItem> ();
		// The right answer is always built first; the shuffle below hides that order.
		pendingItems.Add (CreateItem(true, questions [questionId].rightAnswer));
		for(int i = 0; i<questions[questionId].wrongAnswer.Count; i++)
		{
			pendingItems.Add (CreateItem (false, questions [questionId].wrongAnswer[i]));
		}

		items = new List<DRAVAVELTriviaAnswerItem> ();

		int count = pendingItems.Count;
		// Each pass draws a random remaining item, adds it and removes it from the pool, so every
		// answer is added exactly once. With four answers the pool shrinks 4, 3, 2, 1, and
		// Random.Range's exclusive upper bound keeps the index valid.
		for (int i = count-1; i >= 0; i--)
		{
			int randInt = UnityEngine.Random.Range (0, pendingItems.Count);
			AddItem (pendingItems [randInt]);
			pendingItems.RemoveAt (randInt);
		}
	}

	private DRAVAVELTriviaAnswerItem CreateItem(bool isRight, string answer)
	{
		GameObject itemGo = Instantiate(itemTemplate.Object);
		DRAVAVELTriviaAnswerItem item = itemGo.GetComponent<DRAVAVELTriviaAnswerItem> ();
		item.Init (isRight, answer);
		// Items report a choice through the two-argument OnAnswerSelected overload.
		item.OnAnswerSelected += OnAnswerSelected;

		return item;
	}

	private void AddItem(DRAVAVELTriviaAnswerItem item)
	{
		// Passing false keeps the template's local transform values instead of preserving its
		// world position.
		item.transform.SetParent (itemContainer, false);
		items.Add (item);
	}

	private void OnAnswerSelected(object sender, bool isRight)
	{
		OnAnswerSelected (sender, isRight, false);
	}

	/// <summary>
	/// Shared by picks and timeouts. On timeout the sender is this screen, so no item matches it:
	/// only the right answer is highlighted and the rest show notSelected.
	/// </summary>
	private void OnAnswerSelected(object sender, bool isRight, bool timeUp)
	{
		isTimerActive = false;

		for (int i = 0; i < items.Count; i++)
		{
			if (items [i].IsRight)
			{
				items [i].SetState (EAnswerState.right);
			} else if (items[i] == sender)
			{
				items [i].SetState (EAnswerState.wrong);
			} else
			{
				items [i].SetState (EAnswerState.notSelected);
			}
		}

		// Runs as a coroutine so the highlighted states stay visible during its delay.
		StartCoroutine (ValidateAnswer (isRight, timeUp));
	}

	private IEnumerator ValidateAnswer(bool isRight, bool timeUp)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		// The analytics key is the lowercased question id, and the value comes from
		// GetResultTagValue.
		payload.Add(questions[questionId].question.id.ToLower(), GetResultTagValue(isRight, timeUp));
		LocalyticsManager.TagEvent("trivia_questions", payload);

		yield return new WaitForSeconds (3.0f);

		// When cheatPassAllQuestion is set, any outcome advances, including a wrong answer or a
		// timeout.
		if (isRight || Manager<TriviaManager>.Instance.cheatPassAllQuestion)
		{
			ProceedToNextQuestion();
		}
		else
		{
			EndTrivia (false, timeUp);
		}
	}

	/// <summary>
	/// isRight wins over timeUp, giving success, fail_time_out or fail_wrong_answer. EndTrivia
	/// reuses it with isSuccess for the overall status.
	/// </summary>
	private string GetResultTagValue(bool isRight, bool timeUp)
	{
		if (isRight)
		{
			return "success";
		}
		else if (timeUp)
		{
			return "fail_time_out";
		}
		else
		{
			return "fail_wrong_answer";
		}
	}

	private void EndTrivia(bool isSuccess, bool timeUp)
	{
		Dictionary<string, string> eventTags = new Dictionary<string, string>();
		eventTags.Add("status", GetResultTagValue(isSuccess, timeUp));
		LocalyticsManager.TagEvent("trivia", eventTags);

		triviaResult = isSuccess;

		// The loading overlay covers the wait for PostTriviaResult, which is given 10 seconds.
		ProcessingModal.ForceDisplay = true;
		UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);

		// Subscribes before posting so the callback cannot arrive unheard. The handler
		// unsubscribes itself because the event is static.
		PromoManager.OnPostTriviaResult += OnPostTriviaResult;

		Manager<PromoManager>.Instance.PostTriviaResult(isSuccess, 10.0f);
	}

	private void OnPostTriviaResult(bool success, string error)
	{
		PromoManager.OnPostTriviaResult -= OnPostTriviaResult;

		if (triviaResult)
		{
			ShowTriviaWon();
		}
		else
		{
			ShowTriviaFailed();
		}
	}

	private void ShowTriviaWon()
	{
		UIManager.OnShowedView += OnTriviaWonShowed;

		DRAVAVELCompletedScreenInfo viewInfo = new DRAVAVELCompletedScreenInfo(false);
		UIManager.ShowView<DRAVAVELCompletedScreen>(ViewLayers.Prompt, viewInfo);
	}

	private void OnTriviaWonShowed(IView screen, IViewInfo viewInfo)
	{
		// OnShowedView fires for every view, so the type check limits this to the completed screen
		// before it unsubscribes and closes this view.
		if (screen.GetType() == typeof(DRAVAVELCompletedScreen))
		{
			UIManager.OnShowedView -= OnTriviaWonShowed;

			Close();
		}
	}

	private void ShowTriviaFailed()
	{
		UIManager.OnShowedView += OnTriviaFailedShowed;

		UIManager.ShowView<DRAVAVELFailedScreen>(ViewLayers.Prompt);
	}

	private void OnTriviaFailedShowed(IView screen, IViewInfo viewInfo)
	{
		// Same pattern as the won path, keyed on the failed screen's type.
		if (screen.GetType() == typeof(DRAVAVELFailedScreen))
		{
			UIManager.OnShowedView -= OnTriviaFailedShowed;

			Close();
		}
	}
}
