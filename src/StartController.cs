/*
 * Enables the disabled MonoBehaviours under this object one per frame, in the order
 * GetComponentsInChildren returns them. Once a full pass finds none disabled, it stops checking,
 * so their startup is spread over several frames.
 */
using UnityEngine;

public class StartController : MonoBehaviour
{
    bool isAllActive;

    private void Update()
    {
        if (!isAllActive)
        {
            int i = 0;
            bool run = false;
            MonoBehaviour[] components = gameObject.GetComponentsInChildren<MonoBehaviour>();
            while (!run)
            {
                if (i < components.Length)
                {
                    if (!components[i].isActiveAndEnabled)
                    {
                        components[i].enabled = true;
                        run = true;
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    run = true;
                    isAllActive = true;
                }
            }
        }
    }
}
