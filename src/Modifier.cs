using System;

/// <summary>
/// A step of a mesh modifier chain: changes the buffers of a ModifiableMesh in place.
/// </summary>
[Serializable]
public abstract class Modifier
{
    public string Name;
    public bool Enable;

    public abstract void Modify(ref ModifiableMesh modifiableMesh);
}
