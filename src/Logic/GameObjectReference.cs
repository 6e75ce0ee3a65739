/*
 * Serializable reference to a GameObject through its ObjectID GUID, so the link can be saved as
 * data instead of a direct object reference. Implicit conversions go both ways: assigning a
 * GameObject captures its ID, name and current level, and reading it back looks the GUID up
 * through ObjectID.GetObject.
 */
using System;
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A reference to a game object using an ID.
    /// </summary>
    [Serializable]
    [AdvancedInspector]
    public class GameObjectReference
    {
        public string name;

        /// <summary>
        /// The GUID is stored as raw bytes so Unity can serialize it.
        /// </summary>
        [SerializeField]
        byte[] id = new byte[0];

        public string characterID = string.Empty;
        public string scene = string.Empty;

        public Guid ID
        {
            get
            {
                // Any length other than 16, including the default empty array, reads as
                // Guid.Empty.
                if (id.Length != 16)
                {
                    return Guid.Empty;
                }

                return new Guid(id);
            }
            set
            {
                id = value.ToByteArray();
            }
        }

		public static implicit operator GameObject(GameObjectReference reference)
		{
			// The lookup happens on every conversion, and it resolves to null when no active
			// object in the scene carries this GUID.
			return ObjectID.GetObject(reference.ID);
		}

		public static implicit operator GameObjectReference(GameObject gameObject)
		{
			GameObjectReference reference = new GameObjectReference();
			if (gameObject != null)
			{
				// An object without ObjectID metadata yields Guid.Empty here, and that reference
				// then resolves to null.
				reference.ID = ObjectID.GetID(gameObject);
				reference.name = gameObject.name;
				// Records the name of the level loaded at the time of conversion, not necessarily
				// the scene the object belongs to.
				reference.scene = Application.loadedLevelName;
			}
			else
			{
				reference.ID = Guid.Empty;
				reference.name = string.Empty;
                reference.scene = string.Empty;
			}

			return reference;
		}
    }
}
