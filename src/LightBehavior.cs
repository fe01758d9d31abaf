/*
 * Switches a Light between steady, flickering and blinking by running one self-restarting
 * coroutine at a time.
 */
using UnityEngine;

public class LightBehavior : MonoBehaviour
{
    public LightTypes LightType;

    public enum LightTypes
    {
        Idle,
        Flickering,
        Blinking
    }

    private Light thisLight;
    private Coroutine LightRoutine;

    void Start()
    {
        thisLight = GetComponent<Light>();
        SetType(LightType);
    }

    public void SetType(LightTypes type)
    {
        LightType = type;

        // Stops the running pattern first so two never toggle the light together; Idle leaves the
        // light in whatever state it was in.
        if(LightRoutine != null)
        {
            StopCoroutine(LightRoutine);
        }

        switch (LightType)
        {
            case LightTypes.Idle:
                break;
            case LightTypes.Flickering:
                LightRoutine = StartCoroutine(FlickerUpdate());
                break;
            case LightTypes.Blinking:
                LightRoutine = StartCoroutine(BlinkUpdate());
                break;
        }
    }

    System.Collections.IEnumerator FlickerUpdate()
    {
        thisLight.enabled = false;

        yield return new WaitForSeconds(Random.Range(.1f, .2f));

        thisLight.enabled = true;

        yield return new WaitForSeconds(Random.Range(.1f, .2f));

        // Restarts itself and stores the new handle so SetType stops the latest one; each cycle
        // lasts 0.2–0.4 s.
        LightRoutine = StartCoroutine(FlickerUpdate());
    }

    System.Collections.IEnumerator BlinkUpdate()
    {
        thisLight.enabled = false;

        yield return new WaitForSeconds(.2f);

        thisLight.enabled = true;

        yield return new WaitForSeconds(.2f);

        // Fixed 0.2 s off and 0.2 s on, a 0.4 s cycle.
        LightRoutine = StartCoroutine(BlinkUpdate());
    }
}
