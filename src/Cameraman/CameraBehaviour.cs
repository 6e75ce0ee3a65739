/*
 * Drives a camera from camera contexts each frame. Each update reads the current pose and strips
 * last frame's additive layer. It then runs the current context, or during a transition blends the
 * previous and current ones with an eased weight, re-applies the additive layer at its fade
 * weight, and writes the result only if it has no NaN. Transition, TransitionToPrevious and the
 * additive methods only set state (contexts, timers, weights) that the next UpdateContext
 * consumes, except that a zero transition time jump-cuts at once. The update runs from Update,
 * LateUpdate or FixedUpdate, as chosen by updateType.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Inspector;

namespace Cameraman
{
    [AdvancedInspectorAttribute]
    [ExecuteInEditMode]
    public sealed class CameraBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The context blended from during a transition, and the one TransitionToPrevious switches
        /// back to.
        /// </summary>
        private CameraContext  previousContext;
        private CameraContext  currentContext;

        /// <summary>
        /// Layer added on top of the regular result; null means no layer, and AddLayer sets it to
        /// null when a fade-out ends.
        /// </summary>
        private CameraContext  additiveContext;

        [Inspect][Descriptor(Name = "Update Type", Description = "Define when the camera is updated.")]
        public UpdateType  updateType = UpdateType.LateUpdate;

        /// <summary>
        /// Made current and jump-cut to in Awake.
        /// </summary>
        [Inspect]
        public CameraContext  defaultContext = new CameraContext();

        /// <summary>
        /// Length of the running transition in seconds; nonzero means a blend is in progress, and
        /// it is reset to zero once time reaches it.
        /// </summary>
        private float          transitionTime = 0.0f;
        /// <summary>
        /// When true the previous context keeps updating during the blend; when false the blend
        /// starts from the fixed previousTransform.
        /// </summary>
        private bool           activeTransition = true;
        private float          time = 0.0f;
        /// <summary>
        /// Pose the non-active blend starts from; it is captured when a transition starts.
        /// </summary>
        private CameraTransform  previousTransform;

        // Additive
        private float          additiveTransitionTime = 0.0f;
        /// <summary>
        /// Additive fade state: a positive additiveTransitionTime fades in, a negative one fades
        /// out, and zero holds the layer at full weight; additiveTime counts up on fade-in and down
        /// from zero on fade-out.
        /// </summary>
        private float          additiveTime = 0.0f;
        /// <summary>
        /// Current layer weight from 0 to 1, used both to add the layer and to strip it again on
        /// the next update.
        /// </summary>
        private float          additiveDelta = 0.0f;
        /// <summary>
        /// The layer last added, kept so UpdateContext can subtract what was applied before the
        /// contexts update.
        /// </summary>
        private CameraTransform  previousAdditive = new CameraTransform(0.0f, Vector3.zero, Quaternion.identity);
        
#region Public Interface
        [Inspect(InspectorLevel.Advanced)]
        public CameraContext PreviousContext
        {
            get { return (previousContext); }
        }

        [Inspect(InspectorLevel.Advanced)]
        public CameraContext CurrentContext
        {
            get { return (currentContext); }
        }

        [Inspect(InspectorLevel.Advanced)]
        public CameraContext AdditiveContext
        {
            get { return (additiveContext); }
        }

        [Inspect(InspectorLevel.Advanced)]
        public bool IsInTransition
        {
            get { return (transitionTime != 0.0f); }
        }

        [Inspect(InspectorLevel.Advanced)]
        public bool IsInAdditiveTransition
        {
            get { return (additiveTransitionTime != 0.0f); }
        }
        
        private Camera  camera;
        public Camera Camera
        {
            get { return (camera); }
        }

        /// <summary>
        /// Re-initialises the current context and jump-cuts it from the camera's present pose,
        /// skipping any blend.
        /// </summary>
        public void ContextReset()
        {
            CameraTransform   transform = new CameraTransform(camera.fieldOfView, gameObject.transform.position, gameObject.transform.rotation);

            currentContext.Init();
            UpdateCamera(currentContext.JumpCut(transform));
        }

        public void Transition (CameraContext context, float transitionTime)
        {
            Transition (context, transitionTime, true);
        }
        
        public void Transition (CameraContext context, float transitionTime, bool activeTransition)
        {
            // Re-selecting the current context is ignored, so it is not re-initialised and a
            // running blend continues.
            if (context == currentContext)
            {
                return;
            }

            previousContext = currentContext;
            currentContext = context;
            // Only the incoming context is re-initialised; the previous one keeps its state for
            // the blend.
            currentContext.Init();

            this.activeTransition = activeTransition;
            this.transitionTime = transitionTime;
            time = 0.0f;
            
            // The pose captured here is where a non-active blend starts; zero time cuts
            // immediately.
            previousTransform = new CameraTransform(camera.fieldOfView, gameObject.transform.position, gameObject.transform.rotation);
            if (transitionTime == 0.0f)
            {
                UpdateCamera(currentContext.JumpCut(previousTransform));
            }
        }

        public void TransitionToPrevious(float transitionTime)
        {
            // Swaps the two contexts, so calling it twice returns to the original; previousContext
            // must already be set, or the Init call throws. activeTransition keeps its last value.
            CameraContext   temp = previousContext;

            previousContext = currentContext;
            currentContext = temp;
            currentContext.Init();

            this.transitionTime = transitionTime;
            time = 0.0f;
            
            previousTransform = new CameraTransform(camera.fieldOfView, gameObject.transform.position, gameObject.transform.rotation);
            if (transitionTime == 0.0f)
            {
                UpdateCamera(currentContext.JumpCut(previousTransform));
            }
        }
        
        // lerp in the new context over time
        public void AdditiveTransition(CameraContext context, float transitionTime)
        {
            // Replaces any existing layer without fading the old one out; a zero time gives full
            // weight on the next update.
            additiveContext = context;
            additiveContext.Init();
            
            additiveTransitionTime = transitionTime;
            additiveTime = 0.0f;
        }
     
        // lerp in the new context over time and then lerp it out again and remove it
        public void AdditiveTransitionAndRemove(CameraContext context, float transitionIn, float time, float transitionOut)
        {
            AdditiveTransition (context, transitionIn);

            // The wait starts at this call, so the hold time includes the fade-in.
            StartCoroutine(DelayRemovedAdditive(time, transitionOut));
        }
        
        private IEnumerator DelayRemovedAdditive(float time, float transitionOut)
        {
            yield return new WaitForSeconds(time);

            RemoveAdditive(transitionOut);
        }
        
        // lerp out additive context and remove
        public void RemoveAdditive(float transitionTime)
        {
            // A negative length marks a fade-out; AddLayer counts additiveTime down from zero past
            // this value and then drops the layer. Example: 2 s gives -2, and after 0.5 s the raw
            // weight is 1 - (-0.5 / -2) = 0.75 before easing. A zero length drops it on the next update.
            additiveTransitionTime = -Mathf.Max(transitionTime, float.Epsilon);
            additiveTime = 0.0f;            
        }
#endregion

#region Update
        void Awake()
        {
            // Requires a Camera on the same object; the first pose is a jump cut from the object's
            // scene pose.
            camera = GetComponent<Camera>();

            currentContext = defaultContext;
            currentContext.Init();
            
            CameraTransform   transform = new CameraTransform(camera.fieldOfView, gameObject.transform.position, gameObject.transform.rotation);
                
            UpdateCamera(currentContext.JumpCut(transform));
        }

        void Update()
        {
            // FixedUpdate is not called while the editor is not playing, so that setting falls
            // back to Update there.
            if (updateType == UpdateType.Update || (Application.isPlaying == false && updateType == UpdateType.FixedUpdate))
            {
                UpdateContext(Time.deltaTime);
            }
        }
        
        void LateUpdate()
        {
            if (updateType == UpdateType.LateUpdate)
            {
                UpdateContext(Time.deltaTime);
            }
        }

        void FixedUpdate()
        {
            if (updateType == UpdateType.FixedUpdate)
            {
                UpdateContext(Time.fixedDeltaTime);
            }
        }

        private void UpdateContext(float deltaTime)
        {
            // Starts from the pose the camera actually has, so the contexts receive last frame's
            // output as their input.
            CameraTransform    cameraTransform = new CameraTransform(camera.fieldOfView, gameObject.transform.position, gameObject.transform.rotation);

            // Clear previous additive layer
            if (additiveContext != null)
            {
                // Strip last frame's layer first so the regular contexts see a pose without it; it
                // is re-added after them.
                cameraTransform = CameraTransform.Remove(cameraTransform, previousAdditive, additiveDelta);
            }
            
            // Regular context updates
            if (transitionTime != 0.0f)
            {
                time += Time.deltaTime;
                
                if (time >= transitionTime)
                {
                    // Transition finished: from now on only the current context updates.
                    transitionTime = 0.0f;
                    cameraTransform = currentContext.Update(cameraTransform, deltaTime);
                }
                else
                {
                    // Example: a 2 s transition at 0.5 s gives 0.25, which is then reshaped by
                    // easeInOutSine before merging.
                    float     lerp = Mathf.Clamp01(time / transitionTime);
                    
                    lerp = TweenFunctions.easeInOutSine(0.0f, 1.0f, lerp);
                    
                    if (activeTransition)
                    {
                        // Both contexts update each frame from the same input pose, and their
                        // results are merged by the eased weight.
                        cameraTransform = CameraTransform.Merge(previousContext.Update(cameraTransform, deltaTime),
                                                                currentContext.Update(cameraTransform, deltaTime), 
                                                                lerp);
                    }
                    else
                    {
                        // The current context still updates live but blends from the fixed
                        // previousTransform instead of a running previous context.
                        cameraTransform = CameraTransform.Merge(previousTransform,
                                                                currentContext.Update(cameraTransform, deltaTime),
                                                                lerp);
                    }
                }
            }
            else
            {
                cameraTransform = currentContext.Update(cameraTransform, deltaTime);
            }

            // Apply new additive layer
            if (additiveContext != null)
            {
                cameraTransform = AddLayer(cameraTransform);
            }
            
            UpdateCamera(cameraTransform);
        }
        
        /// <summary>
        /// Advances the additive fade weight and adds the layer's pose scaled by it; the added pose
        /// is stored in previousAdditive for removal on the next update.
        /// </summary>
        private CameraTransform AddLayer(CameraTransform transform)
        {
            // Additive transition
            if (additiveContext != null)
            {
                if (additiveTransitionTime != 0.0f)
                {
                    if (additiveTransitionTime > 0.0f)
                    {
                        additiveTime += Time.deltaTime;
        
                        if (additiveTime >= additiveTransitionTime)
                        {
                            // Fade-in finished: the weight stays at 1 and the layer is held until
                            // RemoveAdditive.
                            additiveTransitionTime = 0.0f;
                            additiveDelta = 1.0f;
                        }
                        else
                        {
                            additiveDelta = additiveTime / additiveTransitionTime;
                            additiveDelta = TweenFunctions.easeInOutSine(0.0f, 1.0f, additiveDelta);
                        }
                    }
                    else
                    {
                        additiveTime -= Time.deltaTime;
                        
                        if (additiveTime <= additiveTransitionTime)
                        {
                            // Fade-out finished: the layer is dropped and nothing is added this
                            // frame.
                            additiveTransitionTime = 0.0f;
                            additiveContext = null;
                        }
                        else
                        {
                            additiveDelta = 1.0f - additiveTime / additiveTransitionTime;
                            additiveDelta = TweenFunctions.easeInOutSine(0.0f, 1.0f, additiveDelta);
                        }
                    }
                }
                else
                {
                    // A held layer is applied at full weight.
                    additiveDelta = 1.0f;
                }
            }

            if (additiveContext != null)
            {
                // AdditiveUpdate takes no input pose, so the layer's values do not depend on the
                // regular result.
                previousAdditive = additiveContext.AdditiveUpdate();
                transform = CameraTransform.Add(transform, previousAdditive, additiveDelta);
            }

            return (transform);
        }
        
        private void UpdateCamera(CameraTransform cameraTransform)
        {
            // A pose with any NaN component is dropped whole, leaving the camera at its last valid
            // pose; infinities are not checked.
            if (IsValid(cameraTransform))
            {            
                    camera.fieldOfView = cameraTransform.fieldOfView;
        
                    // Here transform is the component's own Transform, not the parameter.
                    transform.position = cameraTransform.position;
                    transform.rotation = cameraTransform.rotation;
            }
        }

        private bool IsValid(CameraTransform transform)
        {
            if (float.IsNaN(transform.fieldOfView))
            {
                return (false);
            }
            
            Vector3   position = transform.position;
            if (float.IsNaN(position.x) || float.IsNaN(position.y) || float.IsNaN(position.z))
            {
                return (false);
            }

            Quaternion   rotation = transform.rotation;
            if (float.IsNaN(rotation.x) || float.IsNaN(rotation.y) || float.IsNaN(rotation.z) || float.IsNaN(rotation.w))
            {
                return (false);
            }
            
            return (true);
        }
#endregion

#region Gizmos
        void OnDrawGizmos()
        {
            // Draws a half-transparent green line one unit along the object's forward axis.
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            Gizmos.DrawLine(gameObject.transform.position, gameObject.transform.position + gameObject.transform.forward);
        }
#endregion
    }
}
