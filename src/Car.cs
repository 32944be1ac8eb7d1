using UnityEngine;

/// <summary>
/// Drives the car from the flags of the scene's gameplay: accelerate and brake set motorInput, which moves
/// motorSpeed within the top speed; the steering buttons, or the device's tilt in the layouts 3 and 4, turn it.
/// </summary>
public class Car : MonoBehaviour
{
    public float motorInput, motorSpeed;
    float acceleration = 8f, topSpeed = 30f, turnSpeed = 60f;
    gameplay game;
    Rigidbody body;

    void Start()
    {
        game = FindObjectOfType<gameplay>();
        body = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (game.isAccelerate)
        {
            motorInput = 1;
        }
        else if (game.isBrake)
        {
            motorInput = -1;
        }
        motorSpeed = Mathf.Clamp(motorSpeed + motorInput * acceleration * Time.deltaTime, -topSpeed, topSpeed);

        float steer = 0;
        int layout = PlayerPrefs.GetInt("GameControl");
        if (layout == 3 || layout == 4)
        {
            steer = Input.acceleration.x;
        }
        else if (game.isTurnLeft)
        {
            steer = -1;
        }
        else if (game.isTurnRight)
        {
            steer = 1;
        }
        transform.Rotate(0, steer * turnSpeed * Time.deltaTime, 0);
        body.velocity = transform.forward * motorSpeed;
    }
}
