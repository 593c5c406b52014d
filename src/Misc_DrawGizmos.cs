/*
 * Component whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class Misc_DrawGizmos : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
