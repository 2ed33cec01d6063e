using UnityEngine;

/// <summary>
/// Each frame Update reads input and ball contact to pick a state, and FixedUpdate then applies the
/// physics for that state, so the state chosen in Update takes effect on the next physics step.
/// </summary>
public class Player : MonoBehaviour
{
    // Enumerador
    public enum PlayerState // Estado del jugador
    {
        Idle, // (Default) Jugador quieto.
        ManualMove, // Jugador controlado por Input.
        AutoMove, // Jugador con IA.
        Control, // Jugador controla la pelota.
        Receive, // Jugador recibiendo una entrada.
        Pass, // Jugador pasando la pelota a un aliado.
        Shoot, // Jugador pateando un disparo a portería.
        Tackle, // Jugador con entrada.
        Stunned, // Jugador aturdido.
        Ability, // Jugador usando su habilidad.
        Celebrate, // Jugador celebrando un gol.
        Return // Jugador volviendole a la normalidad después de un aturdimiento
    }

    #region VARIABLES
    // Variables de inspector
    [Header("Estado")]
    [SerializeField] private PlayerState currentState;
    [Header("Datos")]
    public PlayerCharacter character; // Clase personaje de la carta
    [SerializeField] private GameObject body; // Cuerpo y mesh del jugador
    /// <summary>
    /// Expected in 1..13: level 1 gives the card's base stats and level 13 its max stats. Levels
    /// outside that range land below base or above max.
    /// </summary>
    [SerializeField] private int initialLevel; // Lv. Base 
    [SerializeField] private int currentLevel; // Nivel actual en partida
    public bool isTeam1; // Si pertenece al equipo 1.
    [Header("Estadisticas")]
    [SerializeField][Range(0f, 100f)] private float shot; // TIR
    [SerializeField][Range(0f, 100f)] private float speed; // VEL
    [SerializeField][Range(0f, 100f)] private float dribble; // REG
    [SerializeField][Range(0f, 100f)] private float pass; // PAS
    [SerializeField][Range(0f, 100f)] private float defense; // DEF
    [SerializeField][Range(0f, 100f)] private float stamina; // RES
    [SerializeField][Range(0f, 100f)] private float reflexes; // REF (POR)
    [SerializeField][Range(0f, 100f)] private float reach; // ALC (POR)
    // Variables de aumento de estadisticas
    private readonly int maxLevel = 13;
    private readonly int growthFactor = 1;
    private Rigidbody rb;
    [HideInInspector] public Vector3 moveVector = Vector3.zero; // Vector de entrada
    private Vector3 initialPosition = Vector3.zero; // Posición inicial
    protected float tackleCD = 0.0f; 
    protected float tackleCDTime = 1.5f; // Tiempo de espera
    private Vector3 moveDirection = Vector3.zero; // Vector de entrada

    [Header("Movimiento")]
    [SerializeField] private float acceleration; // aceleración
    [SerializeField] private float deceleration; // deceleración
    [SerializeField] private Vector3 lookDirection; // Direccion a la que mira el jugador
    [Header("Entrada")]

    [Header("Control")]
    public Transform ballControlPointTF; // Posición de control de pelota
    private Ball ball;
    private bool isBallContact = false;

    [Header("Pase")]
    private Player closestPlayer;

    [Header("Disparo")]
    [HideInInspector]public SpriteRenderer sr; // Solo para seleccion


    #endregion

    // Métodos del Ciclo de Vida
    private void Awake()
    {
        rb = GetComponentInChildren<Rigidbody>();
        sr = GetComponentInChildren<SpriteRenderer>();
    }
    private void Start()
    {
        // Must be set before SetData, because CalculateStat reads currentLevel.
        currentLevel = initialLevel; // Establece el nivel
        currentState = PlayerState.Idle; // Establecer estado
        SetData(); // Establece las estadísticas base iniciales.
        // Team 2 starts turned 180 degrees so both teams face each other.
        body.transform.rotation = Quaternion.Euler(0, isTeam1 ? 0 : 180, 0);
        ball = MatchController.Instance.ball;
    }
    private void Update()
    {
        UpdateFacingDirection(); // Girar el cuerpo según la dirección del movimiento

        // Order matters: CheckManualMove resets the selected player to Idle or ManualMove, then
        // the later checks can override it to Control, Pass or Shoot, so the last matching check
        // wins for the frame.
        CheckManualMove();
        CheckAutoMove(); // Los no seleccionados vuelven a su posición
        CheckControl(); // Comprobar control de pelota
        CheckPass(); // Comprobar pase
        CheckBallShot(); // Comprobar disparo
    }
    private void FixedUpdate()
    {

        // Actualiza el estado del jugador
        UpdateState();
    }

