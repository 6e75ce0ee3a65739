/*
 * Metadata component that gives a GameObject a persistent GUID, together with static lookups from
 * GUID to object. GetID reads the ObjectID entry stored under TAG in the object's Metadata.
 * GetObject uses a cached dictionary while the game is playing and scans every loaded object in
 * the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Stores a unique identifier for a game object.
    /// </summary>
    [Serializable]
    public class ObjectID : ScriptableObject
    {
        public const string TAG = "ObjectID";

        [SerializeField]
		byte[] id = new byte[0];
		public Guid ID
		{
			get
			{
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

		/// <summary>
		/// This static cache is shared by every lookup made in play mode and is only rebuilt by
		/// Refresh.
		/// </summary>
		static Dictionary<Guid, GameObject> objects = new Dictionary<Guid, GameObject>();

		public static void Refresh()
		{	// Load the key table.
			objects.Clear();

			// FindObjectsOfTypeAll also returns assets and hidden objects, so only objects that
			// are active in a scene are kept.
			GameObject[] gameObjects = Resources.FindObjectsOfTypeAll<GameObject>();
			foreach (GameObject obj in gameObjects)
			{
				if (!obj.ActiveInScene())
				{
					continue;
				}
				Guid id = GetID(obj);
				// When two objects share a GUID, the first one found is kept and the later ones
				// are skipped.
				if (id == Guid.Empty || objects.ContainsKey(id))
				{
					continue;
				}

				objects.Add(id, obj);
			}
		}

		public static Guid GetID(GameObject o)
		{
			if (o == null)
			{
				return Guid.Empty;
			}

			Metadata metadata = Metadata.GetComponent(o);
			if (metadata == null)
			{
				return Guid.Empty;
			}

			ScriptableObject component;
			if (!metadata.Data.TryGetValue(TAG, out component))
			{
				return Guid.Empty;
			}

			ObjectID store = component as ObjectID;
			if (store == null)
			{
				return Guid.Empty;
			}

			return store.ID;
		}

		public static GameObject GetObject(Guid id)
		{
			if (Application.isPlaying)
			{
				// The cache is built lazily on first use. An ID that is not in a non-empty cache
				// returns null without a rebuild, so objects added later are missed until Refresh
				// is called.
				if (objects == null || objects.Count == 0)
				{
					Refresh();
				}
                if (!objects.ContainsKey(id))
                {
                    return null;
                }
                return objects[id];
			}

            // Outside play mode every call scans all loaded objects and returns the first one with
            // a matching GUID.
            GameObject[] gameObjects = Resources.FindObjectsOfTypeAll<GameObject>();
            foreach (GameObject obj in gameObjects)
            {
				if (!obj.ActiveInScene())
                {
                    continue;
                }

                Guid gId = GetID(obj);
                if (gId == Guid.Empty)
                {
                    continue;
                }

                if (gId == id)
                {
                    return obj;
                }
            }

			return null;
		}
    }
}
