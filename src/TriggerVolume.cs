/*
 * Forwards Unity trigger callbacks to events assigned in the inspector; with OnlyOnce set, enter
 * and exit each fire at most once, while the stay event fires on every stay callback.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class TriggerVolume : MonoBehaviour
{
    public bool OnlyOnce;
    public UnityEvent EnterEvent;
    public UnityEvent UpdateEvent;
    public UnityEvent ExitEvent;

    /// <summary>
    /// Enter and exit use separate flags, so the first exit still fires after the enter is used up.
    /// </summary>
    bool entered;
    bool exited;
    private void OnTriggerEnter(Collider other)
    {
        if (entered && OnlyOnce)
        {
            return;
        }
        entered = true;
        EnterEvent.Invoke();
    }

    void OnTriggerStay(Collider other)
    {
        UpdateEvent.Invoke();
    }

    void OnTriggerExit(Collider other)
    {
        if (exited && OnlyOnce)
        {
            return;
        }
        exited = true;
        ExitEvent.Invoke();
    }
}
