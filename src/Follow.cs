using UnityEngine;

/// <summary>
/// Keeps its object at target.position + offset, for an object that does not hang under its target.
/// </summary>
public class Follow : MonoBehaviour
{
    Transform target;
    Vector3 offset;

    public void Init(Transform target, Vector3 offset)
    {
        this.target = target;
        this.offset = offset;
    }

    void LateUpdate()
    {
        transform.position = target.position + offset;
    }
}
