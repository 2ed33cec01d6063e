/*
 * Runs one soccer player each frame. When MatchManager marks it as the controlled player it reads
 * keyboard, joystick and touch-button input; otherwise it runs an AI routine chosen by the
 * character's position (goalkeeper, defender, midfielder or striker). Either way the result is
 * moveVector, which Update applies through the Rigidbody. The integer playerState, changed by the
 * shoot, tackle, launch, stun and goal-reset coroutines, decides which movement routine runs and
 * whether touching the ball or an opponent can pick up or steal it. The order inside Update
 * matters: the input checks raise one-frame flags, Movement uses them, and ResetValues clears them
 * and then drains or refills stamina. Shot, pass and move values come from the character's stats
 * and lvl in SetInitialInfo, which runs again whenever running, the ability or the character
 * changes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Start fetches the Rigidbody and CapsuleCollider with GetComponent, which these attributes make
/// sure exist. The sr field is assigned separately and may point at a sprite on another object.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(SpriteRenderer))]
public class SoccerPlayer : MonoBehaviour
{
    /// <summary>
    /// Stored as a plain int in playerState and cast back where it is compared. NoMove is 0, so a
    /// player whose playerState was never set has its moveVector zeroed by Movement.
    /// </summary>
    public enum PlayerStates
    {
        NoMove = 0,
        /// <summary>
        /// The only state in which the pass, shoot and run inputs are accepted and in which
        /// ManageMove runs.
        /// </summary>
        Move,
        /// <summary>
        /// Walks back toward startPosition at double speed. Ball and collision contact are ignored
        /// in this state.
        /// </summary>
        AutoMove,
        /// <summary>
        /// Movement leaves moveVector alone, so the value written by the Tackle coroutine drives
        /// the player.
        /// </summary>
        Tackle,
        /// <summary>
        /// moveVector is zeroed each frame, and ball and collision contact are ignored.
        /// </summary>
        Stunned,
        /// <summary>
        /// Lasts 0.5 s after a kick. A loose ball touched in this state is not picked up, which
        /// keeps the kicker from grabbing it straight back.
        /// </summary>
        Shoot,
        /// <summary>
        /// Goalkeeper dive. Movement has no case for it, so the Launch coroutine's moveVector is
        /// left in place.
        /// </summary>
        Launch,
    }

    private Rigidbody rb;
    private CapsuleCollider cc;
    public SpriteRenderer sr;

    /// <summary>
    /// Ball speed for shots, and also the distance limit used in ShootToGoal. Computed in
    /// SetInitialInfo.
    /// </summary>
    private float shotForce;

    /// <summary>
    /// Speed in world units per second. moveVector is scaled to this length and multiplied by
    /// Time.deltaTime when the Rigidbody moves.
    /// </summary>
    private float moveSpeed;

    /// <summary>
    /// Longest AI pass, and the reach of most capsule casts that test whether a path is blocked.
    /// </summary>
    private float passRange = 6f;
    /// <summary>
    /// Ball speed used by StartShootBall when it aims at a point, that is, by every pass.
    /// </summary>
    private float passForce;

    /// <summary>
    /// Non-null while this player carries the ball; most AI branches split on it. The shot methods
    /// and LoseBall set it back to null.
    /// </summary>
    public TestBall ball;
    /// <summary>
    /// Team side. Team 1 attacks Team2Goal and by default faces +x; team 2 attacks Team1Goal and
    /// faces -x.
    /// </summary>
    public bool isTeam1;

    public PlayerCharacter character;

    // Depende del indice del jugador
    public Vector3 startPosition;

    /// <summary>
    /// Velocity applied each frame. The AI routines first store raw direction vectors here and then
    /// scale them to moveSpeed.
    /// </summary>
    public Vector3 moveVector = Vector3.zero;

    /// <summary>
    /// Last non-zero move direction. The controlled player shoots and tackles along it, and a
    /// body-check knocks the ball along it.
    /// </summary>
    public Vector3 lookDirection = Vector3.zero;

    /// <summary>
    /// One-frame requests. The Check methods set them, ManageMove reads them and ResetValues clears
    /// them at the end of Update.
    /// </summary>
    private bool wantsToPass;
    private bool wantsToShoot;

    /// <summary>
    /// Level that blends each stat from its base value toward 20: lvl 1 gives the base stat and lvl
    /// 13 gives 20.
    /// </summary>
    public int lvl = 1;

    
    /// <summary>
    /// Shared UI controls, copied from PlayerTouchButtons.Instance in Start.
    /// </summary>
    private FixedJoystick joystickPlayer;
    private Button ShootBtn;
    private Button SwitchBtn;
    private Button RunBtn;
    private bool _useJoystick = true;
    /// <summary>
    /// Raised by the public touch callbacks and consumed by the Check methods. They are cleared
    /// every frame while this player is not the controlled one.
    /// </summary>
    public bool buttonPressedDisparo;
    public bool buttonPressedPase;
    public bool buttonPressedCorrer;


    
    /// <summary>
    /// Cooldown written into tackleCD after a tackle. A new tackle or launch is allowed only once
    /// ManageTimers brings tackleCD to 0 or below.
    /// </summary>
    protected float tackleCDTime = 2f;
    protected float tackleCD;

    /// <summary>
    /// Launch writes this value into tackleCD, so a goalkeeper dive and a tackle share one
    /// cooldown.
    /// </summary>
    protected float launchCDTime = 1.5f;


    /// <summary>
    /// 1 while walking and runSpeedMult while running. It multiplies moveSpeed only when
    /// SetInitialInfo runs, so every change here is followed by that call.
    /// </summary>
    private float speedMult = 1f;
    /// <summary>
    /// Run effect. It plays while speedMult is above 1 and is stopped otherwise.
    /// </summary>
    public ParticleSystem particula;
    private float runSpeedMult = 1.8f;

    /// <summary>
    /// Changed once per Update call, not per second: −0.05 while running and +0.025 otherwise. For
    /// example, with maxStamina 10 a full bar lasts 200 frames of running and takes 400 frames to
    /// refill from empty.
    /// </summary>
    private float currentStamina;
    private float maxStamina;


    private float velocityoriginal; 

    /// <summary>
    /// True while ManageMove is handling this player from input, false while the AI branch runs.
    /// </summary>
    public bool controlPlayer;

    /// <summary>
    /// Habilidad component on the object named "SpecialBtn", looked up in Start. Hability reads its
    /// habilidadactivo flag every frame.
    /// </summary>
    public Habilidad Btnhabilida;

    /// <summary>
    /// Current PlayerStates value as an int. The coroutines write it, and Movement, the input
    /// checks, OnTriggerStay and OnCollisionEnter read it.
    /// </summary>
    public int playerState;



    /// <summary>
    /// Expects character to be assigned already, because the stamina, base speed and stats below
    /// are all read from it.
    /// </summary>
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        cc = GetComponent<CapsuleCollider>();
        // Default facing before any movement: toward the goal this team attacks.
        lookDirection = new Vector3((isTeam1) ? 1 : -1, 0f, 0f);

        // Stamina starts full. A character with baseStamina 0 has a ratio of 0.
        currentStamina = maxStamina = character.baseStamina;

        // The base speed is saved here, and again by UpdateCharacter, because Hability writes 0
        // into character.baseSpeed while the ability is active and puts this value back when it
        // ends. OnDisable also puts it back.
        velocityoriginal = character.baseSpeed;

        // Runs after velocityoriginal is saved, so the first stats come from the unmodified base
        // speed.
        SetInitialInfo();


        // propiedades de joystick y boton de disparo a partir de la jerarquia

        joystickPlayer = PlayerTouchButtons.Instance.joystickPlayer;
        // PlayerTouchButtons.Instance must exist before this Start runs, or these lookups fail.
        ShootBtn = PlayerTouchButtons.Instance.ShootBtn;
        SwitchBtn = PlayerTouchButtons.Instance.SwitchBtn;
        RunBtn = PlayerTouchButtons.Instance.RunBtn;

        // encontrar botón de habilidad a partir de la jerarquia

        foreach (GameObject objeto in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            // FindObjectsOfTypeAll also returns inactive objects. If several share this name, the
            // last one enumerated wins; if none does, both fields keep their inspector values.
            // Update uses btnhabilidad every frame.
            if (objeto.name == "SpecialBtn")
            {
                btnhabilidad = objeto;

                Btnhabilida = objeto.GetComponent<Habilidad>();
            }


        }


     
    }

    /// <summary>
    /// Each stat is base + (20 − base) × (lvl − 1) / 12 (the Pow with exponent 1 leaves the
    /// fraction unchanged), then square-rooted and scaled. For example, baseShot 8 at lvl 1 gives 5
    /// × √8 ≈ 14.14, and at lvl 7 it gives 5 × √(8 + 12 × 0.5) = 5 × √14 ≈ 18.71. Move speed is
    /// speedMult × 1.2 × √stat, so baseSpeed 9 at lvl 1 gives 3.6, or 6.48 while running.
    /// </summary>
    private void SetInitialInfo()
    {
        shotForce = 5 * (float)System.Math.Sqrt(character.baseShot + (20 - character.baseShot) * System.Math.Pow((lvl - 1) / 12f, 1));
        moveSpeed = speedMult * 0.3f * 4 * (float)System.Math.Sqrt(character.baseSpeed + (20 - character.baseSpeed) * System.Math.Pow((lvl - 1) / 12f, 1));
        passForce = 5 * (float)System.Math.Sqrt(character.basePass + (20 - character.basePass) * System.Math.Pow((lvl - 1) / 12f, 1));
    }

    /// <summary>
    /// Swaps the stats at runtime and saves the new base speed for Hability to restore. Stamina and
    /// maxStamina keep the values taken from the previous character in Start.
    /// </summary>
    public void UpdateCharacter(PlayerCharacter newCharacter)
    {
        character = newCharacter;
        velocityoriginal = character.baseSpeed;
        SetInitialInfo();
        // The skin controller lives on the sprite's object. If that object has none, only the
        // stats change.
        if (sr.gameObject.TryGetComponent(out SoccerPlayerAnimController newController))
        {
            newController.SetSkin();
        }
    }

    private void Update()
    {
        // Input checks run before Movement so that a press raises its flag in the same frame
        // ManageMove reads it.
        CheckBallPass();
        CheckBallShot();
        CheckRun();
        Movement();
        // Runs after Movement, so a speed change from the ability shows in the next frame's
        // moveVector.
        Hability();

        // Facing follows horizontal movement above 0.5 units/s. Slower movement falls through to
        // facing the ball, and an exactly equal x keeps the previous flip.
        if (moveVector.x > 0.5f && character.position != SoccerPosition.GoalKeeper)
        {
            sr.flipX = false;
        }
        else if (moveVector.x < -0.5f && character.position != SoccerPosition.GoalKeeper)
        {
            sr.flipX = true;
        }
        else
        {
            float xDiff = (MatchManager.Instance.ball.transform.position - transform.position).x;
            if (xDiff > float.Epsilon)
            {
                sr.flipX = false;
            }
            else if (xDiff < -float.Epsilon)
            {
                sr.flipX = true;
            }
        }

        // Goalkeepers always face the ball, overriding the choice above; a ball exactly level in x
        // gives flipX false.
        if (character.position == SoccerPosition.GoalKeeper)
        {
            float xDiff = (MatchManager.Instance.ball.transform.position - transform.position).x;
            sr.flipX = xDiff < 0;
        }

        if (ball != null)
        {
            // moveVector is rebuilt each frame in most branches, so a ball carrier's step this
            // frame is 90% of the computed vector.
            moveVector *= 0.9f;
        }
        // Keeps the last direction while standing still, so a stationary player still shoots and
        // tackles where it last moved.
        if (moveVector.magnitude > float.Epsilon)
        {
            lookDirection = moveVector.normalized;
        }
        // moveVector is a velocity, so multiplying by Time.deltaTime makes the step independent of
        // frame rate.
        rb.MovePosition(rb.position + moveVector * Time.deltaTime);

        ManageTimers();

        // Runs last, after Movement has read the one-frame flags, and handles stamina drain or
        // refill.
        ResetValues();

        // The ability button is enabled only while some player of either team owns the ball. Only
        // the controlled player's Update sets it; the others leave it as it is.
        SoccerPlayer statePlayer = MatchManager.Instance.GetBallOwner();

        Button habilidadButton = btnhabilidad.GetComponent<Button>();

        if (MatchManager.Instance.playerControl == this)
        {
            if (statePlayer != null)
            {
                habilidadButton.interactable = true;

            }
            else
            {
                habilidadButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Clears the requests for the next frame and updates stamina. Running until stamina reaches 0
    /// drops speedMult to 1 and recomputes the stats, and CheckRun then stops the particles next
    /// frame.
    /// </summary>
    private void ResetValues()
    {
        wantsToPass = false;
        wantsToShoot = false;

        if (speedMult > 1f)
        {
            currentStamina -= 0.05f;
            if (currentStamina <= 0f)
            {
                currentStamina = 0f;
                speedMult = 1f;
                SetInitialInfo();
            }
        }
        else 
        {
            currentStamina = System.Math.Clamp(currentStamina + 0.025f, 0f, maxStamina);
        }
    }



    /// <summary>
    /// Object found by name in Start. Update fetches its Button every frame, so it must be
    /// non-null.
    /// </summary>
    public GameObject btnhabilidad;


    /// <summary>
    /// Touch callback. The flag stays raised while this player is controlled but not in Move, so a
    /// press during a shot or tackle takes effect once Move returns.
    /// </summary>
    public void PaseBalon()
    {
        Debug.Log($"{gameObject.name} Pass pressed");
        buttonPressedPase = true;
    }

    /// <summary>
    /// Touch callback for shoot, which also tackles when this player has no ball (see ManageMove).
    /// </summary>
    public void DisparoBalon()
    {
        Debug.Log($"{gameObject.name} Shoot pressed");
        buttonPressedDisparo = true;
    }

    /// <summary>
    /// Touch callback that toggles running; it is handled in CheckRun.
    /// </summary>
    public void Correr()
    {
        Debug.Log($"{gameObject.name} Run pressed");
        buttonPressedCorrer = true;
    }

    private void CheckBallPass()
    {

        // Diagnostic log of whether this player is controlled and in Move, printed whenever pass
        // is pressed.
        if (Input.GetKeyDown(KeyCode.K) || buttonPressedPase)
        {
            Debug.Log((MatchManager.Instance.playerControl != null) + " " + MatchManager.Instance.playerControl + " " + this + " " + (playerState == (int)PlayerStates.Move) + " " + (Input.GetKeyDown(KeyCode.K) || buttonPressedPase));
        }

        // A pass request counts only for the controlled player in Move. Every other player drops
        // any pending press so it cannot fire after control changes.
        if (MatchManager.Instance.playerControl != null && MatchManager.Instance.playerControl == this)
        {

            if (playerState == (int)PlayerStates.Move && (Input.GetKeyDown(KeyCode.K) || buttonPressedPase))
            {
                wantsToPass = true;
                buttonPressedPase = false;
            }    
        }
        else
        {
            buttonPressedPase = false;
        }
    }

    /// <summary>
    /// K passes, J shoots, LeftShift runs. One shoot request becomes a shot with the ball or a
    /// tackle without it.
    /// </summary>
    private void CheckBallShot()
    {
        if (MatchManager.Instance.playerControl != null && MatchManager.Instance.playerControl == this)
        {
            if (playerState == (int)PlayerStates.Move && (Input.GetKeyDown(KeyCode.J) || buttonPressedDisparo))
            {
                wantsToShoot = true;
                buttonPressedDisparo = false;
            }
        }
        else
        {
            buttonPressedDisparo = false;
        }
    }

    /// <summary>
    /// A press toggles running: it starts only with stamina above 0 and stops on the next press.
    /// Losing control cancels running and its particles. The last block stops the particles
    /// whenever walking and otherwise aims the emitter shape by facing.
    /// </summary>
    private void CheckRun()
    {
        if (MatchManager.Instance.playerControl != null && MatchManager.Instance.playerControl == this)
        {
            if (playerState == (int)PlayerStates.Move && (Input.GetKeyDown(KeyCode.LeftShift) || buttonPressedCorrer))
            {
                if (speedMult <= 1f)
                {
                    if (currentStamina > 0f)
                    {
                        speedMult = runSpeedMult;
                        SetInitialInfo();
                        if (particula != null && !particula.isPlaying)
                        {
                            particula.Play();
                        }
                    } 
                }
                else
                {
                    speedMult = 1f;
                    SetInitialInfo();
                }
                buttonPressedCorrer = false;
            }
        }
        else
        {
            buttonPressedCorrer = false;
            if (particula != null && particula.isPlaying)
            {
                particula.Stop();
            }
            if (speedMult > 1f)
            {
                speedMult = 1f;
                SetInitialInfo();
            }
        }

        if (particula != null)
        {
            if (speedMult <= 1f)
            {
                particula.Stop();
            }
            else
            {
                ParticleSystem.ShapeModule particleShape = particula.shape;
                // The emitter shape turns 90 degrees in y when the sprite is flipped and −90
                // degrees otherwise, so the effect follows the sprite's facing.
                particleShape.rotation = new Vector3(0f, (sr.flipX) ? 90f : -90f, 0f);
            }  
        }
        
        
    }

    /// <summary>
    /// tackleCD may end slightly below zero. The checks use &lt;= 0, so that still counts as ready.
    /// </summary>
    private void ManageTimers()
    {
        if (tackleCD > 0f)
        {
            tackleCD -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Shoot and Launch fall to the default case, and Tackle breaks without changes, so in all
    /// three the last written moveVector, usually from a coroutine, keeps moving the player.
    /// </summary>
    private void Movement()
    {
        switch ((PlayerStates)playerState)
        {
            default:
                break;
            case PlayerStates.Move:
                ManageMove();
                break;
            case PlayerStates.AutoMove:
                ManageAutoMove();
                break;
            case PlayerStates.Tackle:
                break;
            case PlayerStates.NoMove:
            case PlayerStates.Stunned:
                moveVector = Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// Heads back to startPosition at twice moveSpeed and stops within one second's travel. For
    /// example, with moveSpeed 3.6 it stops within 7.2 units. ResetPositionAfterGoal later snaps
    /// the player to the exact spot.
    /// </summary>
    private void ManageAutoMove()
    {
        moveVector = startPosition - transform.position;
        moveVector.y = 0f;
        if (moveVector.magnitude <= (2f * moveSpeed))
        {
            moveVector = Vector3.zero;
        }
        else
        {
            moveVector = (2f * moveSpeed) * moveVector.normalized;
        }
        
    }

    /// <summary>
    /// Three paths. A pass request hands the ball or control to a teammate. Otherwise the
    /// controlled player reads input, unless the opposing goalkeeper holds the ball. Every other
    /// case runs the AI for this position.
    /// </summary>
    private void ManageMove()
    {
        SoccerPlayer ballOwner = MatchManager.Instance.GetBallOwner();

        // While the opposing goalkeeper holds the ball, the controlled player falls through to the
        // AI branch and stops answering input.
        bool enemyGK = ballOwner != null && ballOwner.isTeam1 != this.isTeam1 && ballOwner.character.position == SoccerPosition.GoalKeeper;
            
        if (MatchManager.Instance.playerControl != null && MatchManager.Instance.playerControl == this && wantsToPass)
        {
            wantsToPass = false;
            // With the ball this passes and moves control to the receiver. Without it, control
            // goes to the teammate nearest the ball.
            SwitchPlayer();
        }
        else if (MatchManager.Instance.playerControl != null && MatchManager.Instance.playerControl == this && !enemyGK)
        {
            
            controlPlayer = true;


            // Keyboard axes and joystick are added and then normalized, so any tilt moves at full
            // moveSpeed. With no input the normalized vector is zero and the player stops.
            moveVector.x = Input.GetAxis("Horizontal") + joystickPlayer.Horizontal;


            moveVector.z = Input.GetAxis("Vertical") + joystickPlayer.Vertical;
            moveVector = moveVector.normalized;
            moveVector *= moveSpeed;

            
            // The shot goes along lookDirection, the last movement direction, at shotForce.
            // Without the ball the same request tackles with force 2, but only once the cooldown
            // has run out.
            if (ball != null)
            {
                if (wantsToShoot)
                {
                    StartShootBall(lookDirection.normalized, shotForce);
                }
            }
            else if (tackleCD <= 0f)
            {
                if (wantsToShoot)
                {
                    StartTackle(lookDirection.normalized, 2);
                }
                
            }
        }
        else
        {
            // Each behavior stores a raw direction whose length only feeds its own distance
            // checks; the normalize step below turns it into a full-speed move or a stop.
            switch (character.position)
            {
                case SoccerPosition.GoalKeeper:
                    GoalKeeperBehavior();
                    break;
                case SoccerPosition.Defender:
                    DefenderBehavior();
                    break;
                case SoccerPosition.Midfielder:
                    MidfielderBehavior();
                    break;
                case SoccerPosition.Striker:
                    StrikerBehavior();
                    break;
                default:
                    break;
            }

            controlPlayer = false;

            if (ball != null)
            {
                // ShootToGoal may kick the ball away here, which sets ball to null and the state
                // to Shoot.
                ShootToGoal();
            }
            moveVector = moveVector.normalized;
            moveVector *= moveSpeed;
        }


    }

    /// <summary>
    /// Used while carrying the ball. It sweeps three rays at +10, 0 and -10 degrees along the
    /// current move. While an opponent is hit, it turns the original move by +30, -30, +60, -60
    /// and so on, growing with i, and sweeps the new direction. At most 12 tries, so the largest
    /// turn is 180 degrees.
    /// </summary>
    private void RotateIfCollision()
    {
        Vector3 initialMove = moveVector;
        for (int i = 0; i < 12; i++)
        {
            bool hitDetected = false;
            for (int j = 0; j < 3; j++)
            {
                // The three rays sit at +10, 0 and −10 degrees around the current move, which
                // after the first turn is already rotated.
                Vector3 newMove = Quaternion.Euler(0f, 10f * (1 - j), 0f) * moveVector.normalized;
                RaycastHit hit;
                // In this library call the capsule spans from the player to passRange ahead and is
                // then swept a further passRange along the same direction, all on the Players
                // layer only.
                Physics.CapsuleCast(transform.position, transform.position + passRange * newMove, 1.5f, newMove, out hit, passRange, LayerMask.GetMask("Players"));
                // Only opponents force a turn; a teammate in the way counts as a clear path.
                if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player) && player.isTeam1 != isTeam1)
                {
                    // Turns are always taken from the original move, never stacked. For example, i
                    // = 3 gives −1 × (1 + 1) × 30 = −60 degrees, and i = 10 gives +180.
                    moveVector = Quaternion.Euler(0f, (i % 2 == 0 ? 1 : -1) * (1 + i / 2) * 30, 0f) * initialMove;
                    hitDetected = true;
                    break;
                }
            }
            // The first direction with no opponent in all three rays is kept. If every try is
            // blocked, the turn from the last try stays.
            if (!hitDetected)
            {
                break;
            }
        }
    }

    /// <summary>
    /// With the ball the keeper passes out or walks forward. Without it the keeper tracks the ball
    /// inside a box in front of its own goal, and may tackle, chase or dive when the ball comes
    /// close.
    /// </summary>
    private void GoalKeeperBehavior()
    {
        if (ball != null)
        {

            // Only teammates within passRange (6) of the ball count as targets.
            SoccerPlayer closestPlayer = MatchManager.Instance.GetClosestPlayer(ball.transform.position, isTeam1, new List<SoccerPlayer>() { this }, passRange);

            Vector3 returnDir = startPosition - transform.position;

            returnDir.y = 0;

            moveVector = returnDir;
            // Within 2 of the start spot the keeper stops; otherwise the raw vector is at least 2
            // long. The test at the end of the ball branch depends on that split.
            if (moveVector.magnitude < 2f)
            {
                moveVector = Vector3.zero;
            }

            // A pass is tried only when no opponent stands within 6 of the chosen teammate.
            if (closestPlayer != null && MatchManager.Instance.GetClosePlayers(closestPlayer.transform.position, !isTeam1, new List<SoccerPlayer>(), 6f).Length == 0)
            {
                Vector3 shootDir = closestPlayer.transform.position - transform.position;
                shootDir.y = 0f;
                RaycastHit hit;
                // Wider check than the field players use (radius 3). The pass goes ahead if the
                // first player hit is a teammate other than the keeper or if nothing is hit; an
                // opponent in the lane blocks the pass.
                Physics.CapsuleCast(transform.position, transform.position + passRange * shootDir.normalized, 3f, shootDir.normalized, out hit, passRange, LayerMask.GetMask("Players"));
                if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player))
                {
                    if (player.isTeam1 == isTeam1 && player != this)
                    {
                        Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                        if (isTeam1)
                        {
                            MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                        }
                        else
                        {
                            MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                        }
                        StartShootBall(closestPlayer.transform.position);
                    }
                }
                else
                {
                    Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                    if (isTeam1)
                    {
                        MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                    }
                    else
                    {
                        MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                    }
                    StartShootBall(closestPlayer.transform.position);
                }
                
            }
            else if (closestPlayer == null && (moveVector.magnitude < 2f))
            {
                moveVector = new Vector3((isTeam1) ? 1 : -1, 0f, 0f);
            }  
        }
        else
        {
            SoccerPlayer ballOwner = MatchManager.Instance.GetBallOwner();
            TestBall testBall = MatchManager.Instance.ball;
            // Own goal: team 1 defends Team1Goal. The box below is placed on the field side of
            // this goal.
            Transform returnPos = isTeam1 ? MatchManager.Instance.Team1Goal : MatchManager.Instance.Team2Goal;

            Rigidbody ballRB = testBall.GetComponent<Rigidbody>();
            Vector3 ballPos = testBall.transform.position;
            Vector3 ballDir = testBall.transform.position - transform.position;
            ballDir.y = 0f;

            // Box size as (depth in x, width in z): the full box is 5 × 12.35 and the smallest is
            // 1.45 × 5.3.
            Vector2 defaultVector = new Vector2(5, 12.35f);
            Vector2 minLimits = new Vector2(1.45f, 5.3f);
            Vector2 minMaxLimits = defaultVector;

            // While someone holds the ball the box shrinks as the ball nears the goal. For
            // example, an x distance of 9 gives t = 0.5 and a box of about 3.23 × 8.83. At 6 or
            // less it is the smallest box, at 12 or more the full box.
            if (ballOwner != null)
            {
                float xDistance = Mathf.Abs(ballPos.x - returnPos.position.x);
                float maxDistance = 12;
                float t = Mathf.InverseLerp(6, maxDistance, xDistance);
                minMaxLimits = Vector2.Lerp(minLimits, defaultVector, t);
            }
            

            // Reacts only when the ball is within 5.7 of the goal in x and 6.5 in z.
            if (Mathf.Abs(ballPos.x - returnPos.position.x) <= 5.7f && Mathf.Abs(ballPos.z - returnPos.position.z) <= 6.5f)
            {
                if (ballOwner != null)
                {
                    if (ballOwner.isTeam1 != this.isTeam1)
                    {
                        // Si el balon esta lejos intenta robar, sino se acerca (progresivo)


                        minMaxLimits = defaultVector;
                        // Tackles within 2 once the cooldown has run out; otherwise it heads for
                        // the ball.
                        if (ballDir.magnitude < 2f && tackleCD <= 0f)
                        {
                            StartTackle(ballDir.normalized, 2f);
                        }
                        else 
                        {
                            moveVector = ballDir;
                        }
                    }
                    else if (ballOwner.isTeam1 == this.isTeam1)
                    {
                        // Si este tiene el balon se acerca a su posición (si no esta en su posicion)

                        minMaxLimits = minLimits;
                        // Own team holds the ball near goal: the box is at its smallest, and the
                        // keeper heads for the ball unless it is closer than one frame's step.
                        if (ballDir.magnitude > Time.deltaTime * moveSpeed)
                        {
                            moveVector = ballDir;
                        }
                          
                        else
                        {
                            moveVector = Vector3.zero;
                        } 
                        
                    }
                }
                else if (ballOwner == null)
                {
                    minMaxLimits = defaultVector;
                    // Persigue al balon
                    moveVector = ballDir;
                    Vector3 ballVelocity = ballRB.linearVelocity;
                    ballVelocity.y = 0f;

                    // A loose ball slower than 1.5 is simply chased; faster balls get the
                    // interception checks below.
                    if (ballVelocity.magnitude > 1.5f)
                    {
                        Vector3 toBallDir = transform.position - ballPos;
                        toBallDir.y = 0f;
                        // toBallDir points from the ball to the keeper. A dot product of 0 or less
                        // means the ball is not coming toward the keeper, so the method returns
                        // with moveVector aimed at the ball.
                        if (Vector3.Dot(ballVelocity, toBallDir) <= 0f)
                        {
                            return;
                        }
                        // A cosine above 0.9 means the ball is heading almost straight at the
                        // keeper, so it stays aimed at the ball and skips the clamped positioning.
                        if (Vector3.Dot(ballVelocity.normalized, toBallDir.normalized) > 0.9f)
                        {
                            return;
                        }
                        Vector3 goalKeeperPoint = ballPos;
                        // Samples the ball's path every 0.2 s up to 1.8 s ahead. The first point
                        // the keeper can reach, within 3 + 0.2 × i × moveSpeed, becomes the
                        // target, pushed a further 0.1 s along the path. For example, with
                        // moveSpeed 3.6 the point one second ahead (i = 5) counts if it is within
                        // 6.6.
                        for (int i = 0; i < 10; i++)
                        {
                            Vector3 aux = ballPos + 0.2f * i * ballVelocity;
                            Vector3 auxDir = aux - transform.position;
                            auxDir.y = 0f;
                            if (auxDir.magnitude <= 3f + 0.2f * i * moveSpeed)
                            {
                                goalKeeperPoint = aux + 0.1f * ballVelocity;
                                moveVector = goalKeeperPoint - transform.position;
                                break;
                            }
                        }
                        Vector3 ballGoalKeeperDirection = goalKeeperPoint - transform.position;
                        ballGoalKeeperDirection.y = 0f;

                        // Dives with force 4 when the target is within 3 and the shared cooldown
                        // is ready. If no sample was reachable the target stays at the ball, so a
                        // close ball still triggers the dive.
                        if (ballGoalKeeperDirection.magnitude <= 3f && tackleCD <= 0f)
                        {
                            StartLaunch(ballGoalKeeperDirection.normalized, 4f);
                        }
                    }
                }
                
            }


            // Unless the method returned early, this final step sets moveVector, so the branch
            // above acts through minMaxLimits and any tackle or launch it started. The target is
            // the ball position clamped into the box: a goal at positive x extends the box toward
            // −x, and z is limited to half the width on each side.
            if (returnPos.position.x > 0f)
            {
                ballPos.x = Mathf.Clamp(ballPos.x, returnPos.position.x - minMaxLimits.x, returnPos.position.x);
            }
            else
            {
                ballPos.x = Mathf.Clamp(ballPos.x, returnPos.position.x, returnPos.position.x + minMaxLimits.x);
            }

            ballPos.z = Mathf.Clamp(ballPos.z, returnPos.position.z - 0.5f * minMaxLimits.y, returnPos.position.z + 0.5f * minMaxLimits.y);

            // Vector3.Lerp clamps its factor to 1. At 60 fps the factor is about 0.67, and at
            // 0.025 s per frame or slower the keeper aims for the full clamped point.
            Vector3 returnVector = Vector3.Lerp(transform.position, ballPos, Time.deltaTime * 40f) - transform.position;
            returnVector.y = 0f;
            if (returnVector.magnitude > (Time.deltaTime * moveSpeed))
            {
                moveVector = returnVector;
            }
            else
            {
                moveVector = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// With the ball a defender passes, carries it or advances, then steers around opponents.
    /// Without it, it presses, marks or returns, depending on who owns the ball and whether the
    /// ball lies in the zone this defender covers.
    /// </summary>
    private void DefenderBehavior()
    {
        TestBall testBall = MatchManager.Instance.ball;

        if (ball != null)
        {
            // The receiver can be anyone except this player and its own goalkeeper, at any
            // distance.
            SoccerPlayer closestPlayer = MatchManager.Instance.GetClosestPlayer(ball.transform.position, isTeam1, new List<SoccerPlayer>() { this, MatchManager.Instance.GetTeamGoalKeeper(isTeam1) }, float.MaxValue);
            if (closestPlayer != null)
            {
                Vector3 passDir = closestPlayer.transform.position - transform.position;
                passDir.y = 0f;
                
                // A pass is allowed to a striker, to a teammate at or ahead of this player in
                // attacking x, or to anyone when at least two opponents are within 3 of this
                // player.
                bool isCorrectPosition = closestPlayer.character.position == SoccerPosition.Striker || (isTeam1 && passDir.x >= 0f) || (!isTeam1 && passDir.x <= 0f) || MatchManager.Instance.GetClosePlayers(transform.position, !isTeam1, new List<SoccerPlayer>(), 3f).Length >= 2;

                if (passDir.magnitude <= passRange && isCorrectPosition)
                {
                    moveVector = passDir;
                    RaycastHit hit;
                    // Sends the pass if the first player in the lane is a teammate or if nobody is
                    // in it. An opponent in the lane cancels the pass, and the defender just moves
                    // toward the receiver.
                    Physics.CapsuleCast(transform.position, transform.position + passRange * moveVector.normalized, 1.5f, moveVector.normalized, out hit, passRange, LayerMask.GetMask("Players"));
                    if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player))
                    {
                        if (player.isTeam1 == isTeam1)
                        {
                            Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                            if (isTeam1)
                            {
                                MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                            }
                            else
                            {
                                MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                            }
                            StartShootBall(closestPlayer.transform.position);
                        }
                    }
                    else
                    {
                        Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                        if (isTeam1)
                        {
                            MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                        }
                        else
                        {
                            MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                        }
                        StartShootBall(closestPlayer.transform.position);
                    }
                }
                else if (isCorrectPosition)
                {
                    // Beyond 10 the defender moves only along x toward the receiver, which closes
                    // the field distance without drifting sideways.
                    if (passDir.magnitude > 10f)
                    {
                        moveVector = new Vector3(passDir.x, 0f, 0f);
                    }
                    else
                    {
                        moveVector = passDir;
                    }
                }
                else
                {
                    Vector3 goalDir = (isTeam1 ? MatchManager.Instance.Team2Goal : MatchManager.Instance.Team1Goal).position - transform.position;
                    goalDir.y = 0f;
                    moveVector = goalDir;
                    // Far from goal and not yet level with it in x, the carrier drops the z part
                    // and runs straight down the field.
                    if (goalDir.magnitude > 10f && System.Math.Abs(goalDir.x) > 4f)
                    {
                        moveVector.z = 0f;
                    }
                }
            }
            else
            {
                // With no teammate found the carrier runs straight forward along x.
                moveVector = new Vector3((isTeam1) ? 1 : -1, 0f, 0f);
            }
            RotateIfCollision();
        }
        else
        {
            if (MatchManager.Instance.GetBallOwner() != null)
            {
                SoccerPlayer ballOwner = MatchManager.Instance.GetBallOwner();
                if (ballOwner.isTeam1 != this.isTeam1)
                {
                    Vector3 ballVector = testBall.transform.position - transform.position;
                    ballVector.y = 0f;
                    // Zone test when an opponent owns the ball: it must be more than 3.5 into this
                    // team's half (x < −3.5 for team 1).
                    bool isCorrectPosition = (isTeam1) ? testBall.transform.position.x < -3.5f : testBall.transform.position.x > 3.5f;
                    // With two defenders each covers the z side of its start spot. With three, the
                    // middle one (start z exactly 0) covers |z| < 8 and the outer ones cover z ≥ 8
                    // or z ≤ −8. Any other count uses only the x test.
                    switch (MatchManager.Instance.GetTeamDefenders(isTeam1).Count)
                    {
                        case 2:
                            isCorrectPosition = isCorrectPosition && ((startPosition.z > 0f) ? testBall.transform.position.z > 0f : testBall.transform.position.z < 0f);
                            break;
                        case 3:
                            isCorrectPosition = isCorrectPosition && ((startPosition.z == 0) ? (testBall.transform.position.z > -8f && testBall.transform.position.z < 8f) : ((startPosition.z > 0f) ? testBall.transform.position.z >= 8f : testBall.transform.position.z <= -8f));
                            break;
                    }

                    // Si el balon esta lejos intenta robar, sino se acerca (progresivo)

                    if ((isCorrectPosition || ballVector.magnitude < 3f || ballVector.magnitude > 10f || this == ((isTeam1) ? MatchManager.Instance.player1ShouldGetBall : MatchManager.Instance.player2ShouldGetBall)) && ballOwner.character.position != SoccerPosition.GoalKeeper)
                    {
                        moveVector = ballVector;
                        // Tackles within 1.5 once the cooldown is ready, and only while the ball
                        // is parented to someone, that is, being carried.
                        if (tackleCD <= 0f && testBall.transform.parent != null && ballVector.magnitude < 1.5f)
                        {
                            StartTackle(ballVector.normalized, 2f);
                        }
                    }
                    else
                    {
                        // Busca jugador mas cercano al portero
                        SoccerPlayer closestPlayer = MatchManager.Instance.GetClosestPlayer(testBall.transform.position, !isTeam1, new List<SoccerPlayer>() { MatchManager.Instance.GetTeamGoalKeeper(!isTeam1), MatchManager.Instance.GetBallOwner() }, 6f);
                        if (closestPlayer != null && ballOwner.character.position != SoccerPosition.GoalKeeper)
                        {
                            Vector3 tackleDirection = closestPlayer.transform.position - transform.position;
                            tackleDirection.y = 0;

                            moveVector = tackleDirection;
                            if (moveVector.magnitude < 2f)
                            {
                                moveVector = Vector3.zero;
                            }
                        }
                        else
                        {
                            Vector3 returnVector = startPosition - transform.position;
                            if (ballOwner.character.position != SoccerPosition.GoalKeeper)
                            {
                                // Shifts the start spot by 75% of the ball's x and 25% of its z.
                                // For example, start (−8, 0, 4) with the ball at (4, 0, −2) gives
                                // a target of (−5, 0, 3.5).
                                returnVector += new Vector3(0.75f * testBall.transform.position.x, 0f, 0.25f * testBall.transform.position.z);
                            }
                            returnVector.y = 0;


                            moveVector = returnVector;
                            if (moveVector.magnitude < 2f)
                            {
                                moveVector = Vector3.zero;
                            }
                        }
                        
                    }

                }
                else
                {
                    Transform team1Goal = MatchManager.Instance.Team1Goal;
                    Transform team2Goal = MatchManager.Instance.Team2Goal;

                    Vector3 returnPos = Vector3.zero;


                    if (ballOwner.character.position != SoccerPosition.GoalKeeper)
                    {
                        // Supports 3 units behind the owner in attacking x. System.Math.Clamp
                        // throws when its lower bound exceeds the upper, so this requires
                        // Team1Goal to lie at a smaller x than Team2Goal.
                        returnPos.x = System.Math.Clamp(isTeam1 ? (ballOwner.transform.position.x - 3f) : (ballOwner.transform.position.x + 3f), team1Goal.position.x + 1f, team2Goal.position.x - 1f);
                        // Keeps its own z unless it has drifted beyond 6 from the centre line;
                        // inside 3 of the owner in z it moves out to 3 on its own side of the
                        // owner.
                        returnPos.z = System.Math.Abs(transform.position.z) > 6f ? 0f : transform.position.z;
                        if (System.Math.Abs(ballOwner.transform.position.z - transform.position.z) < 3f)
                        {
                            if (transform.position.z >= ballOwner.transform.position.z)
                            {
                                returnPos.z = ballOwner.transform.position.z + 3f;
                            }
                            else
                            {
                                returnPos.z = ballOwner.transform.position.z - 3f;
                            }
                        }
                    }
                    else
                    {
                        // When its own goalkeeper has the ball the defender returns to its start
                        // spot.
                        returnPos = startPosition;
                    }

                    Vector3 returnVector = returnPos - transform.position;
                    returnVector.y = 0;

                    moveVector = returnVector;
                    if (moveVector.magnitude < 2f)
                    {
                        moveVector = Vector3.zero;
                    }
                }
            }
            else
            {
                Vector3 ballVector = (testBall.transform.position - transform.position);
                ballVector.y = 0;

                Vector3 returnPos = (startPosition - transform.position) + new Vector3(0.75f * testBall.transform.position.x, 0f, 0.25f * testBall.transform.position.z);

                returnPos.y = 0;

                // Loose ball: the zone is this team's whole half (x < 0 for team 1), with the same
                // split by z.
                bool isCorrectPosition = (isTeam1) ? testBall.transform.position.x < 0f : testBall.transform.position.x > 0f;
                switch (MatchManager.Instance.GetTeamDefenders(isTeam1).Count)
                {
                    case 2:
                        isCorrectPosition = isCorrectPosition && ((startPosition.z > 0f) ? testBall.transform.position.z > 0f : testBall.transform.position.z < 0f);
                        break;
                    case 3:
                        isCorrectPosition = isCorrectPosition && ((startPosition.z == 0) ? (testBall.transform.position.z > -8f && testBall.transform.position.z < 8f) : ((startPosition.z > 0f) ? testBall.transform.position.z >= 8f : testBall.transform.position.z <= -8f));
                        break;
                }
                if (isCorrectPosition || ballVector.magnitude < 3f || this == ((isTeam1) ? MatchManager.Instance.player1ShouldGetBall : MatchManager.Instance.player2ShouldGetBall))
                {
                    moveVector = ballVector;
                }
                else
                {
                    moveVector = returnPos;
                    if (returnPos.magnitude < 2f)
                    {
                        moveVector = Vector3.zero;
                    }
                }

               
            }
        }
    }

    /// <summary>
    /// Same structure as DefenderBehavior, with a midfield zone and a wider support spacing.
    /// </summary>
    private void MidfielderBehavior()
    {
        TestBall testBall = MatchManager.Instance.ball;
        if (ball != null)
        {
            // Receivers leave out this player, its goalkeeper and every defender of its team.
            List<SoccerPlayer> teammates = new List<SoccerPlayer>() { this, MatchManager.Instance.GetTeamGoalKeeper(isTeam1) };
            teammates = teammates.Concat(MatchManager.Instance.GetTeamDefenders(isTeam1)).ToList();
            SoccerPlayer closestPlayer = MatchManager.Instance.GetClosestPlayer(ball.transform.position, isTeam1, teammates, float.MaxValue);
            if (closestPlayer != null)
            {
                Vector3 passDir = closestPlayer.transform.position - transform.position;
                passDir.y = 0f;

                // Forward passes need at least 1 unit of x gain for either team.
                bool isCorrectPosition = closestPlayer.character.position == SoccerPosition.Striker || (isTeam1 && passDir.x >= 1f) || (!isTeam1 && passDir.x <= -1f) || MatchManager.Instance.GetClosePlayers(transform.position, !isTeam1, new List<SoccerPlayer>(), 3f).Length >= 2;

                if (passDir.magnitude <= passRange && isCorrectPosition)
                {
                    moveVector = passDir;
                    RaycastHit hit;
                    Physics.CapsuleCast(transform.position, transform.position + passRange * moveVector.normalized, 1.5f, moveVector.normalized, out hit, passRange, LayerMask.GetMask("Players"));
                    if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player))
                    {
                        if (player.isTeam1 == isTeam1)
                        {
                            Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                            if (isTeam1)
                            {
                                MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                            }
                            else
                            {
                                MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                            }
                            StartShootBall(closestPlayer.transform.position);
                        }
                    }
                    else
                    {
                        Debug.Log($"{gameObject.name} passes the ball to {closestPlayer.gameObject.name}");
                        if (isTeam1)
                        {
                            MatchManager.Instance.player1ShouldGetBall = closestPlayer;
                        }
                        else
                        {
                            MatchManager.Instance.player2ShouldGetBall = closestPlayer;
                        }
                        StartShootBall(closestPlayer.transform.position);
                    }
                }
                else if (isCorrectPosition)
                {
                    if (passDir.magnitude > 10f)
                    {
                        moveVector = new Vector3(passDir.x, 0f, 0f);
                    }
                    else
                    {
                        moveVector = passDir;
                    }
                }
                else
                {
                    Vector3 goalDir = (isTeam1 ? MatchManager.Instance.Team2Goal : MatchManager.Instance.Team1Goal).position - transform.position;
                    goalDir.y = 0f;
                    moveVector = goalDir;
                    if (goalDir.magnitude > 10f && System.Math.Abs(goalDir.x) > 4f)
                    {
                        moveVector.z = 0f;
                    }
                }
            }
            else
            {
                moveVector = new Vector3((isTeam1) ? 1 : -1, 0f, 0f);
            }
            RotateIfCollision();
        }
        else
        {
            if (MatchManager.Instance.GetBallOwner() != null)
            {
                SoccerPlayer ballOwner = MatchManager.Instance.GetBallOwner();
                if (ballOwner.isTeam1 != this.isTeam1)
                {
                    Vector3 ballVector = testBall.transform.position - transform.position;
                    ballVector.y = 0f;
                    // Zone when an opponent owns the ball: within 4 of the centre line in x; the z
                    // split matches the defenders' but uses the midfielder count.
                    bool isCorrectPosition = System.Math.Abs(testBall.transform.position.x) < 4f;
                    switch (MatchManager.Instance.GetTeamMidfielders(isTeam1).Count)
                    {
                        case 2:
                            isCorrectPosition = isCorrectPosition && ((startPosition.z > 0f) ? testBall.transform.position.z > 0f : testBall.transform.position.z < 0f);
                            break;
                        case 3:
                            isCorrectPosition = isCorrectPosition && ((startPosition.z == 0) ? (testBall.transform.position.z > -8f && testBall.transform.position.z < 8f) : ((startPosition.z > 0f) ? testBall.transform.position.z >= 8f : testBall.transform.position.z <= -8f));
                            break;
                    }

                    // Si el balon esta lejos intenta robar, sino se acerca (progresivo)

                    if ((isCorrectPosition || ballVector.magnitude < 3f || ballVector.magnitude > 10f || this == ((isTeam1) ? MatchManager.Instance.player1ShouldGetBall : MatchManager.Instance.player2ShouldGetBall)) && ballOwner.character.position != SoccerPosition.GoalKeeper)
                    {
                        moveVector = ballVector;
                        if (tackleCD <= 0f && testBall.transform.parent != null && ballVector.magnitude < 1.5f)
                        {
                            StartTackle(ballVector.normalized, 2f);
                        }
                    }
                    else
                    {
                        // Busca jugador enemigo mas cercano al portero
                        SoccerPlayer closestPlayer = MatchManager.Instance.GetClosestPlayer(testBall.transform.position, !isTeam1, new List<SoccerPlayer>() { MatchManager.Instance.GetTeamGoalKeeper(!isTeam1), MatchManager.Instance.GetBallOwner() }, 6f);
                        if (closestPlayer != null && ballOwner.character.position != SoccerPosition.GoalKeeper)
                        {
                            Vector3 tackleDirection = closestPlayer.transform.position - transform.position;
                            tackleDirection.y = 0;

                            moveVector = tackleDirection;
                            if (moveVector.magnitude < 2f)
                            {
                                moveVector = Vector3.zero;
                            }
                        }
                        else
                        {
                            Vector3 returnVector = startPosition - transform.position;
                            if (ballOwner.character.position != SoccerPosition.GoalKeeper)
                            {
                                returnVector += new Vector3(0.75f * testBall.transform.position.x, 0f, 0.25f * testBall.transform.position.z);
                            }
                            returnVector.y = 0;


                            moveVector = returnVector;
                            if (moveVector.magnitude < 2f)
                            {
                                moveVector = Vector3.zero;
                            }
                        }
                                                
                    }

                }
                else
                {
                    Transform team1Goal = MatchManager.Instance.Team1Goal;
                    Transform team2Goal = MatchManager.Instance.Team2Goal;

                    Vector3 returnPos = Vector3.zero;


                    if (ballOwner.character.position != SoccerPosition.GoalKeeper)
                    {
                        // Supports 1 unit behind the owner in attacking x, clamped between the
                        // goals like the defenders.
                        returnPos.x = System.Math.Clamp(isTeam1 ? (ballOwner.transform.position.x - 1f) : (ballOwner.transform.position.x + 1f), team1Goal.position.x + 1f, team2Goal.position.x - 1f);
                        // Near the centre line (|z| < 5) the midfielder moves out to z = ±8 on its
                        // current side. Inside 6 of the owner in z it moves out to 6 past the
                        // owner. For example, at z 2 with the owner at 5 the target z is 5 − 6 =
                        // −1.
                        returnPos.z = System.Math.Abs(transform.position.z) < 5f ? ((transform.position.z >= 0f) ? 8f : -8f) : transform.position.z;
                        if (System.Math.Abs(ballOwner.transform.position.z - transform.position.z) < 6f)
                        {
                            if (transform.position.z >= ballOwner.transform.position.z)
                            {
                                returnPos.z = ballOwner.transform.position.z + 6f;
                            }
                            else
                            {
                                returnPos.z = ballOwner.transform.position.z - 6f;
                            }
                        }
                    }
                    else
                    {
                        returnPos = startPosition;
                    }

                    Vector3 returnVector = returnPos - transform.position;
                    returnVector.y = 0;

                    moveVector = returnVector;
                    if (moveVector.magnitude < 2f)
                    {
                        moveVector = Vector3.zero;
                    }
                }
            }
            else
            {
                Vector3 ballVector = (testBall.transform.position - transform.position);
                ballVector.y = 0;

                Vector3 returnPos = (startPosition - transform.position) + new Vector3(0.75f * testBall.transform.position.x, 0f, 0.25f * testBall.transform.position.z);

                returnPos.y = 0;

                // Loose ball: the zone widens to within 5 of the centre line in x.
                bool isCorrectPosition = System.Math.Abs(testBall.transform.position.x) < 5f;
                switch (MatchManager.Instance.GetTeamMidfielders(isTeam1).Count)
                {
                    case 2:
                        isCorrectPosition = isCorrectPosition && ((startPosition.z > 0f) ? testBall.transform.position.z > 0f : testBall.transform.position.z < 0f);
                        break;
                    case 3:
                        isCorrectPosition = isCorrectPosition && ((startPosition.z == 0) ? (testBall.transform.position.z > -8f && testBall.transform.position.z < 8f) : ((startPosition.z > 0f) ? testBall.transform.position.z >= 8f : testBall.transform.position.z <= -8f));
                        break;
                }
                if (isCorrectPosition || ballVector.magnitude < 3f || this == ((isTeam1) ? MatchManager.Instance.player1ShouldGetBall : MatchManager.Instance.player2ShouldGetBall))
                {
                    moveVector = ballVector;
                }
                else
                {
                    moveVector = returnPos;
                    if (returnPos.magnitude < 2f)
                    {
                        moveVector = Vector3.zero;
                    }
                }

                
            }
        }
    }

    /// <summary>
    /// A striker with the ball drives at goal and passes forward when pressed. Without it, it
    /// chases an opponent's ball, supports its own team ahead of play, or chases a loose ball.
    /// </summary>
    private void StrikerBehavior()
    {
        if (ball != null)
        {
            Vector3 goalDir = (isTeam1 ? MatchManager.Instance.Team2Goal : MatchManager.Instance.Team1Goal).position - transform.position;
            goalDir.y = 0f;
            moveVector = goalDir;
            if (goalDir.magnitude > 10f && System.Math.Abs(goalDir.x) > 4f)
            {
                moveVector.z = 0f;
            }
            bool isPressed = false;
            // Pressed means more than two opponents within 15 of the ball.
            if (MatchManager.Instance.GetClosePlayers(ball.transform.position, !isTeam1, new List<SoccerPlayer>(), 15f).Length > 2)
            {
                isPressed = true;
            }

            if (isPressed)
            {
                List<SoccerPlayer> closePlayers = MatchManager.Instance.GetClosePlayers(ball.transform.position, isTeam1, new List<SoccerPlayer>() { this }, 15f).ToList();
                // Candidates are teammates within 15 of the ball that stand ahead of this striker
                // in attacking x.
                List<SoccerPlayer> possibleTargets = closePlayers.FindAll(x => isTeam1 ? x.transform.position.x > transform.position.x : x.transform.position.x < transform.position.x);
                closePlayers = closePlayers.FindAll(x => !possibleTargets.Contains(x)).FindAll(x => System.Math.Abs(x.transform.position.x - transform.position.x) < 6f);
                if (possibleTargets.Count > 0)
                {
                    foreach (SoccerPlayer possibleTarget in possibleTargets)
                    {
                        RaycastHit hit;
                        // The capsule spans from this striker to the candidate and is swept along
                        // the current move. The ball goes to the first candidate whose first hit
                        // is a teammate; if no cast hits a teammate, the striker keeps carrying.
                        Physics.CapsuleCast(transform.position, possibleTarget.transform.position, 1.5f, moveVector.normalized, out hit, Vector3.Distance(transform.position, possibleTarget.transform.position), LayerMask.GetMask("Players"));
                        if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player))
                        {
                            if (player.isTeam1 == isTeam1)
                            {
                                PassBallToPlayer(possibleTarget);
                                break;
                            }
                        }
                    }
                   
                }
            }

            RotateIfCollision();
        }
        else
        {
            if (MatchManager.Instance.GetBallOwner() != null)
            {
                SoccerPlayer ballOwner = MatchManager.Instance.GetBallOwner();
                if (ballOwner.isTeam1 != this.isTeam1)
                {
                    Vector3 ballVector = (MatchManager.Instance.ball.transform.position - transform.position);
                    ballVector.y = 0;


                    moveVector = ballVector;


                    // When the opposing goalkeeper holds the ball the striker stops chasing and
                    // heads back to its start spot.
                    if (ballOwner.character.position == SoccerPosition.GoalKeeper)
                    {
                        Vector3 returnVector = startPosition - transform.position;
                        returnVector.y = 0f;

                        moveVector = returnVector;
                        return;
                    }


                    if (tackleCD <= 0f && MatchManager.Instance.ball.transform.parent != null && ballVector.magnitude < 1.5f)
                    {
                        StartTackle(ballVector.normalized, 2f);
                    }
                    
                }
                else
                {
                    Transform team1Goal = MatchManager.Instance.Team1Goal;
                    Transform team2Goal = MatchManager.Instance.Team2Goal;

                    Vector3 returnPos = Vector3.zero;


                    if (ballOwner.character.position == SoccerPosition.GoalKeeper)
                    {
                        // When its own keeper has the ball, the striker moves to a point 3 from
                        // the keeper on its own side. It stays put if already within 3, measured
                        // in x and z.
                        returnPos = ballOwner.transform.position + 3f * (transform.position - ballOwner.transform.position).normalized;
                        returnPos.y = 0f;
                        if (Vector2.Distance(new Vector2(returnPos.x, returnPos.z), new Vector2(transform.position.x, transform.position.z)) < 3f)
                        {
                            returnPos = transform.position;
                        }
                        
                    }
                    else
                    {
                        // Places itself 3 beyond the value MatchManager.GetMaxReachExceptPlayer
                        // returns for this player, toward the opposing goal, clamped between the
                        // goals. It also keeps within 4 of the centre line in z and at least 2
                        // from the owner's z.
                        returnPos.x = System.Math.Clamp(MatchManager.Instance.GetMaxReachExceptPlayer(this) + (isTeam1 ? 3f : -3f), team1Goal.position.x + 1f, team2Goal.position.x - 1f);
                        returnPos.z = System.Math.Abs(transform.position.z) > 4f ? 0f : transform.position.z;
                        if (System.Math.Abs(ballOwner.transform.position.z - transform.position.z) < 2f)
                        {
                            if (transform.position.z >= ballOwner.transform.position.z)
                            {
                                returnPos.z = ballOwner.transform.position.z + 2f;
                            }
                            else
                            {
                                returnPos.z = ballOwner.transform.position.z - 2f;
                            }
                        }
                    }

                    Vector3 returnVector = returnPos - transform.position;
                    returnVector.y = 0;

                    moveVector = returnVector;
                    if (moveVector.magnitude < 2f)
                    {
                        moveVector = Vector3.zero;
                    }
                }
            }
            else
            {
                Vector3 ballVector = (MatchManager.Instance.ball.transform.position - transform.position);
                ballVector.y = 0;

                moveVector = ballVector;
            }
        }
    }

    /// <summary>
    /// Marks the target as its team's expected receiver in MatchManager, which the other players'
    /// behaviors read, then passes at passForce.
    /// </summary>
    private void PassBallToPlayer(SoccerPlayer target)
    {
        Debug.Log($"{gameObject.name} passes the ball to {target.gameObject.name}");
        if (isTeam1)
        {
            MatchManager.Instance.player1ShouldGetBall = target;
        }
        else
        {
            MatchManager.Instance.player2ShouldGetBall = target;
        }
        StartShootBall(target.transform.position);
    }

    /// <summary>
    /// Shoots only within min(shotForce, 10) of the opposing goal, and only when no opponent is
    /// within 6 along the direction to goal.
    /// </summary>
    private void ShootToGoal()
    {
        // Goalkeepers never shoot at goal.
        if (character.position == SoccerPosition.GoalKeeper)
        {
            return;
        }
        Vector3 goalDir = (isTeam1 ? MatchManager.Instance.Team2Goal : MatchManager.Instance.Team1Goal).position - transform.position;
        goalDir.y = 0f;
        // For example, shotForce 14.14 caps at 10, so the player shoots only when the goal is
        // closer than 10. A weaker shotForce of 8 shortens the range to 8.
        if (goalDir.magnitude < System.Math.Min(shotForce, 10f))
        {
            bool isGoodShot = true;
            RaycastHit hit;
            // Checks 6 units toward goal; a teammate in the way does not block the shot.
            Physics.CapsuleCast(transform.position, transform.position + 6f * goalDir.normalized, 1.5f, goalDir.normalized, out hit, 6f, LayerMask.GetMask("Players"));
            if (hit.collider != null && hit.collider.TryGetComponent<SoccerPlayer>(out SoccerPlayer player) && player.isTeam1 != isTeam1)
            {
                isGoodShot = false;
            }
            if (isGoodShot)
            {
                Debug.Log("Shoot to goal");
                StartShootBall(goalDir.normalized, shotForce);
            }
        }
        
    }

    /// <summary>
    /// Carrying the ball, it passes to the nearest teammate within 8 in the move direction and
    /// hands control to them; with nobody there it keeps both the ball and control. Without the
    /// ball, control goes to the teammate nearest the ball.
    /// </summary>
    private void SwitchPlayer()
    {
        if (MatchManager.Instance != null)
        {
            SoccerPlayer playerToSwitch;

            if (ball != null)
            {
                playerToSwitch = MatchManager.Instance.GetClosestPlayerInDirection(transform.position, moveVector.normalized, isTeam1, new List<SoccerPlayer>() { this}, 8f);
                if (playerToSwitch != null)
                {
                    StartShootBall(playerToSwitch.transform.position);
                }
            }
            else
            {
                playerToSwitch = MatchManager.Instance.GetClosestPlayer(MatchManager.Instance.ball.transform.position, isTeam1, new List<SoccerPlayer>() { this }, float.MaxValue);
            }
            if (playerToSwitch != null)
            {
                SwitchToPlayer(playerToSwitch);
            }
        }
    }

    /// <summary>
    /// Only moves control in MatchManager. The players' own flags update on their next Update.
    /// </summary>
    private void SwitchToPlayer(SoccerPlayer newPlayer)
    {
        if (newPlayer != null)
        {
            MatchManager.Instance.playerControl = newPlayer;
            Debug.Log("Switching to player: " + newPlayer.gameObject.name);
        }
    }

    /// <summary>
    /// Requires ball to be non-null. The state becomes Shoot before the kick, so OnTriggerStay
    /// cannot pick the ball back up, and the Shoot coroutine returns to Move after 0.5 s. Passes
    /// and AI kicks use passForce.
    /// </summary>
    private void StartShootBall(Vector3 point)
    {
        playerState = (int)PlayerStates.Shoot;
        Vector3 dirVector = point - transform.position;
        dirVector.y = 0f;
        ball.Shoot(dirVector.normalized, passForce);
        ball = null;
        StartCoroutine(Shoot());
    }

    /// <summary>
    /// Same sequence as the point version, but with a given direction and speed; used for shots at
    /// goal.
    /// </summary>
    private void StartShootBall(Vector3 direction, float speed)
    {
        playerState = (int)PlayerStates.Shoot;
        ball.Shoot(direction.normalized, speed);
        ball = null;
        StartCoroutine(Shoot());
    }

    /// <summary>
    /// Plays the kick sound only when an AudioManager exists, then holds the Shoot state for 0.5 s.
    /// </summary>
    IEnumerator Shoot()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundFXClip(MatchManager.Instance.kickSFX, transform.position);
        }

        Debug.Log($"{gameObject.name}: {character.name} kicked the ball");
        yield return new WaitForSeconds(.5f);
        playerState = (int)PlayerStates.Move;
    }

    /// <summary>
    /// Sets moveVector right away; the coroutine then switches the state to Tackle and takes over.
    /// </summary>
    private void StartTackle(Vector3 direction, float forceMult)
    {
        moveVector = direction * forceMult;
        StartCoroutine(Tackle(direction, forceMult));
    }

    IEnumerator Tackle(Vector3 direction, float forceMult)
    {
        playerState = (int)PlayerStates.Tackle;

        // Local value that hides the speedMult field: it falls from 1 to 0 at 2 per second, so a
        // tackle lasts about 0.5 s. For example, force 2 with moveSpeed 3.6 starts at 7.2 and is
        // at 3.6 after 0.25 s.
        float speedMult = 1f;
        while (speedMult > 0f)
        {
            moveVector = forceMult * moveSpeed * speedMult * direction.normalized;

            speedMult -= 2f * Time.deltaTime;
            yield return null;
        }
        // The cooldown starts only after the lunge ends, and then control returns to Move.
        tackleCD = tackleCDTime;
        playerState = (int)PlayerStates.Move;
        Debug.Log($"{gameObject.name}: {character.name} tackled");
    }

    /// <summary>
    /// Goalkeeper dive with the same setup as StartTackle; the keeper uses a force of 4.
    /// </summary>
    private void StartLaunch(Vector3 direction, float forceMult)
    {
        moveVector = direction * forceMult;
        StartCoroutine(Launch(direction, forceMult));
    }

    /// <summary>
    /// Same linear decay as Tackle over about 0.5 s. Afterwards the shared cooldown gets 1.5 s, and
    /// a keeper that came away without the ball stays in NoMove for another 1.5 s before Move.
    /// </summary>
    private IEnumerator Launch(Vector3 direction, float forceMult)
    {
        playerState = (int)PlayerStates.Launch;
        float speedMult = 1f;

        Debug.Log($"{gameObject.name}: {character.name} launched");
        while (speedMult > 0f)
        {
            moveVector = forceMult * moveSpeed * speedMult * direction.normalized;
            speedMult -= 2f * Time.deltaTime;
            yield return null;
        }
        
        tackleCD = launchCDTime;
        if (ball != null)
        {
            playerState = (int)PlayerStates.Move;
        }
        else
        {
           
            playerState = (int)PlayerStates.NoMove;
            yield return new WaitForSeconds(1.5f);
            print("Moviendose");
            playerState = (int)PlayerStates.Move;

        }
    }

    /// <summary>
    /// Counts down by Time.deltaTime each frame and then returns to Move, whatever state another
    /// coroutine may have set in the meantime.
    /// </summary>
    private IEnumerator Stunned(float time)
    {
        playerState = (int)PlayerStates.Stunned;
        float stunTime = time;
        while (stunTime > 0)
        {
            stunTime -= Time.deltaTime;
            yield return null;
        }
        playerState = (int)PlayerStates.Move;
    }

    public void StartGoalBehavior()
    {
        // A pending shot, tackle or stun would set Move during the freeze.
        StopAllCoroutines();
        playerState = (int)PlayerStates.NoMove;
        StartCoroutine(GoalBehavior());
    }

    /// <summary>
    /// Freezes for 3 s, then walks home in AutoMove. After 3 more seconds ResetPositionAfterGoal
    /// snaps the player to its start spot and sets Move.
    /// </summary>
    IEnumerator GoalBehavior()
    {
        playerState = (int)PlayerStates.NoMove;
        yield return new WaitForSeconds(3f);
        playerState = (int)PlayerStates.AutoMove;
        SetToInitialPosition(3f);
    }

    /// <summary>
    /// Starts a delayed reset and leaves any other running coroutines alone.
    /// </summary>
    public void SetToInitialPosition(float waitTime)
    {
        StartCoroutine(ResetPositionAfterGoal(waitTime));
    }

    IEnumerator ResetPositionAfterGoal(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Keeps the current height and restores only x and z from startPosition.
        transform.position = new Vector3(startPosition.x, transform.position.y, startPosition.z);
        playerState = (int)PlayerStates.Move;
    }

    /// <summary>
    /// Ball contact is ignored while the player is stunned, frozen or walking home, and also while
    /// the ball is marked as a goal.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (playerState == (int)PlayerStates.Stunned || playerState == (int)PlayerStates.NoMove || playerState == (int)PlayerStates.AutoMove)
        {
            return;
        }
        if (other.TryGetComponent<TestBall>(out TestBall usedBall))
        {
            if (usedBall.isGoal)
            {
                return;
            }
            // A loose ball is picked up on contact, except during the 0.5 s Shoot window after a
            // kick.
            if (usedBall.transform.parent == null)
            {
                if (playerState != (int)PlayerStates.Shoot)
                {
                    usedBall.SetPlayerParent(transform);
                }
            }
            else
            {
                // A carried ball is stolen only by a tackling player without the ball, from an
                // opponent who is not a goalkeeper. The carrier is stunned before the ball is
                // reparented.
                if (playerState == (int)PlayerStates.Tackle && ball == null && usedBall.transform.parent.TryGetComponent<SoccerPlayer>(out SoccerPlayer player) && player.isTeam1 != isTeam1 && player.character.position != SoccerPosition.GoalKeeper)
                {
                    player.LoseBall();
                    usedBall.SetPlayerParent(transform);
                }
            }
        }
    }

    /// <summary>
    /// A tackling player's body hitting the opposing carrier, who must be the recorded ball owner
    /// and not a goalkeeper, stuns that carrier and knocks the ball away along the tackler's
    /// lookDirection at speed 5 instead of taking it.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (playerState == (int)PlayerStates.Stunned || playerState == (int)PlayerStates.NoMove || playerState == (int)PlayerStates.AutoMove)
        { 
            return;
        }

        if (collision.gameObject.TryGetComponent<SoccerPlayer>(out SoccerPlayer player))
        {
            if (player.ball != null && MatchManager.Instance.GetBallOwner() != null && MatchManager.Instance.GetBallOwner() == player && playerState == (int)PlayerStates.Tackle && ball == null && player.isTeam1 != isTeam1 && player.character.position != SoccerPosition.GoalKeeper)
            {
                player.LoseBall();
                MatchManager.Instance.ball.Shoot(lookDirection.normalized, 5f);
            }
        }
    }

    /// <summary>
    /// Stuns for 0.8 s and clears ball; this method does not change the ball's parent.
    /// </summary>
    public void LoseBall()
    {
        StartCoroutine(Stunned(.8f));
        ball = null;
    }

    /// <summary>
    /// Only during play: a red 5-unit line along a carrier's move direction and a white sphere of
    /// radius 3 around every player.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        if (ball != null)
        {
            Gizmos.color = Color.red;

            Gizmos.DrawLine(transform.position, transform.position + 5f * moveVector.normalized);
        }
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, 3f);
    }

    /// <summary>
    /// Stamina as a 0 to 1 fraction, returning 0 when maxStamina is 0.
    /// </summary>
    public float GetStaminaRatio()
    {
        return maxStamina > 0 ? currentStamina / maxStamina : 0;
    }


    /// <summary>
    /// Runs every frame for every player, controlled or not: while the shared ability button
    /// reports active, the character's baseSpeed is set to 0, and otherwise it is restored from
    /// velocityoriginal, then the stats are recomputed. A base of 0 makes moveSpeed 0 only at lvl
    /// 1; at lvl 7 the blended stat is 10, giving 1.2 × √10 ≈ 3.79.
    /// </summary>
    public void Hability()
    {

        if (MatchManager.Instance.playerControl == this)
        {
            if (Btnhabilida.habilidadactivo)
            {
                print("velocidad paro");
                character.baseSpeed = 0;
            }
            else
            {

                character.baseSpeed = velocityoriginal;

            }

            SetInitialInfo();
        }
        else
        {
            if (Btnhabilida.habilidadactivo)
            {
                character.baseSpeed = 0;
            }
            else
            {

                character.baseSpeed = velocityoriginal;

            }

            SetInitialInfo();
        }

    }

    private void OnDisable()
    {
        character.baseSpeed = velocityoriginal;
    }

}
