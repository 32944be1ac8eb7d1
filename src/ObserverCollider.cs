using UnityEngine;

public delegate void ObserverColliderTouchEventHandler(ObserverTouch source);

public class ObserverTouch
{
    public Collider TouchCollider;

    public ObserverTouch(Collider touchCollider)
    {
        TouchCollider = touchCollider;
    }
}

/// <summary>
/// The touch observer on a button: the engine sends OnMouseDown and OnMouseUp when its collider is touched, and
/// it raises TouchDown and TouchUp with that collider.
/// </summary>
public class ObserverCollider : MonoBehaviour
{
    public event ObserverColliderTouchEventHandler TouchDown, TouchUp;

    void OnMouseDown()
    {
        if (TouchDown != null)
        {
            TouchDown(new ObserverTouch(GetComponent<Collider>()));
        }
    }

    void OnMouseUp()
    {
        if (TouchUp != null)
        {
            TouchUp(new ObserverTouch(GetComponent<Collider>()));
        }
    }
}
