// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of UI components, with the overridable messages.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Not sent: no animation curves drive properties here.</summary>
        protected virtual void OnDidApplyAnimationProperties()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }
}