    private void OnTriggerEnter(Collider other)
    {
        // While auto-moving or stunned, trigger events are ignored and isBallContact keeps its
        // last value.
        if(currentState == PlayerState.AutoMove || currentState == PlayerState.Stunned)
            return;

        if (other.CompareTag("Ball")) isBallContact = true;
    }
    private void OnTriggerExit(Collider other)
    {
        if (currentState == PlayerState.AutoMove || currentState == PlayerState.Stunned)
            return;

        if (other.CompareTag("Ball")) isBallContact = false;
    }
    public void StartSetPosition(Vector3 position)
    {
        StartCoroutine(SetPosition(position));
    }
    private System.Collections.IEnumerator SetPosition(Vector3 position)
    {
        DeactivatePhysical();
        initialPosition = position;
        transform.position = initialPosition;

        // Holding the body kinematic for one physics step lets the teleport settle before velocity
        // and interpolation return.
        yield return new WaitForFixedUpdate(); // Esperar hasta que se recalculen las físicas

        ActivatePhysical();
    }
    private void ActivatePhysical()
    {
        // The body is made non-kinematic before its velocity is written, because Unity does not
        // support setting velocity on a kinematic body.
        rb.isKinematic = false;
        rb.linearVelocity = Vector3.zero;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
    }
    private void DeactivatePhysical()
    {
        // Velocity is cleared while the body is still non-kinematic, before the switch below.
        rb.linearVelocity = Vector3.zero;
        rb.interpolation = RigidbodyInterpolation.None;
        rb.isKinematic = true;
    }
    private void SetData()
    {
        shot = CalculateStat(character.baseShot, character.maxShot); // TIR
        speed = CalculateStat(character.baseSpeed, character.maxSpeed); // VEL
        dribble = CalculateStat(character.baseDribble, character.maxDribble); // REG
        pass = CalculateStat(character.basePass, character.maxPass); // PAS
        defense = CalculateStat(character.baseDefense, character.maxDefense); // DEF
        stamina = CalculateStat(character.baseStamina, character.maxStamina); // RES
        reflexes = CalculateStat(character.baseReflexes, character.maxReflexes); // REF
        reach = CalculateStat(character.baseReach, character.maxReach); // ALC
    }

    // Métodos de estadísticas
    private float CalculateStat(float baseValue, float maxValue)
    {
        // Linear growth from base at level 1 to max at maxLevel, with growthFactor 1. Example:
        // base 40, max 80, level 7 gives 40 + 40 * (6 / 12) = 60.
        return baseValue + ((maxValue - baseValue) * Mathf.Pow(((float)currentLevel - 1) / (maxLevel - 1), growthFactor));
    }

    // Métodos de actualización
    private void UpdateState()
    {
        // Toma la acción dependiendo el estado
        switch (currentState)
        {
            case PlayerState.Idle: // Quieto
                Idle();
                break;
            case PlayerState.ManualMove: // Moverse manualmente
                ManualMove();
                break;
            case PlayerState.AutoMove: // Autoajuste de posición ofensiva / defensiva
                AutoMove();
                break;
            case PlayerState.Control: // Controlar la pelota
                Control();
                break;
            case PlayerState.Pass: // Pasar la pelota
                Pass();
                break;
            case PlayerState.Shoot: // Tirar a portería
                Shoot();
                break;
            case PlayerState.Receive:
                break;
            case PlayerState.Tackle: 
                break;
            case PlayerState.Stunned:
                break;
            case PlayerState.Ability:
                break;
            case PlayerState.Celebrate:
                break;
            case PlayerState.Return:
                break;
        }
    }

