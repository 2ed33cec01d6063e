using UnityEngine;

/// <summary>
/// The ball of the keyboard Player: held at a player's control point while controlled, pushed by
/// a kick once released.
/// </summary>
public class Ball : MonoBehaviour
{
    public bool isControlled; // Si un jugador controla la pelota

    private Rigidbody rb;
    private Transform controlPointTF; // Punto de control del jugador que la tiene

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // The held ball follows the control point and keeps no speed of its own.
        if (isControlled)
        {
            rb.linearVelocity = Vector3.zero;
            transform.position = controlPointTF.position;
        }
    }

    public void TakeControl(Transform controlPoint, Transform player)
    {
        isControlled = true;
        controlPointTF = controlPoint;
        transform.SetParent(player);
        transform.position = controlPoint.position;
    }

    public void ReceiveKick(Vector3 force)
    {
        // Released first, so the next physics step does not pull it back to the control point.
        isControlled = false;
        controlPointTF = null;
        transform.SetParent(null);
        rb.linearVelocity = Vector3.zero;
        rb.AddForce(force, ForceMode.Impulse);
    }
}
