using UnityEngine;

namespace Logic
{
	/// <summary>
	/// An action will be performed when the state is reached.
	/// </summary>
	public abstract class LogicStateAction : ScriptableComponent
	{
		public abstract void Play(GameObject root);
	}
}
