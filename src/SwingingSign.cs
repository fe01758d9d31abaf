/*
 * Pushes the sign's rigidbody along its forward axis with an impulse. It then waits a random time
 * between half and double TimeBetweenSwing, e.g. 1–4 s for 2, and repeats.
 */
using UnityEngine;

public class SwingingSign : MonoBehaviour
{
    private Rigidbody body;
    public float TimeBetweenSwing;
    public float ForceAmount;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        StartCoroutine(ApplyForce());
    }

    System.Collections.IEnumerator ApplyForce()
    {
        body.AddForce(transform.forward * ForceAmount, ForceMode.Impulse);

        yield return new WaitForSeconds(Random.Range(TimeBetweenSwing /2f, TimeBetweenSwing * 2));

        StartCoroutine(ApplyForce());
    }
}
