using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public float mouseSensitivity = 1f;
    public PlayerMovement player;

    /// <summary>
    /// Under gravity the camera pitches and the body (its parent) yaws; in zero gravity the body takes both. It
    /// turns by increments, so the rotations that PlayerMovement sets stay.
    /// </summary>
    void Update()
    {
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;

        if (player.gravitationalDirection == Vector3.zero)
        {
            transform.parent.Rotate(-mouseY, mouseX, 0);
        }
        else
        {
            transform.Rotate(-mouseY, 0, 0);
            transform.parent.Rotate(0, mouseX, 0);
        }
    }
}
