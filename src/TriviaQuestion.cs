/*
 * One trivia question of a brand: the question, its right answer and the wrong answers offered
 * beside it, all as localized texts.
 */
using System.Collections.Generic;
using Localization;

[System.Serializable]
public class TriviaQuestion
{
    public TextID question;
    public TextID rightAnswer;
    public List<TextID> wrongAnswer = new List<TextID>();
}
