using UnityEngine;

/// <summary>
/// Modifier that applies turbulance onto the mesh
/// This operations is order dependent, specially with stacked turbulances, its advices to set this node to the end of the chain
/// </summary>
public class Turbulance : Modifier
{
    /// <summary>
    /// Displacement strengh of the turbulance, a value of 0 will yield no displacement and subsequently in no difference between results
    /// Values between 0-1 will yield a linear transition between the original mesh and the displaced one
    /// </summary>
    public float Amount;

    /// <summary>
    /// Frequency of the sine wave used to create the noise, smaller values will yield more subtle wave-ed effect.
    /// </summary>
    public float Freq;

    /// <summary>
    /// Amplitude influence of the freq, also known as height of the noise. Corresponds to the amount of displacment each vertex
    /// will undergo from its original position.
    /// </summary>
    public float Amp;

    /// <summary>
    /// Number of iterations the noise will undergo. Iterations over one will fractalize the noise, creating a frequency multiplication. 
    /// The amplitude is largely responsible for the intensity of the effect, so use it to modify the final result to your liking.
    /// </summary>
    public int iteration; 

    /// <summary>
    /// By driving this value with a time modifier, the noise pattern will ocilate overtime.
    /// </summary>
    public float Phase;

    public Turbulance() {
        Name = "Turbulance";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        for (int i = 0; i < modifiableMesh.VertexBuffer.Count; i++) {
            var displacedVertex = new Vector3(modifiableMesh.VertexBuffer[i].x, modifiableMesh.VertexBuffer[i].y, modifiableMesh.VertexBuffer[i].z);
            for (int j = 0; j < iteration; j++) {
                displacedVertex.x += Mathf.Sin((displacedVertex.y + Phase) * Freq * (j + 1)) * (Amp / (j + 1));
                displacedVertex.y += Mathf.Sin((displacedVertex.z + Phase) * Freq * (j + 1)) * (Amp / (j + 1));
                displacedVertex.z += Mathf.Sin((displacedVertex.x + Phase) * Freq * (j + 1)) * (Amp / (j + 1));
            }
            modifiableMesh.VertexBuffer[i] = Vector3.LerpUnclamped(modifiableMesh.VertexBuffer[i], displacedVertex, Amount);
        }
    }
}