    // Métodos
    private void Idle()
    {
        Debug.Log("Jugador quieto.");
        moveDirection = Vector3.zero; // Reinicia la dirección del movimiento
        // Applied every physics step, so deceleration works as a decay factor. For example, 0.9
        // leaves about 35% of the speed after 10 steps.
        if (!rb.isKinematic) rb.linearVelocity *= deceleration;
    }
    private void UpdateFacingDirection()
    {
        // Voltear el sprite del jugador hacia la dirección del input
        if (moveDirection.x > 0) // Derecha
            body.transform.rotation = Quaternion.Euler(0, 0, 0);
        else if (moveDirection.x < 0) // Izquierda
        {
            // Only horizontal input turns the body. Pure forward or back movement keeps the last
            // facing.
            body.transform.rotation = Quaternion.Euler(0, 180, 0);
        }
    }

    private void CheckManualMove()
    {
        // With no selected player, every player drops to Idle, not just the selected one.
        if (MatchController.Instance.currentPlayer == null)
        {
            currentState = PlayerState.Idle;
            return;
        }
        if (MatchController.Instance.currentPlayer == this)// Si es el jugador seleccionado
        {
            // Va a moverse manualmente
            moveDirection = GetInput(); // Obtiene la información de entrada

            if (moveDirection != Vector3.zero) // Si se está moviendo manualmente...
                currentState = PlayerState.ManualMove;
            else // Si no se está moviendo
                currentState = PlayerState.Idle;
        }
    }
    private Vector3 GetInput()
    {
        float xInput = Input.GetAxisRaw("Horizontal");
        float zInput = Input.GetAxisRaw("Vertical");
        // Normalized so diagonal input is not faster than straight input. No input stays a zero
        // vector.
        return new Vector3(xInput, 0, zInput).normalized; // Retorna la dirección de entrada
    }
    private void ManualMove()
    {
        Debug.Log("Mover manualmente al jugador.");
        Vector3 targetVelocity = speed * moveDirection;
        // acceleration is a Lerp fraction per physics step in 0..1. A value of 1 snaps straight to
        // the target velocity.
        rb.linearVelocity = Vector3.Lerp(rb.linearVelocity, targetVelocity, acceleration);
    }

