// Stand-in for the Skidmarks renderer script (not to be had here): stores mark segments in a ring, draws nothing.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
    public struct Mark
    {
        public Vector3 pos, normal;
        public float intensity, width;
        public int lastIndex;
    }

    public const int capacity = 512;
    public Mark[] marks = new Mark[capacity];
    public int count;
    int next;

    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, float width, int lastIndex)
    {
        int i = next;
        marks[i] = new Mark { pos = pos, normal = normal, intensity = intensity, width = width, lastIndex = lastIndex };
        next = (next + 1) % capacity;
        if (count < capacity) count++;
        return i;
    }

    public void OffsetSkidMark(float dz)
    {
        for (int i = 0; i < count; i++) marks[i].pos.z += dz;
    }
}
