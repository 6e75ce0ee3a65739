/*
 * Kicks the camera backward and pitches it for time seconds after Push. Push arms a countdown, and
 * each Process step moves the camera along its local negative z and rotates it about x. The size
 * of each step is shaped by a sine of a ratio that rises over the first 30 percent of the
 * countdown and then falls back to zero. Nothing happens until Push is called.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Shake the camera in a firearm recoil fashion, on a negative Z axis.
	/// </summary>
	[Descriptor(Name = "Recoil Shaker", Description = "Push the camera back, in a firearm recoil fashion.")]
	[AddComponentMenu("")]
	public class CameraRecoilShaker : CameraShaker
	{
		/// <summary>
		/// Is the shaker effect is processed ?
		/// </summary>
		bool running = false;
		
		/// <summary>
		/// Time running.
		/// </summary>
		float timer = 0;
		
		/// <summary>
		/// The strength of the recoil offset, when pushing.
		/// </summary>
		[Inspect]
		public float positionStrength = 5.0f;
		/// <summary>
		/// The rotation strength of the recoil, when pushing.
		/// </summary>
		[Inspect]
		public float rotationStrength = 25.0f;
		/// <summary>
		/// The time of the effect.
		/// </summary>
		[Inspect]
		public float time = 5;
		
		/// <summary>
		/// Draws a Fire button at a fixed screen rectangle; clicking it calls Push.
		/// </summary>
		void OnGUI()
		{
			// Clicking the button trigger the firing.
			if (GUI.Button(new Rect(100, 100, 100, 100), "Fire"))
				Push();
		}
		
		/// <summary>
		/// Fires the shot.
		/// </summary>
		public void Push()
		{
			running = true;
			timer = time;
		}
		
		public override CameraTransform Process(CameraTransform transform)
		{
			if (!running)
				return transform;
			
			// Rise of falloff in percentages.
			float fallof = (time * .3f);
			float delay = (time * .7f);
			float ratio;
			// The countdown splits into a rise over its first 30 percent and a fall over the rest;
			// for example, time 5 gives a falloff of 1.5 and a delay of 3.5, so the ratio goes
			// from 0 at timer 5 to 1 at timer 3.5, then down as timer/3.5 to 0.
			if (timer > delay)
				ratio = (fallof - (timer - delay)) / fallof;
			else
				ratio = (timer / delay);
			
			// Distance * Strength = Push offset
			// -Sinx * Strength = Rotation
			float distance = -Mathf.Sin(ratio * Mathf.PI * .5f) * Time.deltaTime;
				
			// distance is negative and scaled by deltaTime, so the push runs along the camera's
			// backward axis and is a per-frame amount; for example, ratio 1, deltaTime 0.02 and
			// positionStrength 5 move the camera 0.1 units back.
			transform.position += transform.rotation * new Vector3(0, 0, distance * positionStrength);
			// The same signed amount is used as a negative pitch about local x, which tilts the
			// view upward.
			transform.rotation *= Quaternion.Euler(new Vector3(distance * rotationStrength, 0, 0));
			
			// Rewind the effect.
			timer -= Time.deltaTime;
			// The effect stops once the countdown reaches zero; calling Push while it is running
			// restarts it from the full time.
			if (timer <= 0f)
				running = false;
			
			return transform;
		}
	}
}
