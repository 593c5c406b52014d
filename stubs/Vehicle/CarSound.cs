// Stand-in for the vehicle-physics package's sound component (not to be had here): only holds the engine AudioSource.
using UnityEngine;

public class CarSound : MonoBehaviour
{
    public AudioSource engine;
}
