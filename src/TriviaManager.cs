/*
 * Builds a random trivia round for the selected brand: it copies that brand's questions, then
 * draws up to config.numQuestionAsked of them without repeats, and cheatPassAllQuestion draws them
 * all in shuffled order.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriviaManager : Manager<TriviaManager>
{
    public bool cheatPassAllQuestion = false;

    public TriviaConfig				config;
	public List<TriviaBrand>		triviaList;
	private EBrand					selectedBrand;
	public EBrand SelectedBrand { get { return selectedBrand; } set { selectedBrand = value; } }

	public List<TriviaQuestion>		GetQuestionList()
	{
		List<TriviaQuestion> questionList = new List<TriviaQuestion>();
		foreach(TriviaQuestion question in GetTriviaForBrand(selectedBrand).questions)
		{
			questionList.Add (question);
		}
		int numQuestion = config.numQuestionAsked;

		if (cheatPassAllQuestion)
		{
			numQuestion = questionList.Count;
		}

		List<TriviaQuestion> triviaSetup = new List<TriviaQuestion>();
		// Stops early when the pool runs out, so asking for 5 from a brand with 3 questions
		// returns 3; Random.Range with int bounds excludes the upper one, so randomIndex stays
		// inside the list.
		for(int i = 0; i < numQuestion && questionList.Count > 0; i++)
		{
			int randomIndex = Random.Range(0, questionList.Count);
			triviaSetup.Add(questionList[randomIndex]);
			questionList.RemoveAt(randomIndex);
		}

		return triviaSetup;
	}

	private TriviaBrand GetTriviaForBrand(EBrand brand)
	{
		for (int i = 0; i < triviaList.Count; i++)
		{
			if (triviaList[i].brand == brand)
				return triviaList[i];
		}
		return null;
	}
}
