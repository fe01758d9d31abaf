/*
 * Passes a new move speed to the first TPCC found at Awake.
 */
using UnityEngine;

public class PlayerSpeed : MonoBehaviour
{
    private TPCC playerController;

    private void Awake()
    {
        playerController = FindObjectOfType<TPCC>();
    }

    public void ChangeSpeed(float speed)
    {
        playerController.SetMoveSpeed(speed);
    }
}
