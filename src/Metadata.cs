/*
 * Stores string-keyed ScriptableObject values on a GameObject in a hidden serialized component.
 * Callers get it through the static GetComponent, which reuses or adds the component and hides it,
 * then read and write values through Data.
 */
using UnityEngine;
using Inspector;

/// <summary>
/// By default, Unity removes all unknown objects from scenes and assets when it
/// saves them. This prevents us from saving additional Metadata values in a Scene
/// or Asset. As a result, this class allows us to inject Metadata values into a
/// GameObject, even though they are unknown to Unity, by injecting an instance of
/// this class into the hierarchy as a Component. Since we don't need to display
/// it, we set its HideFlags at runtime so it will never show in the inspector.
/// Since it's a component, Unity will happily serialize and save it for us.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("")]
public class Metadata : MonoBehaviour {
	/// <summary>
	/// Serialized so the dictionary is saved with the scene or asset; it may be null until Data is
	/// first read.
	/// </summary>
	[SerializeField]
	MetaDictionary data;

	/// <summary>
	/// Gets the metadata as a MetaDictionary.
	/// </summary>
	/// <value>The data.</value>
	public MetaDictionary Data {
		get {
			// Created on first access, so Data never returns null even before anything has been
			// stored.
			if (data == null) {
				data = new MetaDictionary();
			}
			return data;
		}
	}

	/// <summary>
	/// Marks this Component so Unity never shows it in the inspector,
	/// eliminating the need to manually hide it from being shown as a
	/// Component in a Game Object.
	/// </summary>
	public void OnEnable() {
		hideFlags = HideFlags.HideInInspector;
	}

	/// <summary>
	/// Safely gets a Metadata component from the game object. If the component
	/// doesn't exist, it is created. Always hides the component from being
	/// displayed in the inspector, no matter where it was created.
	/// </summary>
	public static Metadata GetComponent (GameObject go) {
		Metadata metadata = go.GetComponent<Metadata>();
		if (metadata == null) {
			metadata = go.AddComponent<Metadata>();
		}
		// Set here as well so the component is hidden even when OnEnable has not run, such as on
		// an inactive GameObject.
		metadata.hideFlags = HideFlags.HideInInspector;
		return metadata;
	}
	/// <summary>
	/// A serializable Dictionary.
	/// </summary>
	[System.Serializable]
	public class MetaDictionary : UDictionary<string, ScriptableObject> {

	}
}
