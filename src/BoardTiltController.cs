/*
 * Eases this object's local Y rotation toward a target angle every frame. The tilt methods only
 * move that target, always relative to the Y angle captured in Start, so repeated calls never add
 * up.
 */
using UnityEngine;

public class BoardTiltController : MonoBehaviour
{

    public float leftTiltAngle = -20f;

    public float rightTiltAngle = 25f;

    public float tiltSpeed = 4f;

    private float targetYRotation;
    private float baseYRotation;


    private void Start()
    {
        baseYRotation = transform.localEulerAngles.y;
        targetYRotation = baseYRotation;
    }

    private void Update()
    {
        // Sanft zum Ziel rotieren
        Vector3 current = transform.localEulerAngles;
        // LerpAngle turns the short way around 360 degrees. Using deltaTime times tiltSpeed as the
        // fraction closes a share of the remaining gap each frame: at 60 fps and speed 4 that is
        // about 6.7%, so the target is approached smoothly.
        float newY = Mathf.LerpAngle(current.y, targetYRotation, Time.deltaTime * tiltSpeed);
        transform.localEulerAngles = new Vector3(current.x, newY, current.z);
    }

    public void TiltLeft()
    {
        targetYRotation = baseYRotation + leftTiltAngle;
    }

    public void TiltRight()
    {
        targetYRotation = baseYRotation + rightTiltAngle;
    }

    public void ResetTilt()
    {
        targetYRotation = baseYRotation;
    }

}
