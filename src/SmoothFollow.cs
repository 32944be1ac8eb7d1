using UnityEngine;

/// <summary>
/// The main camera's follow script: it moves smoothly toward a point behind and above the target and looks at it.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public static Transform target;
    float distance = 10f, height = 5f, damping = 3f;

    void LateUpdate()
    {
        if (!target)
        {
            return;
        }
        Vector3 wanted = target.position - target.forward * distance + Vector3.up * height;
        transform.position = Vector3.Lerp(transform.position, wanted, damping * Time.deltaTime);
        transform.LookAt(target);
    }
}
