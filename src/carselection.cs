using UnityEngine;

public class carselection : MonoBehaviour
{
    // The car chosen in the car selection scene: 0, 1 or 2.
    public static int selectedCar;
}
