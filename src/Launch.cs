/*
 * Adds a burst of velocity to the Player-tagged body; forward plus up is √2 long, so about 141
 * units.
 */
using UnityEngine;

public class Launch : MonoBehaviour
{
    private Rigidbody playerBody;

    private void Start()
    {
        playerBody = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>();
    }

    public void LaunchPlayer()
    {
        playerBody.velocity += (playerBody.transform.forward + playerBody.transform.up) * 100;
    }
}
