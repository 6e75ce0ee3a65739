/*
 * Follows a target, but freezes the camera while a second, dead-zone target turns its direction of
 * movement too sharply. Each frame it compares the dead-zone target's movement direction with the
 * last accepted direction, and a turn beyond angle marks the camera dead. While dead, the camera
 * holds its last position until the dead-zone target moves more than distance from where it was
 * last accepted; it then eases back to the target over reachTime. Init resets the stored state and
 * has to run before Process.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Follow a target, and wait until it is far enough to move.
	/// This positioner reacts to position changes with a second target, with a direction zone.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "World Dead Zone Positioner", Description = "Follow a target with a 3D Dead Zone around it.")]
	public class CameraWorldDeadZonePositioner : CameraPositioner
	{
		/// <summary>
		/// The angle of the dead zone.
		/// Should be between 45 and 90 degrees.
		/// </summary>
		[Inspect]
		public float angle = 45;
		/// <summary>
		/// The dead zone ends at this distance.
		/// </summary>
		[Inspect]
		public float distance = 5;
		/// <summary>
		/// The time to resume from dead zone.
		/// </summary>
		[Inspect]
		public float reachTime = .25f;

		/// <summary>
		/// The target that the camera should follow.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;
		
		/// <summary>
		/// The target that defines the dead zone.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public CameraTarget deadZoneTarget;
		
		/// <summary>
		/// Is the camera dead ?
		/// </summary>
		[ReadOnly]
		[Inspect]
		bool dead = false;
		
		/// <summary>
		/// For dead to normal transition.
		/// </summary>
		float timer = 0f;
		
		/// <summary>
		/// Position while dead.
		/// </summary>
		Vector3 deadPosition;
		
		/// <summary>
		/// Previous dead zone target position.
		/// </summary>
		Vector3 previousPosition;
		
		/// <summary>
		/// Previous direction.
		/// </summary>
		Vector3 previousDirection;

		public override void Init()
		{
			if (deadZoneTarget != null)
				previousPosition = deadZoneTarget.GetPosition();
			
			previousDirection = Vector3.zero;

			dead = false;
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			if (target == null || deadZoneTarget == null)
				return transform;
			
			Vector3 pos = target.GetPosition();
			Vector3 deadZonePos = deadZoneTarget.GetPosition();
			
			
			Vector3 direction;
			// Moves of 0.01 units or less keep the previous direction and leave dead as it was, so
			// small jitter neither enters nor leaves the zone; a direction back within angle also
			// ends the dead state.
			if (Vector3.Distance(deadZonePos, previousPosition) > .01f)
			{
				direction = (previousPosition - deadZonePos).normalized;
				// Test the angle.
				if (Vector3.Angle(direction, previousDirection) > angle)
					dead = true;
				else
					dead = false;
			}
			else
			{
				direction = previousDirection;
			}
			
			// Quit dead zone.
			if (dead && Vector3.Distance(deadZonePos, previousPosition) > distance)
			{
				// Leaving the zone arms the timer, so the lines below blend over reachTime instead
				// of jumping. Since previousPosition is frozen while dead, this distance is
				// measured from where the zone began.
				timer = reachTime;
				dead = false;
			}
			
			if (dead)
				transform.position = deadPosition;
			else
			{
				// While the timer is positive the blend factor rises from 0 to 1; for example,
				// with reachTime 0.25 and a timer of 0.2 after this subtraction, the factor is 1 -
				// 0.8 = 0.2 of the way from the incoming position to the target.
				timer -= Time.deltaTime;
				if (timer > 0f)
					pos = Vector3.Lerp(transform.position, pos, 1f - (timer / reachTime));
				
				// Records the last live position, so the camera holds it when the zone is next
				// entered.
				deadPosition = pos;
				transform.position = pos;
				
				// previousPosition and previousDirection update only while live, so while dead,
				// both the direction and the distance are measured against the moment the zone was
				// entered.
				previousPosition = deadZonePos;
				
				// Update the positions.
				previousDirection = direction;
			}
			
			return transform;
		}
	}
}
