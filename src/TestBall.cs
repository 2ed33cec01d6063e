/*
 * Controls the ball. While it is parented to a SoccerPlayer, it is held in front of that player
 * along the player's look direction with the trail off; otherwise it moves freely with the trail
 * on. A ground marker follows it every frame. SetPlayerParent hands over possession and records
 * the team, Shoot and ShootToPoint release the ball with an impulse, and ResetBall returns it to
 * the center after a delay. Entering a goal trigger reports one goal to MatchManager until the
 * ball is reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBall : MonoBehaviour
{
    private Rigidbody rb;

    [SerializeField] private Transform FieldMarker;
    [SerializeField] private float distanceFromCenter = 0.6f;

    public bool isGoal;
    public int lastTeam;

    private TrailRenderer trail;

    [Header("SFX")]
    public AudioClip bounceSFX;

    void Start()
    {
        rb = GetComponent<Rigidbody>();

        if (TryGetComponent(out TrailRenderer tr))
        {
            trail = tr;
        }        
    }

    void Update()
    {
        if (transform.parent != null && transform.parent.TryGetComponent(out SoccerPlayer parent))
        {
            Vector3 direction = distanceFromCenter * parent.lookDirection.normalized;

            // Only x and z come from the look direction, so the ball keeps its height; with the
            // default distance of 0.6, a look direction of (2,0,0) puts it at local x 0.6.
            transform.localPosition = new Vector3(direction.x, transform.localPosition.y, direction.z);

            if (trail != null)
            {
                trail.enabled = false;
            }
        }
        else
        {
            if (trail != null)
            {
                trail.enabled = true;
            }
        }

        Vector3 markerPos = transform.position;

        // Places the marker just above the ground directly under the ball, rotated 90 degrees
        // about x.
        markerPos.y = 0.01f;

        FieldMarker.position = markerPos;
        FieldMarker.eulerAngles = new Vector3(90, 0, 0);
    }

    public void SetPlayerParent(Transform player)
    {
        // Clears the old holder's ball reference first, so the previous holder no longer points at
        // this ball.
        if (transform.parent != null && transform.parent.TryGetComponent(out SoccerPlayer oldParentSc))
        {
            oldParentSc.ball = null;
        }

        transform.SetParent(player);

        if (player.TryGetComponent(out SoccerPlayer newParent))
        {
            newParent.ball = this;
            lastTeam = newParent.isTeam1 ? 1 : 2;
        }

        rb.linearVelocity = Vector3.zero;

        Debug.Log(player.gameObject.name + " has the ball!");
    }

    public void Shoot(Vector3 direction, float speed)
    {
        transform.SetParent(null);

        rb.AddForce(speed * direction, ForceMode.Impulse);
    }

    public void ShootToPoint(Vector3 initialPosition, Vector3 point)
    {
        transform.SetParent(null);

        // The impulse grows with distance, at twice the distance; a point 3 units away gives an
        // impulse of 6.
        float speed = 2f * (point - initialPosition).magnitude;
        Vector3 direction = (point - initialPosition).normalized;

        rb.AddForce(speed * direction, ForceMode.Impulse);
    }

    public void ResetBall(float time = 6f)
    {
        if (transform.parent != null && transform.parent.TryGetComponent(out SoccerPlayer parent))
        {
            parent.ball = null;
        }

        transform.SetParent(null);

        StartCoroutine(ResetBallInTime(time));
    }

    IEnumerator ResetBallInTime(float time)
    {
        // Wait
        yield return new WaitForSeconds(time);

        // Reset values
        this.transform.position = new Vector3(0f, 0.35f, 0f);
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        // isGoal is cleared only after the delay, so the ball cannot score again while it waits to
        // be reset.
        isGoal = false;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Goal") && !isGoal)
        {
            if (other.transform == MatchManager.Instance.Team1Goal)
            {
                // The ball must be more than 0.5 units past the goal's x position, left of team
                // 1's goal or right of team 2's, and isGoal stops OnTriggerStay from reporting the
                // same goal on every physics step.
                if (transform.position.x < MatchManager.Instance.Team1Goal.position.x - 0.5f)
                {
                    MatchManager.Instance.Goal(toTeam1Goal: true);
                    isGoal = true;
                }
            }
            else if (other.transform == MatchManager.Instance.Team2Goal)
            {
                if (transform.position.x > MatchManager.Instance.Team2Goal.position.x + 0.5f)
                {
                    MatchManager.Instance.Goal(toTeam1Goal: false);
                    isGoal = true;
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // The bounce sound plays only when the ball hits an object that is not a player.
        if(collision.gameObject.TryGetComponent(out SoccerPlayer player) == false)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayAudioShot(bounceSFX);
            }
        }
    }
}
