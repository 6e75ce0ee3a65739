/*
 * Maps quality categories to GameObject references, with a fallback default, for the base
 * quality-reference type to choose from.
 */
using System.Collections.Generic;
using Inspector;
using UnityEngine;

[System.Serializable]
public class GameObjectQualityReference : UQualityReference<GameObject> {

    [SerializeField]
    GameObjectRef defaultReference;

    [SerializeField]
    GameObjectQualityRefDictionary serializedReferences = new GameObjectQualityRefDictionary();
    [System.Serializable]
    class GameObjectQualityRefDictionary : UDictionary<QualityManager.Category, GameObjectRef> { }

    protected override UWeakReference<GameObject> DefaultReference {
        get { return defaultReference; }
    }

    protected override Dictionary<QualityManager.Category, UWeakReference<GameObject>> References {
        get {
            // Built lazily from the serialized dictionary on first access and then cached, so
            // later edits to serializedReferences are not seen; Dictionary.Add throws on a
            // duplicate key.
            if(references == null) {
                references = new Dictionary<QualityManager.Category, UWeakReference<GameObject>>();

                foreach (KeyValuePair<QualityManager.Category, GameObjectRef> reference in serializedReferences) {
                    references.Add(reference.Key, reference.Value);
                }
            }
            return references;
        }
    }
}
