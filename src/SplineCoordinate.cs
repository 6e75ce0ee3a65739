/*
 * Holds three integer fields and has no behaviour of its own.
 */
using UnityEngine;

public class SplineCoordinate : MonoBehaviour {

    public int Distance;
    public int Binormal;
    public int Height;

}
