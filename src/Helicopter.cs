/*
 * Drives a helicopter through a state machine in Update: 0 idle, 1 rotor spinning down, 2 rotor
 * spinning up then climbing to flyHeight, 3 flying to the point flyHeight above the target, 4
 * descending to the ground and returning to 1. SetTarget without reset begins takeoff unless
 * already flying; the rotor turns at the end of every Update except in state 0.
 */
using UnityEngine;

[System.Serializable]
public class Helicopter : MonoBehaviour
{
    public Transform rotor;
    public int state = 1;
    private float rotorSpeed = 180F;
    private float flyRotorSpeed = 800F;
    private float rotorAcceleration = 500F;
    private float upSpeed = 5;
    private float speed = 20;
    private float flyHeight = 12;
    private Vector3 target = Vector3.zero;

    public void Start()
    {
    }

    public void SetTarget( Vector3 t, bool reset)
    {
        target = t;
        if (reset)
        {
            // Reset skips takeoff: the helicopter appears 60 units toward -z at flight height with
            // full rotor speed.
            state = 3;
            transform.position = target + new Vector3(0, flyHeight, -60);
            transform.eulerAngles = Vector3.zero;
            rotorSpeed = flyRotorSpeed;
        }
        else if (state != 3)
            state = 2;
    }

    public void Update()
    {
        switch (state)
        {
            case 1:
                // Rotor speed decays exponentially until it reaches 5, then state 0 stops the
                // rotor.
                if (rotorSpeed > 5)
                    rotorSpeed -= Time.deltaTime * rotorSpeed;
                else
                    state = 0;

                break;
            case 2:
                if (rotorSpeed < flyRotorSpeed)
                    rotorSpeed += Time.deltaTime * rotorAcceleration;
                else if (transform.position.y < flyHeight)
                {
                    float f = transform.position.y + Time.deltaTime * upSpeed;
                    Vector3 v = transform.position;
                    v.y = f;
                    transform.position = v;
                }
                else
                    state = 3;
                break;
            case 3:
                transform.LookAt(target + new Vector3(0, flyHeight, 0));
                transform.position = transform.position + transform.forward * speed * Time.deltaTime;
                // Arrival means within 3 units of the point above the target (squared distance 9).
                if (Vector3.SqrMagnitude(target + new Vector3(0, flyHeight, 0) - transform.position) < 9)
                    state = 4;
                break;
            case 4:
                if (transform.position.y > 0)
                {
                    float f = transform.position.y - Time.deltaTime * upSpeed;
                    Vector3 v = transform.position;
                    v.y = f;
                    transform.position = v;
                }
                else
                {
                    // Snaps to ground level, since the last step can overshoot below 0.
                    float y = 0;
                    Vector3 v = transform.position;
                    v.y = y;
                    transform.position = v;
                    state = 1;
                }
                break;
            case 0:
                return;
        }
        rotor.Rotate(0, -Time.deltaTime * rotorSpeed, 0);
    }
}
