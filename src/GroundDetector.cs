/*
 * Counts overlapping non-trigger colliders; a count rather than a flag keeps the object grounded
 * while any of several contacts remains.
 */
using UnityEngine;

public class GroundDetector : MonoBehaviour
{
    public int ContactCount;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            ContactCount++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.isTrigger)
        {
            ContactCount--;
        }
    }

    public bool IsGrounded()
    {
        if(ContactCount > 0)
        {
            return true;
        }
        return false;
    }
}
