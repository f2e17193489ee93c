/*
 * Each frame, turns keyboard axes into a movement direction in the character's local frame and a
 * flattened facing direction toward aimTarget, and hands both to the motor found in Start.
 */
using UnityEngine;

public class PlatformCharacterController : MonoBehaviour {
    OtherCharacterMotor motor;
    public bool defaultIsWalk;
    public Transform aimTarget;
    public float walkMultiplier = 0.5f; 
    public string findAimByTag = string.Empty;
    public float maxHorizontalAimAngle=50;
    
    // Use this for initialization
    void Start () {
        motor = GetComponent<OtherCharacterMotor>();
        if (motor == null)
        {
            Debug.Log("Motor is null!!");
        }
    }

    void Update()
    {
        Vector3 tempDirection = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0);
        
        // Base movement direction on camera direction. ///////////////////
        if (tempDirection.magnitude > 1f)
            tempDirection = tempDirection.normalized;

        // Squares the length but keeps the direction: a tilt of 0.5 gives 0.25, and full tilt
        // stays 1.
        tempDirection = tempDirection.normalized * Mathf.Pow(tempDirection.magnitude, 2);

        tempDirection = Camera.main.transform.rotation * tempDirection; // rotate to camera space

        // Maps the camera's backward axis onto the character's up, laying screen input on its
        // gravity plane.
        Quaternion tempCameraRotation = Quaternion.FromToRotation(Camera.main.transform.forward*-1, transform.up);
        tempDirection = tempCameraRotation * tempDirection;    // We need the movement along the plane of our gravity rotation
        tempDirection = Quaternion.Inverse(transform.rotation) * tempDirection;
        /////////////////////////////////////////////////////////////////////

        if (walkMultiplier != 1f)
        {
            // Walk scaling applies when the shift state differs from defaultIsWalk, so shift flips
            // the default.
            if ((Input.GetKey("left shift") || Input.GetKey("right shift")) != defaultIsWalk)
            {
                tempDirection *= walkMultiplier;
            }
        }

        motor.desiredMovementDirection = tempDirection;

        //aim:
        Vector3 fwd = aimTarget.position - transform.position;
        fwd.y = 0f;
        // Faces the aim while moving (length above about 0.32) or once the aim is more than
        // maxHorizontalAimAngle degrees off forward.
        if (motor.desiredMovementDirection.sqrMagnitude>0.1f || Vector3.Angle(transform.forward, fwd)>maxHorizontalAimAngle)
        {
            motor.desiredFacingDirection = fwd;
        }

    }

}
