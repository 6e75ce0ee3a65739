using UnityEngine;
using System.Collections;
using Inspector;

namespace Pathing{
	public class SplineSpawner : MonoBehaviour {


		public enum SpawnType
		{
			Count,/// the amount of objects to spawn
			Distance,/// spawn at certain distance
		}
	
		[SerializeField]
		private GameObject template;/// template for spawning

		[SerializeField]
		private Spline spline;/// spline to check

		[SerializeField]
		private SpawnType type;/// what kind of spawner it is

		[Inspect("IsSpawnCount")]
		[SerializeField]
		private int count = 5;/// Amount of object to spawn, obviously

		[SerializeField]
		[Inspect("IsSpawnCount",false)]
		private float distance = 5;

		private GameObject[] instances;/// our spawned array of objects

		[SerializeField]
		private bool isActive = true;

		public bool IsSpawnCount()
		{
			return type == SpawnType.Count;
		}

		/// we spawn the objects from the spline template at specific points on the spline
		/// it can be either a specific amount or spread over distance
		void Awake () {
			if(template == null || spline == null || !isActive) return;
			
			if(type == SpawnType.Count)
			  instances = new GameObject[count];
			else instances = new GameObject[(int)(spline.TotalLength/distance)];

			StartCoroutine(Spawn());
		}

		IEnumerator Spawn()
		{
			yield return null;
			if(type == SpawnType.Count)
			{
				for(int i=0;i<count;i++)
				{
					Vector3 position = spline.Evaluate((float)i/(float)(count-1));
				
					instances[i] = Instantiate(template,position,Quaternion.identity);
					yield return null;
				}		
			}
			else 
			{
				float total = spline.TotalLength;
				for(int i=0;i<(int)(total/distance);i++)
				{
					Vector3 position = spline.GetPosition(i * distance);
					
					instances[i] = Instantiate(template,position,Quaternion.identity);
					
					yield return null;
				}
			}
		}
		
		void OnDestroy()
		{
			if(instances == null) return;
			for(int i=0;i<instances.Length;i++)
			{
				if(instances[i] == null) continue;
				Destroy(instances[i]);
				instances[i] = null;
			}
		}
	}

}
