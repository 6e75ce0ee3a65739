/*
 * Pushes every vertex along Direction by Amp times sin(distance from Center * Freq + Phase), which
 * makes concentric waves; the length of Direction also scales the push.
 */
using UnityEngine;

public class Ripple : Modifier {

    public Vector3 Center;
    public Vector3 Direction;

    public float Amp;
    public float Freq;
    public float Phase;

    public Ripple() {
        Name = "Ripple";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {
            modifiableMesh.VertexBuffer[i] += Mathf.Sin((modifiableMesh.VertexBuffer[i] - Center).magnitude * Freq + Phase) * Amp * Direction;
        }
    }

}
