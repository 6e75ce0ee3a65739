/*
 * QualityManager calls Init from Start when a selector is assigned.
 */
using UnityEngine;

public abstract class QualitySelector : ComponentMonoBehaviour {
    
    public abstract void Init();

}
