using System;
using UnityEngine;

namespace Logic
{
	/// <summary>
	/// Changes the active state of a game object.
	/// </summary>
	public class GameObjectActiveStateAction : LogicStateAction
	{
		/// <summary>
		/// The path to the target.
		/// </summary>
		/// <remarks>
		/// Relative to the root, separated by '/', where ".." moves to the parent.
		/// </remarks>
		public string path;

		public bool activate;

		public override void Play(GameObject root)
		{
			string[] pathParts = path.Split(new char[] { '/' });
			Transform target = root.transform;
			for (int i = 0;i < pathParts.Length; ++i)
			{
				if (pathParts[i] == "..")
				{
					if (target.parent != null)
					{
						target = target.parent;
					}
				}
				else
				{
					Transform child = target.Find(pathParts[i]);
					if (child == null)
					{
						return;
					}
					target = child;
				}
			}

			if (target == null)
			{
				return;
			}

			target.gameObject.SetActive(activate);
		}
	}
}