    private void CheckAutoMove()
    {
        if (MatchController.Instance.currentPlayer == null)
        {
            currentState = PlayerState.Idle;
            return;
        }
        if (MatchController.Instance.currentPlayer != this)// Si NO es el jugador seleccionado
        {
            Vector3 distance = initialPosition - transform.position;
            distance.y = 0; // No se desplaza en Y
            if (distance.magnitude > 1) // Si la distancia con el vector de posición es mayor a 1 unidad
                currentState = PlayerState.AutoMove;
            else // Si no está en la posición
                currentState = PlayerState.Idle;
        }
    }
    private void AutoMove()
    {
        Vector3 distance = initialPosition - transform.position;
        distance.y = 0; // No se desplaza en Y
        
        // The 1-unit dead zone stops players from jittering around their spot.
        if (distance.magnitude > 1) // Si la distancia con el vector de posición es mayor a 1 unidad
        {
            distance.Normalize(); // Normaliza el vector para ir rectamente al vector de posición
            Vector3 targetVelocity = distance * speed;
            // A fixed fraction that shadows the inspector acceleration field.
            float acceleration = .25f;
            rb.linearVelocity = Vector3.Lerp(rb.linearVelocity, targetVelocity, acceleration);
            // Vertical velocity is dropped so the walk back stays on the ground plane.
            rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);
            
        }
        else
            Idle();

    }
    private void UpdateAIState()
    {
        switch (character.position)
        {
            case SoccerPosition.GoalKeeper: // Se queda quieto
                break;
            case SoccerPosition.Defender:
                break;
            case SoccerPosition.Midfielder:
                break;
            case SoccerPosition.Striker:
                break;
        }
    }

    private void CheckControl()
    {
        if (ball == null) return;
        // Si está en contacto con la pelota, la pelota no está controlada, hay un jugador seleccionado, y NO es Gol, el jugador controla la pelota.
        if (isBallContact && !ball.isControlled && MatchController.Instance.currentPlayer == this && !MatchController.Instance.isGoal)
        {
            currentState = PlayerState.Control;
        }
    }
    private void Control()
    {
        Debug.Log("Controlar la pelota.");
        ball.TakeControl(ballControlPointTF, this.transform);
    }
    private void CheckPass()
    {
        if (ball == null) return;
        if (ball.isControlled && MatchController.Instance.currentPlayer == this)
        {
            // Obtiene el array con los jugadores del equipo 1 y 2.
            Player[] team = isTeam1 ? TeamController.Instance.team1 : TeamController.Instance.team2;
            // Recomputed every frame while holding the ball, so the pass target follows the
            // teammates' movement.
            UpdateClosestPlayer(team);
            // Pass is only entered when a target with a control point exists, since Pass uses
            // closestPlayer without checking it.
            if (closestPlayer == null || closestPlayer.ballControlPointTF == null) 
            {
                Debug.LogWarning("No se encontró al jugador mas cercano.");
                Debug.LogWarning("No se encontró el Transform del punto de control de la pelota.");
                return;
            }
            if (Input.GetKeyDown(KeyCode.K))
                currentState = PlayerState.Pass;
        }
    }

    private void UpdateClosestPlayer(Player[] team)
    {
        float closestDistance = Mathf.Infinity; // Se reinsia la variable a cada frame
        closestPlayer = null;
        // The strict comparison keeps the earlier teammate in the array when two are at the same
        // distance. The result is null if the team holds only this player.
        foreach (Player player in team) // revisa cada jugador del array
        {
            if (player == this) continue; // salta al jugador actual
            // Obtiene la distancia
            float distance = Vector3.Distance(transform.position, player.transform.position);
            if (distance < closestDistance) // Si esa distancia es menor a la asignada a la variable, actualiza la distancia y la variable
            {
                closestDistance = distance; 
                closestPlayer = player; 
            }
        }

        DrawPassRay(closestPlayer);
    }
    private void DrawPassRay(Player closestPlayer)
    {
        if(closestPlayer == null || closestPlayer.ballControlPointTF == null) return;
        Debug.DrawLine(ballControlPointTF.position, closestPlayer.ballControlPointTF.position, Color.green);
    }
    private void Pass()
    {
        Debug.Log("Pasar la pelota.");

        // Calcular la distancia (normalizada entre 0 y 1)
        float normalizedPassStat = pass / 100f;

        // Interpolar la fuerza y el ángulo
        float kickForce = Mathf.Lerp(10f, 20f, normalizedPassStat);
        // Pass stat 0..100 maps to force 10..20 and lift 2..4. Example: pass 50 gives force 15 and
        // lift 3.
        float kickAngle = Mathf.Lerp(2, 4, normalizedPassStat); // Ángulo ajustable
        Debug.Log($"Fuerza final: {kickForce}, {kickAngle}.");

        Vector3 playerDirVector = closestPlayer.ballControlPointTF.position - ballControlPointTF.position;
        // The direction is flattened so the only upward push comes from kickAngle.
        playerDirVector.y = 0;
        playerDirVector.Normalize();
        // Vector final de fuerza
        Vector3 kickVector = playerDirVector * kickForce + Vector3.up * kickAngle;
        // Selection moves to the receiver before the kick, so this player stops being
        // currentPlayer.
        MatchController.Instance.currentPlayer = closestPlayer;
        Debug.Log($"Dirección de disparo: {kickVector}");
        ball.ReceiveKick(kickVector);

        currentState = PlayerState.Idle;
    }

    private void CheckBallShot()
    {
        if (ball == null) return;
        if (ball.isControlled && MatchController.Instance.currentPlayer == this)
        {
            if (Input.GetKeyDown(KeyCode.J))
                currentState = PlayerState.Shoot;
        }
    }
    private void Shoot()
    {
        Debug.Log("Disparar.");

        // Interpolar la fuerza y el ángulo
        float kickForce = Mathf.Lerp(15f, 25f, shot / 100);
        Debug.Log("Fuerza final: " + kickForce);
        // The shot goes from the player's centre through the ball control point, along the way the
        // ball is held, not toward the goal.
        Vector3 shootVector = (ballControlPointTF.position - this.transform.position);
        shootVector.y = 0;
        shootVector.Normalize();
        // Calcular ángulo en función de la fuerza
        float normalizedForce = Mathf.InverseLerp(15f, 25f, kickForce); // Normaliza la fuerza entre 15 y 25
        // Since force maps back to shot / 100, the lift equals 3 + 3 * shot / 100. Example: shot
        // 50 gives force 20 and lift 4.5.
        float angle = Mathf.Lerp(3, 6, normalizedForce); // Ángulo ajustable


        // Vector final de fuerza
        Vector3 kickVector = shootVector * kickForce + Vector3.up * angle;
        Debug.Log($"Dirección de disparo: {kickVector}");

        ball.ReceiveKick(kickVector);

        currentState = PlayerState.Control;
    }
}
