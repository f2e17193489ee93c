// Stand-in for OtherCharacterMotor, the character motor of a third-party locomotion asset: it holds
// the directions PlatformCharacterController asks for. Nothing in the game uses that controller, so
// the motor moves nothing.
using UnityEngine;

public class OtherCharacterMotor : MonoBehaviour
{
    public Vector3 desiredMovementDirection;
    public Vector3 desiredFacingDirection;
}
