/*
 * Models a timeline as a Sequence component that owns SequenceActor components added to its own
 * GameObject. Each actor wraps a logic actor and holds clips placed by index, start and length.
 * Activating the sequence enables each actor's logic actor. Changes call Repaint, which raises
 * Updated so listeners can redraw.
 */
using Inspector;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Sequence {
	[AdvancedInspector]
	public class SequenceActor : ComponentMonoBehaviour {
		public const float HEIGHT = 18F;
		public const float LENGTH = 128F;

		private string name;

		[SerializeField]
		public Sequence sequence;
		[Inspect]
		[CreateDerived]
		public Logic.LogicActor actor;
		[SerializeField]
		private List<SequenceClip> actions = new List<SequenceClip>();
		[SerializeField]
		private int trackCount = 1;
		public bool open = true;

		[Inspect]
		public string Name {
			get {
				return this.name;
			}
			// Repaint goes through sequence, so this setter needs sequence assigned, which
			// CreateActor does.
			set {
				this.name = value;
				this.sequence.Repaint ();
			}
		}

		/// <summary>
		/// A closed actor shows as one row but keeps its stored count, so a closed actor with 3
		/// tracks reports 1 and reports 3 again once reopened.
		/// </summary>
		public int TrackCount {
			get {
				if (this.open == false) return 1;
				return this.trackCount;
			}
			set {
				// Values below one become 1, so an actor always has at least one track.
				this.trackCount = Mathf.Clamp (value, 1, int.MaxValue);
			}
		}

		public void Enable () {
			this.actor.Enable ();
		}

		public GameObject Instance {
			get {
				return this.actor.Instance;
			}
			set {
				this.actor.Instance = value;
			}
		}
	}

	[Serializable]
	[AdvancedInspector]
	public abstract class SequenceClip {
		[Inspect]
		[DisplayAsParent]
		public Logic.LogicAction action;

		public SequenceActor actor;
		public int index;
		public float start;
		public float length;
	}

	[AdvancedInspector]
	[Descriptor (Name = "Sequence")]
	public class Sequence : MonoBehaviour {
		public event EventHandler Updated;

		private float time;

		[SerializeField]
		private bool activated;
		[SerializeField]
		private List<SequenceActor> actors = new List<SequenceActor> ();
		[SerializeField]
		private string name = string.Empty;
		[SerializeField]
		private float length = 10F;

		public List<SequenceActor> Actors {
			get {
				return this.actors;
			}
		}

		[Inspect]
		public string Name {
			get {
				return this.name;
			}
			set {
				this.name = value;
			}
		}

		public float Length {
			get {
				return this.length;
			}
			set {
				// Half a second is the shortest allowed length.
				this.length = Mathf.Clamp (value, .5F, float.MaxValue);
			}
		}

		public float Time {
			get {
				return this.time;
			}
			set {
				// With a length of 10, setting 12 stores 10 and setting -1 stores 0.
				this.time = Mathf.Clamp (value, 0, this.length);
			}
		}

		[Inspect]
		public bool Activated {
			get {
				return this.activated;
			}
			set {
				// Setting the current value again does nothing, so actors are not re-enabled.
				if (this.activated != value) {
					this.activated = value;
					if (this.activated) {
						Enable ();
					} else {
						Disable ();
					}
				}
			}
		}

		/// <summary>
		/// Sums the rows each actor shows, so closed actors add one each.
		/// </summary>
		public int TrackCount {
			get {
				int count = 0;
				for (int i = 0; i < this.actors.Count; i++) {
					count += this.actors [i].TrackCount;
				}

				return count;
			}
		}

		public void Repaint () {
			if (this.Updated != null) {
				this.Updated (this, null);
			}
		}

		void Enable () {
			this.activated = true;

			foreach (SequenceActor actor in this.Actors) {
				actor.Enable ();
			}

			this.Repaint ();
		}

		void Disable () {
			this.activated = false;

			this.Repaint ();
		}

		public void CheckIntegrity () {
			// Fills in a default name and makes sure at least one actor exists.
			if (this.name == string.Empty) this.name = "Unnamed Sequence";
			if (this.actors.Count == 0) this.CreateActor ();
		}

		public SequenceActor CreateActor () {
			SequenceActor actor = this.gameObject.AddComponent<SequenceActor> ();
			actor.sequence = this;
			actor.Owner = this;

			this.actors.Add (actor);
			this.Repaint ();
			return actor;
		}

		public void CreateTrack (SequenceActor actor) {
			// Opening first matters: on a closed actor the getter returns 1, so incrementing
			// before opening would overwrite a stored 3 with 2.
			actor.open = true;
			actor.TrackCount++;
		}
	}
}
