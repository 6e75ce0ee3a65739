/*
 * Points at a GameObject in one of three ways, chosen by type: through an actor's instance,
 * through an ID-based GameObjectReference, or through a direct object reference. The implicit
 * conversion picks the source that matches type.
 */
using System;
using UnityEngine;

namespace Logic
{
	/// <summary>
	/// References a GameObject one way or the other.
	/// </summary>
	[Serializable]
	public class LogicReference
	{
		public ReferenceType type;
		public GameObject gameObject;
		public GameObjectReference gameObjectReference;
		public LogicActor actor;

		public static implicit operator GameObject(LogicReference reference)
		{
			switch (reference.type)
			{
			case ReferenceType.Actor:
			{
				// An actor that is not set gives null rather than an exception.
				if (reference.actor == null)
				{
					return null;
				}

				return reference.actor.Instance;
			}
			case ReferenceType.Reference:
			{
				return reference.gameObjectReference;
			}
			case ReferenceType.Object:
			{
				return reference.gameObject;
			}
			}

			// A type value that matches none of the cases resolves to null.
			return null;
		}
	}
}
