/*
 * Asset of trivia numbers; the screens read numQuestionAsked and secondPerAnswer.
 */
using UnityEngine;

[CreateAssetMenu]
public class TriviaConfig : ScriptableObject
{
	public int numQuestionAsked;
	public int secondPerAnswer;
	public int secondForSelection;
}
