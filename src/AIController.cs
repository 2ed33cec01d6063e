/*
 * Moves this rigidbody straight toward the ball every physics step at moveSpeed units per second,
 * and does nothing while no ball transform is assigned.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    [SerializeField]
    private Transform ballTF;

    [SerializeField]
    private float moveSpeed;

    private Rigidbody2D rb2D;

    private void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (ballTF == null)
        {
            return;
        }

        var directionToMove = (ballTF.position - transform.position).normalized;
        // Scaling by fixedDeltaTime turns moveSpeed into units per second, and the cast to Vector2
        // drops z.
        rb2D.MovePosition(rb2D.position + (moveSpeed * Time.fixedDeltaTime * (Vector2)directionToMove));
    }
}
