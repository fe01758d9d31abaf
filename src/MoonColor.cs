/*
 * Replaces this object's renderer material with newMat when SetColor runs.
 */
using UnityEngine;

public class MoonColor : MonoBehaviour
{
    public Material newMat;

    public void SetColor()
    {
        GetComponent<Renderer>().material = newMat;
    }
}
