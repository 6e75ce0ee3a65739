using UnityEngine;

namespace Utility
{
    public class GameObjectUtility 
    {
        /// <summary>
        /// Set the parent to the given gameobject and normalize all its transform data.
        /// </summary>
        /// <param name="child">Object to set parent to</param>
        /// <param name="parent">Parent object which should not be null</param>
        public static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            if (parent != null)
            {
                child.transform.SetParent(parent.transform, false);

                RectTransform rectTransform = child.transform as RectTransform;
                if (rectTransform != null)
                {
                    rectTransform.anchoredPosition = Vector2.zero;
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;
                    rectTransform.sizeDelta = Vector2.zero;
                    Vector3 pos = rectTransform.localPosition;
                    pos.z = 0f;
                    rectTransform.localPosition = pos;
                }
                else
                {
                    child.transform.localPosition = Vector3.zero;
                }
                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;
                child.layer = parent.layer;
            }
        }

        /// <summary>
        /// Destroy all the children inside the parent Gameobject
        /// </summary>
        /// <param name="parent">A valid parent GameObject</param>
        public static void DestroyChildren(GameObject parent)
        {
			DestroyChildren(parent.transform);
        }

        /// <summary>
        /// Destroys all the children inside the parent Transform. 
        /// </summary>
        public static void DestroyChildren(Transform parentTransform, bool skipDisabledObjects = false)
		{
			int childrenCount = parentTransform.childCount;

			for(int i = childrenCount - 1; i >= 0; --i)
			{
				if(skipDisabledObjects && !parentTransform.GetChild(i).gameObject.activeSelf)
					continue;

				UnityEngine.Object.DestroyImmediate(parentTransform.GetChild(i).gameObject);
			}
		}
    }
}
