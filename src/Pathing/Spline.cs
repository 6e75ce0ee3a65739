/*
 * Samples a curve through a list of nodes, stores the samples in the component's local space, and
 * answers distance-based queries from those samples. Evaluate maps a ratio in 0..1 to a world
 * point through a linear, Hermite, B-spline or Bezier evaluator, each of which picks a segment and
 * a fraction with GetIndex. RefreshCache samples Evaluate and EvaluateOrientation evenly in that
 * ratio and can drop samples on nearly straight runs. It records which sample each node landed on,
 * then derives per-segment lengths and the total length. Project, GetPosition, GetTangeant,
 * GetOrientation and GetMatrix walk cachedPosition and cachedLength, so they return whatever the
 * last refresh produced, and Update rebuilds the cache every frame. Nodes and handles keep
 * positions relative to the spline's transform and hold back-references, set by
 * PropagateHierarchy, that let their setters call the spline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Inspector;

namespace Pathing
{
	/// <summary>
	/// A pure c#, versatile, runtime editable spline behaviour.
	/// </summary>
	[ExecuteInEditMode]
	[AdvancedInspector]
	public class Spline : MonoBehaviour, IDataChanged
	{
		// constants
		const float THRESHOLD  = 0.001f;
		/// <summary>
		/// Shortest segment, in local units, that reduction keeps: a sample whose segment to either
		/// neighbour is shorter than this is dropped.
		/// </summary>
		const float MIN_LENGTH  = 0.025f;
        /// <summary>
        /// Bounds that the Precision setter applies to the number of samples per segment for the
        /// non-linear types.
        /// </summary>
        const int MIN_PRECISION = 5;
        const int MAX_PRECISION = 40;
		/// <summary>
		/// The different type of curve supported
		/// </summary>
		public enum PathType
		{
            // Spline types      order 0
            Linear,
            /// <summary>
            /// Evaluated by Hermite interpolation over four consecutive node positions, so the
            /// curve passes through every node.
            /// </summary>
            CubicSpline,
            /// <summary>
            /// Uniform cubic B-spline over four consecutive node positions; the curve is pulled
            /// toward the nodes but generally does not pass through them.
            /// </summary>
            BSpline,
            // Curves            order 1
            LinkedBezier,
            /// <summary>
            /// Handles of a node move independently here, while under LinkedBezier editing one
            /// handle swings the other to point the opposite way.
            /// </summary>
            FreeBezier
		}

        // internal members caches
        [SerializeField] private float totalLength;
        /// <summary>
        /// When set, every evaluator adds a segment from the last node back to the first, and the
        /// distance queries wrap.
        /// </summary>
        [SerializeField] private bool closed;
        /// <summary>
        /// Decides, in the FreeOrientation setter, whether node orientations follow the curve
        /// direction or face world up.
        /// </summary>
        [SerializeField] private bool freeOrientation;
        /// <summary>
        /// Not serialized, so it is false after every load and the first query runs Init once.
        /// </summary>
        private bool initialized = false;
        public bool refreshCache;

        /// <summary>
        /// Sample positions with the spline's world position subtracted and its inverse world
        /// rotation applied, so moving or turning the object needs no rebuild; readers map them
        /// back to world space.
        /// </summary>
        [SerializeField] private Vector3[] cachedPosition = new Vector3[0];
        /// <summary>
        /// Runs parallel to cachedPosition, one orientation per sample, stored relative to the
        /// spline's world rotation.
        /// </summary>
        [SerializeField] private Quaternion[] cachedOrientation = new Quaternion[0];
        /// <summary>
        /// cachedLength[i] is the distance from sample i to sample i+1, so it has one entry fewer
        /// than cachedPosition, or none when there are fewer than two samples.
        /// </summary>
        [SerializeField] private float[] cachedLength = new float[0];
        /// <summary>
        /// For each node, the index of its sample in cachedPosition, moved down as reduction
        /// removes earlier samples.
        /// </summary>
        [SerializeField] private int[] nodeIndex = new int[0];

		// user members
		[SerializeField] private PathType type = PathType.CubicSpline;
		/// <summary>
		/// Samples taken per segment for the non-linear types.
		/// </summary>
		[SerializeField] private int precision = 12;
        /// <summary>
        /// Enables removal of samples that add little to the polyline shape.
        /// </summary>
        [SerializeField] private bool reduction = true;
        /// <summary>
        /// Angle in degrees between the segments on either side of a sample; below it the sample is
        /// removed.
        /// </summary>
        [SerializeField] private float reductionThreshold = 0.5f;
		/// <summary>
		/// Turns off OnDrawGizmos when false.
		/// </summary>
		public bool drawGizmo = true;

        // serialized data members
        [SerializeField] private List<Node> nodes = new List<Node>();

        #region Events
		public event GenericEventHandler OnDataChanged;
        #endregion

        #region Properties
        // caches
        public Vector3[] CachedPosition
        {
            // Returns the array instance itself; RefreshCache replaces it with a new array, so a
            // caller holding an older reference keeps seeing old samples.
            get { return cachedPosition; }
        }
        public Quaternion[] CachedOrientation
        {
            get { return cachedOrientation; }
        }
        public float[] CachedLength
        {
            get { return cachedLength; }
        }
        public int[] NodeIndex
        {
            get { return nodeIndex; }
        }
        public float TotalLength
        {
            get { return totalLength; }
        }
        // user
        [Inspect]
        public PathType Type
        {
            get { return type; }
            set 
            {
                // A real change rebuilds the cache at once, so queries made in the same frame see
                // the new curve type.
                if (type != value)
                {
                    type = value;
                    RefreshCache();
                }
            }
        }
        [Inspect("IsNotLinear")]
        public int Precision
        {
            get { return precision; }
            set
            {
                if (precision != value)
                {
                    // Stored value is clamped to 5..40, so a request of 3 stores 5 and a request
                    // of 100 stores 40.
                    precision = Mathf.Clamp(value, MIN_PRECISION, MAX_PRECISION);
                    RefreshCache();
                }
            }
        }
        /// <summary>
        /// Serves as the condition named by the Inspect attributes on Precision, Reduction and
        /// ReductionThreshold.
        /// </summary>
        public bool IsNotLinear()
        {
            return type != PathType.Linear;
        }
        [Inspect]
        public bool Closed
        {
            get { return closed; }
            set 
            { 
                if (closed != value)
                {
                    closed = value;
                    RefreshCache();
                }
            }
        }
        [Inspect]
        public bool FreeOrientation
        {
            get { return freeOrientation; }
            set 
            {
                if (freeOrientation != value)
                {
                    freeOrientation = value; 
                    // Turning free orientation off makes every node face world up; turning it on
                    // aims each node along the curve at the point where it projects.
                    if (!freeOrientation)
                    {
                        // reset nodes orientations to look upward
                        foreach(Node n in Nodes)
                            n.Orientation = Quaternion.LookRotation(Vector3.up);
                    }
                    else // evaluate the orientations onto path direction
                    {
                        foreach(Node n in Nodes)
                        {
                            float d;
                            // Project and GetTangeant read the existing cache, whose positions do
                            // not depend on node orientations, so the distance found for each node
                            // stays valid while orientations are being rewritten.
                            Project(n.GetGlobalPosition(), out d);
                            n.Orientation = Quaternion.LookRotation(GetTangeant(d),Vector3.up);
                        }
                    }

                    // Rebuilds after all nodes are updated, since cached orientations are sampled
                    // from node orientations.
                    RefreshCache();
                }
            }
        }

        [Inspect("IsNotLinear")]
        public bool Reduction
        {
            get { return reduction; }
            set 
            {
                if (reduction != value)
                {
                    reduction = value;
                    RefreshCache();
                }
            }
        }
        [Inspect("IsNotLinear")]
        public float ReductionThreshold
        { 
            get { return reductionThreshold; }
            set
            {
                if (reductionThreshold != value)
                {
                    reductionThreshold = value;
                    RefreshCache();
                }
            }
        }

        // serialized data members
        /// <summary>
        /// Nodes composing the spline
        /// </summary>
        [Inspect]
        public List<Node> Nodes
        {
            get { return nodes; }
            // Replacing the list does not set each node's Spline back-reference;
            // PropagateHierarchy does that, and OnEnable, DataChanged, Mirror and ResetRotation
            // call it.
            set { nodes = value; }
        }
        #endregion

        #region Monobehaviour
        private void OnEnable()
        {
            // Links the nodes on enable so their setters and GetGlobalPosition can reach this
            // spline.
            PropagateHierarchy();
        }

        private void Awake()
        {
            // Keeps at least one node, because EvaluateOrientation reads Nodes[0] and an empty
            // list would leave RefreshCache with nothing to build.
            if (Nodes.Count == 0)
                Nodes.Add(new Node());

            // to prevent deserialization errors
            if (cachedOrientation.Length != cachedPosition.Length)
                RefreshCache();
        }

        private void Init()
        {
            if (initialized) return;
            // The flag is set before RefreshCache runs, since RefreshCache calls Evaluate, which
            // would otherwise call Init again and recurse.
            initialized = true;

            // Linking comes before the rebuild because an unlinked node reports its global
            // position as Vector3.zero.
            PropagateHierarchy();
            // required to initialise the cache in play mode
            if (cachedLength.Length == 0)
                RefreshCache();
        }

        /// <summary>
        /// Inspector utilities hook on data changed event
        /// </summary>
        public void DataChanged()
        {
            // Called after an inspector edit through IDataChanged; nodes added by the edit are
            // linked first so the rebuild sees their real positions.
            PropagateHierarchy();

            // cache if needed
            RefreshCache();
        }

		/// <summary>
		/// Assigns this spline as the parent of every node
		/// </summary>
        public void PropagateHierarchy()
        {
            // Setting Node.Spline also points both of that node's handles back at the node, which
            // Handle.Position needs to reach the spline.
            foreach(Node n in nodes)
                n.Spline = this;
        }

		/// <summary>
		/// Debug
		/// </summary>
		void OnDrawGizmos()
		{
			// Draws the cached polyline, a sphere per node and each node's data.
			if (!drawGizmo) return;

			for(int i = 0; i < cachedPosition.Length-1; i++)
			{
				// Colour shifts from green at the first sample toward red at the last: with 11
				// samples, the segment starting at sample 5 is drawn at 0.5, halfway between.
				Gizmos.color = Color.Lerp(Color.green, Color.red, (float)i/(float)(cachedPosition.Length-1));
				// Samples are local, so each one is rotated and offset by the transform to draw in
				// world space; scale is not applied here.
				Gizmos.DrawLine(transform.position + transform.rotation * cachedPosition[i], transform.position + transform.rotation * cachedPosition[i+1]);	
			}

			Gizmos.color = Color.white;
			foreach(var n in nodes)
			{
				Gizmos.DrawSphere(n.GetGlobalPosition(), 0.25f);
				// Node data draws its own gizmo, given the node it belongs to.
				if (n.Data != null)
					n.Data.Draw(n);
			}

			Gizmos.DrawIcon(this.transform.position,"Spline Icon.png",true);
		}

        void Update()
        {
            // Rebuilds the cache every frame, in edit mode as well because of ExecuteInEditMode,
            // so node edits appear without an explicit refresh.
            RefreshCache();
        }
        #endregion

        #region Cache Management
        /// <summary>
        /// Request to update the node caches at the next update
        /// </summary>
        public void RequestCacheRefresh()
        {
            refreshCache = true;
        }

        /// <summary>
        /// Order of steps matters: nodeIndex is computed from the unreduced sample indices and
        /// adjusted as reduction removes samples, and lengths are measured only after reduction.
        /// </summary>
        public void RefreshCache()
        {
			// With no nodes the previous caches are left as they were.
			if (nodes.Count == 0) return;

            // Evaluators return world points, so the current world position and inverse rotation
            // convert them into the local cache space.
            Quaternion invRot = Quaternion.Inverse(this.transform.rotation);
            Vector3 pos = this.transform.position;

            // alloc cache buffers
            List<Vector3> posCacheBuffer = new List<Vector3>();
            List<Quaternion> rotCacheBuffer = new List<Quaternion>();

            // compute sample quantity
			int sampleCount;
            // Linear takes one sample per node plus a repeat of the first when closed, so 4 closed
            // nodes give 5; other types take precision samples per segment, so 4 open nodes at
            // precision 12 give 3 × 12 = 36 and one open node gives 0.
            if (type == PathType.Linear)
                sampleCount = Nodes.Count + (Closed? 1: 0);
            else
                sampleCount = (Nodes.Count-1 + (Closed? 1: 0)) * precision;

            // we want at least 1 sample, so more than : 1 node or 1 node + closed
            if (sampleCount > 0)
            {
                // Dividing by sampleCount-1 spreads samples over t from 0 to 1 inclusive: with 36
                // samples, sample 12 sits at t = 12/35.
                for(int i = 0; i < sampleCount; i++)
                {
					// Transform and add cache position and orientation in local coords
					posCacheBuffer.Add(invRot * (Evaluate(i / (sampleCount-1f)) - pos));
                    rotCacheBuffer.Add(invRot * EvaluateOrientation(i / (sampleCount-1f)));
                }
            }

            // Refresh node index cache
            nodeIndex = new int[Nodes.Count];
            // Node i is placed at sample i for Linear and at sample i × precision otherwise,
            // before any reduction.
            for(int i=0; i < Nodes.Count; i++)
            {
                if (type == PathType.Linear)
                    nodeIndex[i] = i;
                else
                    nodeIndex[i] = i * precision;
            }

            // Needs three samples because each test looks at a sample and both of its neighbours;
            // walking backward means a removal only shifts samples already visited, so i-1 is
            // still untested.
            if (reduction && posCacheBuffer.Count >= 3)
            {
                // generaly, reduction works better backward
                for (int i = posCacheBuffer.Count-2; i > 0 ; i--)
                {
                    // do not remove nodes.
                    if (i % precision == 0)
                        continue;

                    // Both vectors point back along the path, from the next sample to this one and
                    // from this one to the previous; after a removal, i+1 names the next kept
                    // sample.
                    Vector3 vec1 = posCacheBuffer[i] - posCacheBuffer[i+1];
                    Vector3 vec2 = posCacheBuffer[i-1] - posCacheBuffer[i];
                    // Vector3.Angle returns degrees, so with the default threshold of 0.5 a bend
                    // under half a degree removes the middle sample.
                    float angle = Vector3.Angle(vec1, vec2);

                    // reduce if angle is below threshold
                    // or if vertices are too close
                    if ( angle < ReductionThreshold 
                        || vec1.magnitude < MIN_LENGTH || vec2.magnitude < MIN_LENGTH)
                    {
                        // Orientation is removed in step so the two caches keep the same length
                        // and index the same samples.
                        posCacheBuffer.RemoveAt(i);
                        rotCacheBuffer.RemoveAt(i);
                        // Every node whose sample lies at or after the removed index moves down
                        // one, so it keeps pointing at the same sample.
                        for(int n = 0; n < Nodes.Count; n++)
                        {
                            if (nodeIndex[n] >= i)
                                nodeIndex[n]--;
                        }
                    }
                }
            }


            // Get a final position cache array
            cachedPosition = posCacheBuffer.ToArray();
            // Both arrays are fixed from this point until the next rebuild.
            cachedOrientation = rotCacheBuffer.ToArray();

            // and cache values 
            if (cachedPosition.Length > 1)
            {
                // cachedLength[i] is the straight distance between samples i and i+1: samples at
                // (0,0,0) and (3,4,0) give 5.
                cachedLength = new float[cachedPosition.Length-1];
                for(int i = 0; i < cachedPosition.Length-1; i++)
                {
                    cachedLength[i] = Vector3.Distance(cachedPosition[i], cachedPosition[i+1]);
                }
            }
            else
                cachedLength = new float[0];

            // Stored so TotalLength can be read without summing again.
            totalLength = GetTotalLength();
        }
        #endregion

        #region Spline Evaluation
        /// <summary>
        /// Evaluate the spline at given ratio [0..1]
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            // discard values
            if (!initialized) Init();
            // Clamping makes ratios outside 0..1 return the end points.
            t = Mathf.Clamp(t, 0f, 1f);

            switch (type)
            {
                case PathType.Linear:
                    return EvaluateLinear(t);
                case PathType.CubicSpline:
                    return EvaluateHermite(t);
                case PathType.BSpline:
                    return EvaluateBSpline(t);
                case PathType.LinkedBezier:
                    return EvaluateBezier(t);
                case PathType.FreeBezier:
                    return EvaluateBezier(t);
            }

            // Reached only for a type value outside the enum.
            return Vector3.zero;
        }

        /// <summary>
        /// Project a position on the spline. Out parameters is the traveled distance.
        /// </summary>
        public Vector3 Project(Vector3 position, out float distance)
        {
            // Same as projecting with no offset.
            return Project(position, 0, out distance);
        }

        /// <summary>
        /// Project and offsets a position on the spline. Out parameters is the traveled distance.
        /// </summary>		
        public Vector3 Project(Vector3 position, float offset, out float distance)
        {
            if (!initialized) Init();
            // The query point goes into the spline's local frame to match cachedPosition; the
            // result goes back to world space at the end.
            position = transform.InverseTransformPoint(position);

            Vector3 projPoint = Vector3.zero;
            const float INF = float.MaxValue;
            // Candidates are compared by squared distance to avoid square roots; only the distance
            // along the path is measured exactly.
            float minDist = INF, curDist = 0f;
            float traveledDistance = 0f;
            distance = 0;

            Vector3 A;
            Vector3 B;
            Vector3 X;
            
            // Each sample is tested as a candidate, then the segment to the next sample is tested
            // by perpendicular projection; traveledDistance holds the path length from the first
            // sample to sample i.
            for (int i = 0; i < cachedPosition.Length; i++)
            {
                // cachedLength has one entry fewer than cachedPosition, so the running length is
                // advanced before each sample after the first.
                if (i > 0) traveledDistance += cachedLength[i - 1];
                
                // Consider position node
                A = cachedPosition[i];
                curDist = Vector3.SqrMagnitude(position - A);
                if (minDist > curDist)
                {
                    minDist = curDist;
                    projPoint = A;
                    distance = traveledDistance;
                }

				// Discard last node
                if (i >= cachedPosition.Length - 1) break;

                // Consider segment normal projection
                B = cachedPosition[i + 1];
                // The foot of the perpendicular counts only when it falls between A and B.
                X = PointLineProjection(ref A, ref B, ref position); 
                if (IsPointOnLine(ref A, ref B, ref X))
                {
                    curDist = Vector3.SqrMagnitude(position - X);
                    if (minDist > curDist)
                    {
                        minDist = curDist;
                        projPoint = X;
                        // A point inside a segment adds the part of that segment from A up to it.
                        distance = traveledDistance + Vector3.Distance(X, A);
                    }
                }
            }
            projPoint = transform.TransformPoint(projPoint);
            distance = distance + offset;
            
            // With a non-zero offset the returned point comes from GetPosition at the shifted
            // distance, while the out distance includes the offset in both cases: a projection at
            // 4 with offset 2 returns GetPosition(6).
            if (offset == 0f)
            {
                return projPoint;
            }
            return GetPosition(distance);
        }

        /// <summary>
        /// Mirror the spline and nodes on the X axis
        /// </summary>
        [Inspect(InspectorLevel.Advanced)]
        public void Mirror()
        {
            // Links the nodes first so the property setters below can request a refresh.
            PropagateHierarchy();
            for(int i = 0; i < Nodes.Count; i++)
            {
                Node node = Nodes[i];

                // mirror onto x
                Vector3 pos = node.Position;
                // Negating x on the node and its handle offsets reflects them across the spline's
                // local YZ plane.
                pos.x = -pos.x;
                node.Position = pos;
                Vector3 posA = node.HandleA.Position;
                Vector3 posB = node.HandleB.Position;
                posA.x = -posA.x;
                posB.x = -posB.x;
                node.HandleA.Position = posA;
                node.HandleB.Position = posB;

                // Orientation is replaced by its inverse.
                node.Orientation = Quaternion.Inverse(node.Orientation);
            }
            RequestCacheRefresh();
        }

        /// <summary>
        /// Reset spline transform and compute nodes to fit with transform
        /// </summary>
        [Inspect(InspectorLevel.Advanced)]
        public void ResetRotation()
        {
            PropagateHierarchy();
            for(int i = 0; i < Nodes.Count; i++)
            {
                Node node = Nodes[i];
                // The local rotation is read on each pass but changes only after the loop, so
                // every node and handle gets the same rotation.
                Quaternion rot = transform.localRotation;

                Vector3 pos = node.Position;
                // GetGlobalPosition applies the world rotation, which loses exactly this local
                // rotation once it is reset, so rotating the offsets here keeps each node, handle
                // and orientation where it was in world space.
                pos = rot * pos;
                node.Position = pos;
                Vector3 posA = node.HandleA.Position;
                Vector3 posB = node.HandleB.Position;
                posA = rot * posA;
                posB = rot * posB;
                node.HandleA.Position = posA;
                node.HandleB.Position = posB;

                node.Orientation = rot * node.Orientation;
            }

            transform.localRotation = Quaternion.identity;
            // Node setters already request a refresh; this call also covers a spline whose offsets
            // did not change.
            RequestCacheRefresh();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns the total spline length
        /// </summary>
        private float GetTotalLength()
        {
            // Sum of cachedLength, so 0 when there are fewer than two samples.
            if (!initialized) Init();

            float length = 0;
            for(int i = 0; i < cachedLength.Length; i++)
                length += cachedLength[i];

            return length;
        }

        public int GetNextNodeIndex(Vector3 position)
        {
            float distance;
            // Projects the world point onto the path to get its distance.
            Project(position,out distance);

            return GetNextNodeIndex(distance);
        }

        /// <summary>
        /// Returns node following current distance
        /// </summary>
        public int GetNextNodeIndex(float distance)
        {
            // First finds the cache segment containing the distance, then the first node whose
            // sample index is at or past that segment: with nodeIndex {0, 12, 24} and a distance
            // inside segment 15, it returns node 2.
            float traveledDistance = 0;
            int index = -1;

            for(int i = 0; i < cachedLength.Length; i++)
            {
                traveledDistance += cachedLength[i];
                if (traveledDistance > distance)
                {
                    index = i;
                    break;
                }
            }

            // A distance at or beyond the total length, or an empty length cache, gives -1.
            if (index == -1) return -1;

            for(int i = 0; i < Nodes.Count; i++)
            {
                if (nodeIndex[i] >= index) return i;
            }

            // Falls back to the last node when the segment lies past every node's sample, as on
            // the closing segment of a closed path.
            return Nodes.Count - 1;
        }

        public float GetDistance(float t)
        {
            if (!initialized) Init();
            float d;
            // Converts a ratio to a distance by evaluating the world point and projecting it back
            // onto the cache, so the result is only as precise as the sampled polyline.
            Project(Evaluate(t), out d);
            return d;
        }

        public int GetPositionIndex(float distance)
        {
            if (!initialized) Init();
            // -1 only for an empty cache.
            if (cachedPosition.Length == 0) return -1;
            // clamp distance if spline is closed
            if (Closed)
            {
                // Distances past the total length of a closed path wrap: with length 10, a
                // distance of 23 becomes 3.
                float length = TotalLength;
                if (distance > length)
                {
                    int mod = (int) (distance / length);
                    distance -= length * mod;
                }
            }

            float traveledDistance = 0;
            // Returns the first segment whose end reaches the distance, so a distance of 0 or less
            // gives segment 0.
            for(int i = 0; i < cachedLength.Length; i++)
            {
                traveledDistance += cachedLength[i];
                if (traveledDistance >= distance)
                {
                    return i;
                }
            }
            // Distances past the end of an open path give the last segment; with a single sample
            // this returns -1.
            return cachedLength.Length-1;
        }

        public Vector3 GetPosition(float distance)
        {
            if (!initialized) Init();
            if (cachedPosition.Length == 0) return Vector3.zero;
            // With one sample that sample is returned whatever the distance.
            if (cachedPosition.Length == 1) return transform.TransformPoint(cachedPosition[0]);

            // clamp distance if spline is closed
            if (Closed)
            {
                // Closed paths wrap the distance into 0..length in both directions: with length
                // 10, 23 becomes 3, and -23 first becomes -3 and then 7; open paths keep the
                // distance unchanged.
                float length = GetTotalLength();
                float absDistance = Mathf.Abs(distance);

                if (absDistance > length)
                {
                    int mod = (int) (absDistance / length);
                    // behind
                    if (distance < 0) distance += length*mod;
                    else distance -= length*mod;
                }
                
                if (distance < 0) distance += length;
            }

            // Interpolate
            float traveledDistance = 0;
            // Walks segments until the one containing the distance and interpolates inside it by
            // the fraction covered: with segment lengths 2 and 3 and distance 3.5, it takes
            // segment 1 at 0.5; on an open path a negative distance gives the first sample because
            // Vector3.Lerp clamps its fraction.
            for(int i = 0; i <cachedLength.Length; i++)
            {
                if (traveledDistance+cachedLength[i] > distance)
                {
                    return transform.TransformPoint(Vector3.Lerp(cachedPosition[i], cachedPosition[i+1], 
                                                           (distance-traveledDistance)/cachedLength[i]));
                }
                else
                {
                    traveledDistance += cachedLength[i];
                }
            }

            // Distances at or past the end of an open path give the last sample.
            return transform.TransformPoint(cachedPosition[cachedPosition.Length-1]);
        }

        public Vector3 GetPositionLocal(float distance)
        {
            // Same walk and wrapping as GetPosition, with the result left in the cache's local
            // space.
            if (!initialized) Init();
            if (cachedPosition.Length == 0) return Vector3.zero;
            if (cachedPosition.Length == 1) return cachedPosition[0];

            // clamp distance if spline is closed
            if (Closed)
            {
                float length = GetTotalLength();
                float absDistance = Mathf.Abs(distance);

                if (absDistance > length)
                {
                    int mod = (int) (absDistance / length);
                    // behind
                    if (distance < 0) distance += length*mod;
                    else distance -= length*mod;
                }
                
                if (distance < 0) distance += length;
            }

            // Interpolate
            float traveledDistance = 0;
            for(int i = 0; i <cachedLength.Length; i++)
            {
                if (traveledDistance+cachedLength[i] > distance)
                {
                    return Vector3.Lerp(cachedPosition[i], cachedPosition[i+1], (distance-traveledDistance)/cachedLength[i]);
                }
                else
                {
                    traveledDistance += cachedLength[i];
                }
            }

            return cachedPosition[cachedPosition.Length-1];
        }

        public Vector3 GetTangeant(float distance)
        {
            // Reads the stored total instead of summing the lengths again.
            float length = TotalLength;

            // Two samples are needed to form a direction.
            if (cachedPosition.Length < 2 )
            {
                return Vector3.zero;
            }
            else if (distance <= 0)
            {
                // At or before the start the first segment's direction is used, and at or past the
                // end the last segment's.
                return Vector3.Normalize((transform.rotation*cachedPosition[1]) - (transform.rotation*cachedPosition[0] ));
            }
            else if (distance >= length)
            {
                return Vector3.Normalize((transform.rotation*cachedPosition[cachedPosition.Length-1]) - (transform.rotation*cachedPosition[cachedPosition.Length-2]));
            }

            // Otherwise the direction of the segment containing the distance; rotating both
            // samples and then subtracting equals rotating their difference, so this is the local
            // direction turned into world space.
            int index = GetPositionIndex(distance);
            if (index == 0)
                return Vector3.Normalize((transform.rotation*cachedPosition[1]) - (transform.rotation*cachedPosition[0] ));
            
            return Vector3.Normalize((transform.rotation*cachedPosition[index+1]) - (transform.rotation*cachedPosition[index] ));
        }

        public Vector3 GetTangeantLocal(float distance)
        {
            // Same choice of segment as GetTangeant, without the world rotation.
            float length = TotalLength;

            if (cachedPosition.Length < 2 )
            {
                return Vector3.zero;
            }
            else if (distance <= 0)
            {
                return Vector3.Normalize(cachedPosition[1] - (cachedPosition[0] ));
            }
            else if (distance >= length)
            {
                return Vector3.Normalize(cachedPosition[cachedPosition.Length-1] - cachedPosition[cachedPosition.Length-2]);
            }

            int index = GetPositionIndex(distance);
            if (index == 0)
                return Vector3.Normalize(cachedPosition[1] - cachedPosition[0] );
            
            return Vector3.Normalize(cachedPosition[index+1] - cachedPosition[index]);
        }

        public Quaternion GetOrientation(float distance)
        {
            if (!initialized) Init();
            // Identity when there is no sample.
            if (cachedOrientation.Length == 0) return Quaternion.identity;

            // wrap distance beyond the total length
            float length = TotalLength;
            // Distances past the total length wrap here on open and closed paths alike, unlike
            // GetPosition, which wraps only closed ones: with length 10, 23 becomes 3.
            if (distance > length)
            {
                int mod = (int) (distance / length);
                distance -= length * mod;
            }

            float traveledDistance = 0;
            // Slerps between the orientations of the two samples around the distance by the same
            // fraction GetPosition uses, then applies the world rotation.
            for(int i = 0; i < cachedLength.Length; i++)
            {
                if (traveledDistance+cachedLength[i] > distance)
                {
                    return transform.rotation * Quaternion.Slerp(cachedOrientation[i], cachedOrientation[i+1], 
                                                           (distance-traveledDistance)/cachedLength[i]);
                }
                else
                {
                    traveledDistance += cachedLength[i];
                }
            }

            // A single sample returns its own orientation; otherwise the distance lay at or past
            // the end and the last sample's orientation is used.
            if (cachedOrientation.Length == 1)
                return transform.rotation * cachedOrientation[0];
            return transform.rotation * cachedOrientation[cachedPosition.Length-1];
        }

        public Quaternion GetOrientationLocal(float distance)
        {
            // Same walk and wrapping as GetOrientation, without the world rotation.
            if (!initialized) Init();
            if (cachedOrientation.Length == 0) return Quaternion.identity;

            // wrap distance beyond the total length
            float length = TotalLength;
            if (distance > length)
            {
                int mod = (int) (distance / length);
                distance -= length * mod;
            }

            float traveledDistance = 0;
            for(int i = 0; i < cachedLength.Length; i++)
            {
                if (traveledDistance+cachedLength[i] > distance)
                {
                    return Quaternion.Slerp(cachedOrientation[i], cachedOrientation[i+1], 
                                                           (distance-traveledDistance)/cachedLength[i]);
                }
                else
                {
                    traveledDistance += cachedLength[i];
                }
            }

            if (cachedOrientation.Length == 1)
                return cachedOrientation[0];
            return cachedOrientation[cachedPosition.Length-1];
        }

        public Matrix4x4 GetMatrixLocal(float distance)
        {
            // Builds a frame whose forward follows the tangent: the orientation's X axis serves as
            // a side hint, up is taken perpendicular to the tangent and that hint, and the cross
            // products below make the three axes orthonormal.
            Vector3 localPos = GetPositionLocal(distance);
            Quaternion localRot = GetOrientationLocal(distance);
            Vector3 tangeant = GetTangeantLocal(distance);

            Matrix4x4 localTRS = Matrix4x4.TRS(localPos, localRot, Vector3.one);
            // m00, m10 and m20 form the first column of the TRS matrix, which is the orientation's
            // local X axis.
            Vector3 normal = new Vector3(localTRS.m00, localTRS.m10, localTRS.m20);
            Vector3 side = normal.normalized;
			Vector3 up = Vector3.Cross(tangeant, normal).normalized; // adjust
            Vector3 fwd = tangeant.normalized;
			// Side is rebuilt from up and forward, and forward again from side and up, so
			// LookRotation gets a forward that is exactly perpendicular to up.
			side = Vector3.Cross(up, fwd).normalized;								// re-compute
			fwd = Vector3.Cross(side, up).normalized;

            return Matrix4x4.TRS(localPos, Quaternion.LookRotation(fwd,up) ,Vector3.one);
        }
        public Matrix4x4 GetMatrix(float distance)
        {
            // World-space counterpart of GetMatrixLocal, built from GetPosition, GetOrientation
            // and GetTangeant.
            Vector3 pos = GetPosition(distance);
            Quaternion rot = GetOrientation(distance);
            Vector3 tangeant = GetTangeant(distance);

            Matrix4x4 globalTRS = Matrix4x4.TRS(pos, rot, Vector3.one);
            Vector3 normal = new Vector3(globalTRS.m00, globalTRS.m10, globalTRS.m20);
            Vector3 side = normal.normalized;
			Vector3 up = Vector3.Cross(tangeant, normal).normalized; // adjust
            Vector3 fwd = tangeant.normalized;
			side = Vector3.Cross(up, fwd).normalized;								// re-compute
			fwd = Vector3.Cross(side, up).normalized;

            return Matrix4x4.TRS(pos, Quaternion.LookRotation(fwd,up) ,Vector3.one);
        }

        public Quaternion EvaluateOrientation(float t)
        {
            // Interpolates node orientations rather than cache samples, using the same segment and
            // fraction as the position evaluators.
            if (Nodes.Count > 1)
            {
                float mod;
                int   index = GetIndex(t, out mod);
                int   index2;

                // On a closed path the last segment blends from the last node back to the first;
                // on an open path an index past the last segment returns that node's orientation.
                if (index < Nodes.Count-1)
                    index2 = index + 1;
                else if (Closed)
                    index2 = 0;
                else
                    return Nodes[index].GetGlobalOrientation();

                return Quaternion.Slerp(Nodes[index].GetGlobalOrientation(),
                                        Nodes[index2].GetGlobalOrientation(), mod);
            }
            else
            {
                return Nodes[0].GetGlobalOrientation();
            }
        }

        public float GetDistanceBetween(float t1, float t2)
        {
            // Difference of two projected distances, so it is negative when t2 lies before t1
            // along the path.
            return GetDistance(t2) - GetDistance(t1);
        }

        /// <summary>
        /// Returns index of the segment depending on t and closed status
        /// </summary>
        private int GetIndex(float t, out float mod)
        {
            // Splits 0..1 into equal parts, one per segment: 4 open nodes give 3 parts, 4 closed
            // nodes give 4.
            int count = Closed? Nodes.Count: Nodes.Count-1;
            float div = 1f/count;
            mod = 0;

            int index = 0;
            // t = 1 is placed at the end of the last segment, since t/div would otherwise name a
            // segment past the end.
            if (t == 1f) 
            {
                index = count-1;
                mod = 1;
            }
            else if (t != 0f) 
            {
                // With 4 open nodes, div is 1/3, so t = 0.5 gives index 1 and mod 0.5; t = 0 keeps
                // index 0 and mod 0.
                index = (int)(t/div);
                mod = (t%div)/div;
            }

            return index;
        }
        #endregion

        #region Projection Utilities
        /// <summary>
        /// Computes the projection of a point p on a segment AB
        /// </summary>
        /// <param name="A">First segment point</param>
        /// <param name="B">Second segment point</param>
        /// <param name="P">Point being projected</param>
        /// <returns>The projection of a point p on segment AB</returns>
        Vector3 PointLineProjection(ref Vector3 A, ref Vector3 B, ref Vector3 P)
        {
            // Scales AB by |AP|·cos/|AB|, which is the scalar projection of AP onto AB as a
            // fraction of AB; the result lies on the infinite line, so a fraction outside 0..1
            // lands beyond A or B.
            Vector3 AB = B - A;
            Vector3 AP = P - A;
            // Vector3.Normalize returns zero for a zero vector, so when P equals A the cosine is 0
            // and the result is A.
            float cosinus = Vector3.Dot(Vector3.Normalize(AB), Vector3.Normalize(AP));
            return A + AB*(cosinus* (AP.magnitude/AB.magnitude));
        }

        // Fast line segment intersect test
        bool IsPointOnLine(ref Vector3 A, ref Vector3 B, ref Vector3 P)
        {
            Vector3 n = Vector3.Normalize(B - A);
            Vector3 AP = Vector3.Normalize(P - A);
            // AP and BP are normalized, so their squared length is 1, or 0 when P coincides with A
            // or B; the next test therefore accepts only those coincidences.
            Vector3 BP = Vector3.Normalize(P - B);

            // Verify that P is not an extremity
            // This is important for all the following calculations
            // Extremities will be detected at vertex testing
            // By return true, we will avoid null vector in dot product
            if (Vector3.SqrMagnitude(AP) <= THRESHOLD || Vector3.SqrMagnitude(BP) <= THRESHOLD)
                return true;
            
            // cos1 is 1 minus the cosine of the angle at A and is near 0 only when P lies in AB's
            // direction from A; cos2 checks the same from B toward A, so a point beyond either end
            // fails one of the two.
            float cos1 = 1 - Vector3.Dot(n, AP);
            float cos2 = 1 - Vector3.Dot(-n, BP);

            if (cos1 <= THRESHOLD && cos1 >= -THRESHOLD && cos2 <= THRESHOLD && cos2 >= -THRESHOLD)
                return true;
            return false;
        }
        #endregion

        #region Evaluators

        #region LINEAR
        /// <summary>
        /// Evaluate position of the overall path using linear interpolation
        /// </summary>
        private Vector3 EvaluateLinear(float t)
        {
            // A single node yields Vector3.zero rather than that node's position.
            Vector3 position = Vector3.zero;
            if (Nodes.Count > 1)
            {
                int count = Closed? Nodes.Count: Nodes.Count-1;
                // One extra slot repeats the first node when closed, so the closing segment can
                // read positions[count].
                Vector3[] positions = new Vector3[count+1];
                for(int i = 0; i < Nodes.Count; i++)
                    positions[i] = Nodes[i].GetGlobalPosition();
                if (Closed)
                    positions[Nodes.Count] = Nodes[0].GetGlobalPosition();

                // Get current segment
                float mod = 0;
                int index = GetIndex(t, out mod);

                // With 3 open nodes and t = 0.75, GetIndex gives segment 1 at fraction 0.5,
                // halfway between nodes 1 and 2.
                Vector3 node1 = positions[index++];
                Vector3 node2 = positions[index];
                position = Vector3.Lerp(node1,node2,mod);
            }
            return position;
        }
        #endregion

        #region CUBIC SPLINE
        /// <summary>
        /// Evaluate position of the overall path using hermite interpolation
        /// </summary>
        private Vector3 EvaluateHermite(float t)
        {
            // Pads the node positions so each segment has a neighbour on both sides: open paths
            // repeat the first and last node, and closed paths put the last node in front and the
            // first two or three nodes after.
            Vector3 position = Vector3.zero;
            if (Nodes.Count > 1)
            {
                Vector3[] positions;

                // Path is closed
                if (Closed)
                {
                    // 3 points min : 3 + 3, 2 points : 0 + 3, 0 points ! bad projection
                    if (Nodes.Count > 2)
                        positions = new Vector3[Nodes.Count+4];
                    else
                        positions = new Vector3[Nodes.Count+3];

                    positions[0] = Nodes[Nodes.Count-1].GetGlobalPosition();
                    // With 5 nodes the array has 9 slots and slots 6, 7 and 8 receive nodes 0, 1
                    // and 2; with 2 nodes it has 5 slots and slots 3 and 4 receive nodes 0 and 1.
                    int tail = Nodes.Count > 2? 3: 2;
                    positions[positions.Length-tail--] = Nodes[0].GetGlobalPosition();
                    positions[positions.Length-tail--] = Nodes[1].GetGlobalPosition();
                    if (Nodes.Count > 2)
                        positions[positions.Length-tail] = Nodes[2].GetGlobalPosition();
                } 
                // Path is opened
                else 
                {
                    // add fake nodes at path beginning and end to be consistent in iteration
                    positions = new Vector3[Nodes.Count+2];
                    positions[0] = Nodes[0].GetGlobalPosition();
                    positions[positions.Length-1] = Nodes[Nodes.Count-1].GetGlobalPosition();
                }
                // The real nodes fill slots 1 to Count, so segment i reads slots i to i+3 in every
                // case.
                for(int i = 0; i < Nodes.Count; i++)
                    positions[i+1] = Nodes[i].GetGlobalPosition();

                // Get current segment
                float mod = 0;
                int index = GetIndex(t, out mod);
                // Segment i takes the node before it, its two end nodes and the node after, and
                // interpolates between the middle two.
                Vector3 node1 = positions[index++];
                Vector3 node2 = positions[index++];
                Vector3 node3 = positions[index++];
                Vector3 node4 = positions[index];

                position = HermiteInterpolate(node1,node2,node3,node4,mod);
            }
            return position;
        }

        /// <summary>
        /// Pure hermite interpolation of position at 't' between 'v1' and 'v2'
        /// Use first control point 'v0' and last control point 'v3' to compute path direction.
        /// </summary> 
        private Vector3 HermiteInterpolate(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, float t)
        {
            // Catmull-Rom form: the tangents at v1 and v2 are half of v2-v0 and v3-v1, and the
            // coefficients give v1 at t = 0 and a+b+c+d = v2 at t = 1.
            float tt = t*t;
            Vector3 a = -0.5f * v0 + 1.5f * v1 - 1.5f * v2 + 0.5f * v3;
            Vector3 b = v0 - 2.5f * v1 + 2f * v2 - 0.5f * v3;
            Vector3 c = -0.5f * v0 + 0.5f * v2;
            Vector3 d = v1;
            return a*t*tt + b*tt + c*t + d;
        }
        #endregion

        #region B-SPLINE
        /// <summary>
        /// Evaluate position of the overall path using b-spline method
        /// </summary>
        private Vector3 EvaluateBSpline(float t)
        {
            // Same padding and segment choice as EvaluateHermite; only the blending differs.
            Vector3 position = Vector3.zero;
            if (Nodes.Count > 1)
            {
                Vector3[] positions;

                // Path is closed
                if (Closed)
                {
                    // 3 points min : 3 + 3, 2 points : 0 + 3, 0 points ! bad projection
                    if (Nodes.Count > 2)
                        positions = new Vector3[Nodes.Count+4];
                    else
                        positions = new Vector3[Nodes.Count+3];

                    positions[0] = Nodes[Nodes.Count-1].GetGlobalPosition();
                    int tail = Nodes.Count > 2? 3: 2;
                    positions[positions.Length-tail--] = Nodes[0].GetGlobalPosition();
                    positions[positions.Length-tail--] = Nodes[1].GetGlobalPosition();
                    if (Nodes.Count > 2)
                        positions[positions.Length-tail] = Nodes[2].GetGlobalPosition();
                } 
                // Path is opened
                else 
                {
                    // add fake nodes at path beginning and end to be consistent in iteration
                    positions = new Vector3[Nodes.Count+2];
                    positions[0] = Nodes[0].GetGlobalPosition();
                    positions[positions.Length-1] = Nodes[Nodes.Count-1].GetGlobalPosition();
                }
                for(int i = 0; i < Nodes.Count; i++)
                    positions[i+1] = Nodes[i].GetGlobalPosition();

                // Get current segment
                float mod = 0;
                int index = GetIndex(t, out mod);
                Vector3 node1 = positions[index++];
                Vector3 node2 = positions[index++];
                Vector3 node3 = positions[index++];
                Vector3 node4 = positions[index];

                position = BSplineInterpolate(node1,node2,node3,node4,mod);
            }
            return position;
        }

        /// <summary>
        /// Pure b-spline interpolation of position at 't' between 'v1' and 'v2'
        /// Use first control point 'v0' and last control point 'v3' to compute path direction.
        /// </summary>
        private Vector3 BSplineInterpolate(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float t)            
        {
            // Uniform cubic B-spline basis, with the 1/6 factor written as 0.166666, evaluated per
            // axis by Horner's rule; at t = 0 the point is (v1 + 4·v2 + v3)/6, so with v1 and v3
            // at x = 0 and v2 at x = 6 it gives about 4, and even an open path does not start
            // exactly on its first node.
            float[] cx = new float[4];
            float[] cy = new float[4];
            float[] cz = new float[4];

            // compute coefficients 
            cx[0] = 0.166666f*(-v1.x + 3f*v2.x - 3f*v3.x + v4.x); 
            cx[1] = 0.166666f*(3f*v1.x - 6f*v2.x + 3f*v3.x);
            cx[2] = 0.166666f*(-3f*v1.x + 3f*v3.x);
            cx[3] = 0.166666f*( v1.x + 4f*v2.x + v3.x);

            cy[0] = 0.166666f*(-v1.y + 3f*v2.y - 3f*v3.y + v4.y); 
            cy[1] = 0.166666f*(3f*v1.y - 6f*v2.y + 3f*v3.y);
            cy[2] = 0.166666f*(-3f*v1.y + 3f*v3.y);
            cy[3] = 0.166666f*( v1.y + 4f*v2.y + v3.y);

            cz[0] = 0.166666f*(-v1.z + 3f*v2.z - 3f*v3.z + v4.z); 
            cz[1] = 0.166666f*(3f*v1.z - 6f*v2.z + 3f*v3.z);
            cz[2] = 0.166666f*(-3f*v1.z + 3f*v3.z);
            cz[3] = 0.166666f*(v1.z + 4f*v2.z + v3.z);

            // Interpolate position
            return new Vector3 {
                    x = cx[3] + t*(cx[2] + t*(cx[1] + t*cx[0] )),
                    y = cy[3] + t*(cy[2] + t*(cy[1] + t*cy[0] )),
                    z = cz[3] + t*(cz[2] + t*(cz[1] + t*cz[0] ))
            };
        }
        #endregion

        #region BEZIER
        /// <summary>
        /// Evaluate position of the overall path using bezier method
        /// </summary>		
        private Vector3 EvaluateBezier(float t)
        {
            // Segment i runs from node i to node i+1, with node i's HandleA and node i+1's HandleB
            // as the inner control points; handles are offsets from their node that
            // GetGlobalPosition turns into world points.
            Vector3 position = Vector3.zero;
            if (Nodes.Count > 1)
            {
                int count = Closed? Nodes.Count: Nodes.Count-1;

                // This local array hides the nodes field; when closed it repeats node 0 at the end
                // so the closing segment ends on the first node.
                Spline.Node[] nodes = new Spline.Node[count+1];
                for(int i = 0; i < Nodes.Count; i++)
                    nodes[i] = Nodes[i];
                if (Closed)
                    nodes[Nodes.Count] = Nodes[0]; 

                // Get current segment
                float mod = 0;
                int index = GetIndex(t, out mod);
                
                // Get current segment datas
                Vector3 node1 = nodes[index].GetGlobalPosition();
                Vector3 tangeant1 = nodes[index++].HandleA.GetGlobalPosition();
                Vector3 node2 = nodes[index].GetGlobalPosition();
                Vector3 tangeant2 = nodes[index].HandleB.GetGlobalPosition();

                // Interpolate
                position = BezierInterpolate(node1,tangeant1,tangeant2,node2,mod);
            }
            return position;
        }

        /// <summary>
        /// Bezier positional interpolation.
        /// </summary>
        private Vector3 BezierInterpolate(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3,  float t)
        {
            // Cubic Bernstein form whose four weights sum to 1; at t = 0.5 they are 1/8, 3/8, 3/8
            // and 1/8.
            float q = 1-t;
            float tt = t*t;
            float qq = q*q;
            float qqq = qq * q;
            float ttt = tt * t;

            Vector3 i = qqq * v0;
            i += 3f * qq * t * v1;
            i += 3f * q * tt * v2;
            i += ttt * v3;
            return i;
        }
        #endregion

        #endregion

        #region Points

        /// <summary>
        /// Base for nodes and handles: a serialized position relative to its owner, plus accessors
        /// that give world-space position and orientation.
        /// </summary>
        [Serializable]
        [AdvancedInspector]
        public abstract class Point
        {
            /// <summary>
            /// Position relative to Spline
            /// </summary>
            [SerializeField] protected Vector3 position;

            public abstract Vector3 Position { get; set; }

            public abstract Vector3 GetGlobalPosition();
            public abstract Quaternion GetGlobalOrientation();
        }

        /// <summary>
        /// A spline node
        /// </summary>
        [Serializable]
        [AdvancedInspector]
        public class Node : Point
        {
            /// <summary>
            /// Data inheriting SplineData object
            /// </summary>
            [SerializeField] private SplineData data;
			/// <summary>
			/// Spline and own handles allows the end user to propagate data hierarchy
			/// node -> Handle A, Handle B
			/// node -> spline
			/// </summary>
			[SerializeField] private Spline spline;

            /// <summary>
            /// Orientation relative to Spline
            /// </summary>
            [SerializeField] protected Quaternion orientation = Quaternion.identity;
            /// <summary>
            /// New handles sit one unit ahead of and behind the node along local Z.
            /// </summary>
            [SerializeField] private Handle handleA = new Handle(Vector3.forward);
            [SerializeField] private Handle handleB = new Handle(Vector3.back);

			#region Properties
			[Inspect]
            public Quaternion Orientation
            {
                get { return orientation; }                
                set 
                { 
                    // Only a real change notifies the owning spline, and a node not yet linked
                    // changes without notifying anyone.
                    if (orientation != value)
                    {
                        orientation = value; 
                        if (Spline != null)
                            Spline.RequestCacheRefresh();
                    }
                }
            }

            [Inspect]
            public override Vector3 Position
            {
                get { return position; }
                set
                {
                    if (position != value)
                    {
                        position = value;

                        if (Spline != null)
                            Spline.RequestCacheRefresh();
                    }
                }
            }
            
            [Inspect("IsBezier")]
            [DisplayAsParent]
            [Descriptor(Name = "Handle A Position")]
            public Handle HandleA
            {
                // Assigning a new handle does not link it to this node; the Spline setter does
                // that.
                get { return handleA; }
                set { handleA = value; }
            }

            [Inspect("IsBezier")]
            [DisplayAsParent]
            [Descriptor(Name = "Handle B Position")]
            public Handle HandleB
            {
                get { return handleB; }
                set { handleB = value; }
            }

            [CreateDerived]
            [Inspect]
            public SplineData Data
            {
                // Optional per-node data, drawn in OnDrawGizmos when present.
                get { return data; }
                set { data = value; }
            }

            public Spline Spline
            {
                get { return spline; }
                set 
                {
                    // Set spline hierarchy
                    // it allows us to get back some data like position/orientation, in local or global coords        
                    // and the precision of the curve (bezier) to compute the direction of the handle
                    handleA.Node = this;
                    handleB.Node = this;
                    spline = value;
                }
            }

            public bool IsBezier()
            {
                // Serves as the Inspect condition on the handles, so they show only for the Bezier
                // types; false while the node is unlinked.
                if (this.Spline != null)
                    return this.Spline.Type == PathType.FreeBezier || this.Spline.Type == PathType.LinkedBezier;
                return false;
            }
			#endregion
			
			#region Utils
			/// <summary>
			/// Returns a copy of the Node
			/// </summary>
			public Node Copy()
			{
				// The copy has no spline yet, so the property setters store values without
				// requesting a refresh.
				Node node = new Node();
				node.Position = this.Position;
				node.Orientation = this.Orientation;
				// New handle objects mean the copy never shares handles with the original; they
				// are linked to the copy only once its Spline is set.
				node.HandleA = new Handle(this.HandleA.Position); // needed due to link mechanic in Property UI
				node.HandleB = new Handle(this.HandleB.Position);
                if (this.Data != null)
                {
                    // Instantiate clones the data object, so edits to the copy's data leave the
                    // original alone.
                    node.Data = UnityEngine.Object.Instantiate<SplineData>(this.Data);
                }

				return node;
			}
			#endregion

			#region Position Helpers
            /// <summary>
            /// Returns real world position
            /// </summary>
            public override Vector3 GetGlobalPosition()
            {
                // global position requested for cached positions (from spline evaluation, aka local)
                if (spline == null)
                    return Vector3.zero;
                // Spline position plus the offset rotated by the spline's world rotation, without
                // scale: offset (1,0,0) under a 90° turn about Y at the origin gives (0,0,-1).
                return spline.transform.position + (spline.transform.rotation*position);
            }

            public override Quaternion GetGlobalOrientation()
            {
                // Spline's world rotation composed with the node's relative orientation.
                return spline.transform.rotation * orientation;
            }
            #endregion
        }

        /// <summary>
        /// Specific position subclass oriented for Bezier control point,
        /// because its setter maintain symmetry with other control points
        /// </summary>
        [Serializable]
        [AdvancedInspector]
        public class Handle : Point
        {
            /// <summary>
            /// parent node allows us to get back precision of spline, only if it's needed (bezier)
            /// </summary>
            [NonSerialized] private Node node;

            /// <summary>
            /// Writes the field directly, so a handle can be built before it has a node.
            /// </summary>
            public Handle(Vector3 position)
            {
                this.position = position;
            }

            /// <summary>
            /// The link is not serialized, so after loading it is null until the owning node's
            /// Spline setter runs.
            /// </summary>
            public Node Node
            {
                get { return node; }
                set { node = value; }
            }

            [Inspect]
            public override Vector3 Position
            {
                get { return position; }
                set 
                {
                    if (position != value)
                    {
                        position = value; 

                        // LinkedBezier keeps the two handles opposite while each keeps its own
                        // length: setting HandleA to (2,0,0) while HandleB has length 3 moves
                        // HandleB to (-3,0,0).
                        if (node.Spline != null && node.Spline.Type == PathType.LinkedBezier)
                        {
                            Vector3 normal = position.normalized;
                            if (node.HandleA == this)
                                node.HandleB.SetPosition(-normal * node.HandleB.Position.magnitude);
                            else
                                node.HandleA.SetPosition(-normal * node.HandleA.Position.magnitude);
                        }

                        if (node.Spline != null)
                            node.Spline.RequestCacheRefresh(); 
                    }
                }
            }

            /// <summary>
            /// Writes the partner handle's field directly so its own setter does not mirror back or
            /// request a second refresh.
            /// </summary>
            private void SetPosition(Vector3 position)
            {
                this.position = position;
            }

            public override Vector3 GetGlobalPosition()
            {
                // global position requested for cached positions (from spline evaluation, aka local)
                if (node == null || node.Spline == null)
                    return Vector3.zero;
                // Node's world position plus the handle offset rotated by the spline's world
                // rotation.
                return node.GetGlobalPosition() + (node.Spline.transform.rotation*position);
            }

            public override Quaternion GetGlobalOrientation()
            {
                // Handles share their node's world orientation.
                return node.GetGlobalOrientation();
            }
        }
        #endregion
    }
}
