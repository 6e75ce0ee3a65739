using UnityEngine;

/// <summary>
/// Modifier that apply a twist operation to a mesh.
/// This operations is order dependent, specially with stacked twists, its advices to set this node to the end of the chain
/// </summary>
public class Twist : Modifier {
    /// <summary>
    /// Which axis the twist will be performed along the mesh
    /// </summary>
    public Axis Axis;

    /// <summary>
    /// Angle to be twisted
    /// </summary>
    public float Angle;

    /// <summary>
    /// Relative influence of twisting
    /// </summary>
    public float Distance;

    public Twist() {
        Name = "Twist";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        if (Axis == Axis.X) {
            Vector3 rotAxis = Vector3.right;
            for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {
                float distance = Mathf.Abs(modifiableMesh.VertexBuffer[i].x);
                Vector3 twistedVertex = Quaternion.Euler(rotAxis * (Angle * distance * Distance)) * modifiableMesh.VertexBuffer[i];
                modifiableMesh.VertexBuffer[i] = twistedVertex;
            }
        } else if (Axis == Axis.Y) {
            Vector3 rotAxis = Vector3.up;
            for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {
                float distance = Mathf.Abs(modifiableMesh.VertexBuffer[i].y);
                Vector3 twistedVertex = Quaternion.Euler(rotAxis * (Angle * distance * Distance)) * modifiableMesh.VertexBuffer[i];
                modifiableMesh.VertexBuffer[i] = twistedVertex;
            }
        } else if (Axis == Axis.Z) {
            Vector3 rotAxis = Vector3.forward;
            for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {
                float distance = Mathf.Abs(modifiableMesh.VertexBuffer[i].z);
                Vector3 twistedVertex = Quaternion.Euler(rotAxis * (Angle * distance * Distance)) * modifiableMesh.VertexBuffer[i];
                modifiableMesh.VertexBuffer[i] = twistedVertex;
            }
        }
    }
}
