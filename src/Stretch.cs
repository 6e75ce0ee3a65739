/*
 * Blends each vertex toward a copy whose x and z are scaled by the square of its y distance from
 * Height. Amount 0 leaves the vertex as it is, and 1 applies the full stretch. For example, y = 3
 * and Height = 1 give a factor of 4, so at Amount 0.5, x becomes 2.5x.
 */
using UnityEngine;

public class Stretch : Modifier {

    public float Amount;
    public float Height;

    public Stretch() {
        Name = "Stretch";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {

            float a = modifiableMesh.VertexBuffer[i].y - Height;
            Vector3 tmpStretch = new Vector3(
                modifiableMesh.VertexBuffer[i].x * a * a,
                modifiableMesh.VertexBuffer[i].y,
                modifiableMesh.VertexBuffer[i].z * a * a
                );

            modifiableMesh.VertexBuffer[i] = Vector3.LerpUnclamped(modifiableMesh.VertexBuffer[i], tmpStretch, Amount);
        }
    }

}
