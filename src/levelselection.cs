using UnityEngine;

public class levelselection : MonoBehaviour
{
    // The level chosen in the level selection scene, from 0.
    public static int selectedLevel;
}
