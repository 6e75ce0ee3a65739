/*
 * Asset pairing a brand with its own list of trivia questions.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TriviaBrand : ScriptableObject
{
	public EBrand brand;

	public List<TriviaQuestion> questions;
}
