/*
 * Base for player characters in a networked match. Input callbacks fill move and attacking;
 * Update, on the owning client only, reads the terrain to set speed limits, counts cooldowns down,
 * calls the subclass attack while fire is held, and either moves or runs out an active dash. It
 * also lights the fog around the player and refreshes a status panel every 0.2 seconds. Subclasses
 * supply Ultimate, NormalAttack and UpgradeUlt, and enemies call addEnemyToList and getMovement.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;

public abstract class Player : MonoBehaviourPun
{
    [SerializeField] private Terrain terrain;

    private GameObject grid;
    private GridManager gridManager;
    private GameObject master;
    private GameObject StatusPanel;

    private float dashCoolDownInSeconds = 5;
 

    /// <summary>
    /// Timers are clamped to exactly 0 in CalculateCooldowns, which the == 0 checks in StartDash
    /// and the subclasses rely on.
    /// </summary>
    private float timeTillDashAvailable = 0;

    private bool currentlyDashing = false;
    private float dashSpeed = 1500;
    private float dashDurationInSeconds = 0.3f;
    private float dashTimeLeft;
    protected float ultiCoolDownInSeconds = 10;
    [SerializeField] public int UltNumber = 1;
    [SerializeField] public float UltDamage = 10;

    protected float timeTillUltiAvailable = 0;

    protected float attackCoolDownInSeconds = 1;
    [SerializeField] public float damage = 3;

    protected float timeTillAttackAvailable = 0;
    private bool attacking = false;

    public Rigidbody2D body;

    private BoxCollider2D mapBorder;
    /// <summary>
    /// oldMove keeps the last non-zero input so the player coasts that way while decelerating.
    /// </summary>
    private Vector2 move, oldMove;
    public float maxSpeed = 20, acceleration = 2, deceleration = 3;
    private float currentSpeed = 0;
    private Vector2 minBounds, maxBounds;
    /// <summary>
    /// Displacement of the last Move call, already scaled by deltaTime; assigned only on the owning
    /// client, so on other clients it stays zero.
    /// </summary>
    private Vector2 movement;
    private InputMaster controls;

    public List<GameObject> enemys = new List<GameObject>();
    public bool normalRotation = true;

    public GameObject fog;

    CalculateFog calcFog;

    /// <summary>
    /// Input callbacks are bound here, before OnEnable turns the action map on, so controls exists
    /// by the time it is enabled. Every player object hears the input; Ultimate and StartDash act
    /// at once, so they run for the owner only.
    /// </summary>
    private void Awake()
    {
        controls = new InputMaster();
        controls.Player.Shoot.started += ctx => attacking = true;
        controls.Player.Shoot.canceled += ctx => attacking = false;
        controls.Player.Ultimate.performed += ctx => { if (photonView.IsMine) Ultimate(); };
        controls.Player.Dash.performed += ctx => { if (photonView.IsMine) StartDash(); };
        controls.Player.Move.performed += ctx => move = ctx.ReadValue<Vector2>();
        controls.Player.Move.canceled += ctx => move = Vector2.zero;
    }

    public void Start()
    {
        // Grid, Map, whose first child holds the border collider, and Fog must exist when Start
        // runs.
        grid = GameObject.Find("Grid");
        mapBorder = GameObject.Find("Map").transform.GetChild(0).GetComponent<BoxCollider2D>();
        fog = GameObject.Find("Fog");
        calcFog = fog.GetComponent<CalculateFog>();
        minBounds = mapBorder.bounds.min;
        maxBounds = mapBorder.bounds.max;
        
        oldMove = new Vector2(0,0);
        gridManager = grid.gameObject.GetComponent<GridManager>();
    }

    public void Update()
    {
        if (!photonView.IsMine)
            return;

        // Terrain is read first so Move uses this frame's limits, and cooldowns drop before
        // NormalAttack checks them.
        CheckTerrain();
        CalculateCooldowns();

        if (attacking)
        {
            NormalAttack();
        }

        // While dashing, regular movement is skipped and the force from StartDash carries the
        // player.
        if (currentlyDashing)
        {
            dashTimeLeft -= Time.deltaTime;
            if (dashTimeLeft <= 0)
            {
                dashTimeLeft = 0;
                EndDash();
            }
        }
        else
        {
            Move();
        }
        ChangeLightMap();
        Statuspaneltime -= Time.deltaTime;
        if (Statuspaneltime <= 0)
        {
            updateStatusPanel();
            Statuspaneltime = StatusPanelUpdateCooldown;
        }
    }

    private float Statuspaneltime, StatusPanelUpdateCooldown = 0.2f;



    private void ChangeLightMap()
    {

        calcFog.createLightCircle(6,(int)transform.position.x, (int)transform.position.y);


    }

    private void CheckTerrain()
    {
        
        // Strasse gives the highest top speed (25) and slowest braking, Schnee 15 with the fastest
        // braking, Gras 20, any other value 18.
        terrain = gridManager.GetTerrain(transform.position);

        switch (terrain)
        {
            case Terrain.Strasse:
                acceleration = 1;
                deceleration = 1;
                maxSpeed = 25;
                break;
            case Terrain.Schnee:
                acceleration = 1;
                deceleration = 4;
                maxSpeed = 15;
                break;
            case Terrain.Gras:
                acceleration = 2;
                deceleration = 3;
                maxSpeed = 20;
                break;
            default:
                acceleration = 2;
                deceleration = 3;
                maxSpeed = 18;
                break;
        }

    }

    public abstract void Ultimate();

    public abstract void NormalAttack();

    public abstract void UpgradeUlt();

    private void CalculateCooldowns()
    {
        timeTillDashAvailable -= Time.deltaTime;
        if (timeTillDashAvailable <= 0)
            timeTillDashAvailable = 0;

        timeTillUltiAvailable -= Time.deltaTime;
        if (timeTillUltiAvailable <= 0)
            timeTillUltiAvailable = 0;

        timeTillAttackAvailable -= Time.deltaTime;
        if (timeTillAttackAvailable <= 0)
            timeTillAttackAvailable = 0;

    }

    private void Move()
    {
        if (!(move.x == 0 && move.y == 0))
        {
            animator.SetBool("Walking", true);
            oldMove = move;
            // Speed rises per frame, not per second: on Gras (2, cap 20) full speed is reached
            // after 10 frames with input held.
            currentSpeed += acceleration;
            currentSpeed = currentSpeed > maxSpeed ? maxSpeed : currentSpeed;
            movement = new Vector2(currentSpeed * move.x, currentSpeed * move.y) * Time.deltaTime;
        }
        else
        {
            animator.SetBool("Walking", false);
            // At speed 20 with deceleration 3 the player slides along oldMove and stops on the
            // seventh frame.
            currentSpeed -= deceleration;
            if (currentSpeed <= 0)
            {
                currentSpeed = 0;
                movement = new Vector2(0, 0);
            }
            else
            {
                movement = new Vector2(currentSpeed * oldMove.x, currentSpeed * oldMove.y) * Time.deltaTime;
            }

            
        }

        
        transform.Translate(movement, Space.World);
        Rotate(movement);

        float newXPosition = Mathf.Clamp(transform.position.x, minBounds.x, maxBounds.x);
        float newYPosition = Mathf.Clamp(transform.position.y, minBounds.y, maxBounds.y);
        transform.position = new Vector3(newXPosition, newYPosition, transform.position.z);

    }
    public void Rotate(Vector2 direction)
    {
        if ((direction.x > 0 && normalRotation) || (direction.x < 0 && normalRotation == false))
        {
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }
        else if ((direction.x < 0 && normalRotation) || (direction.x > 0 && normalRotation == false))
        {
            transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }
    }

    private void StartDash()
    {
        if (timeTillDashAvailable == 0)
        {
            animator.SetBool("Dashing", true);
            currentlyDashing = true;
            dashTimeLeft = dashDurationInSeconds;
            timeTillDashAvailable = dashCoolDownInSeconds;

            // Aims from the player toward the mouse in world space; body receives one force of
            // dashSpeed along it.
            Vector3 clickPoint = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            Vector3 direction = new Vector3(clickPoint.x - transform.position.x, clickPoint.y - transform.position.y, transform.position.z).normalized;
            
            body.AddForce(direction * dashSpeed);
        }
    }

    private void EndDash()
    {
        animator.SetBool("Dashing", false);
        // Stopping the body ends the dash sharply instead of letting the impulse decay.
        body.velocity = Vector3.zero;
        body.angularVelocity = 0;
        currentlyDashing = false;
    }

    private void OnEnable()
    {
        controls.Player.Enable();
    }

    private void OnDisable()
    {
        controls.Player.Disable();
    }

    public Vector2 getMovement()
    {
        return movement;
    }

    public Animator animator;

    public void SetStatusPanel(GameObject panel)
    {
        StatusPanel = panel;
    }

    public void updateStatusPanel()
    {
        // Expects children 3 to 11 to carry Text components. Rates are reciprocals: an attack
        // cooldown of 1 s shows 1, and 0.8 s after one Attackspeed upgrade shows 1.25.
        StatusPanel.transform.GetChild(3).GetComponent<UnityEngine.UI.Text>().text = "Attacks per Sec: " + (float)(1.0 / attackCoolDownInSeconds);
        StatusPanel.transform.GetChild(4).GetComponent<UnityEngine.UI.Text>().text = "Damage: " + damage;
        StatusPanel.transform.GetChild(5).GetComponent<UnityEngine.UI.Text>().text = "HP: " + GetComponent<HP>().getHp();
        StatusPanel.transform.GetChild(6).GetComponent<UnityEngine.UI.Text>().text = "Faehigkeiten: " + UltNumber;
        StatusPanel.transform.GetChild(7).GetComponent<UnityEngine.UI.Text>().text = "Damage: " + UltDamage;
        StatusPanel.transform.GetChild(8).GetComponent<UnityEngine.UI.Text>().text = "Ults per Sec: " + (float)(1.0 / ultiCoolDownInSeconds);
        StatusPanel.transform.GetChild(9).GetComponent<UnityEngine.UI.Text>().text = "Autoattack Cooldown: " + Mathf.Round(timeTillAttackAvailable);
        StatusPanel.transform.GetChild(10).GetComponent<UnityEngine.UI.Text>().text = "Ult Cooldown: " + Mathf.Round(timeTillUltiAvailable);
        StatusPanel.transform.GetChild(11).GetComponent<UnityEngine.UI.Text>().text = "Dash Cooldown: " + Mathf.Round(timeTillDashAvailable);
    }
    public void upgradePlayer(String upgrade)
    {
        Debug.Log("Ich upgrade jetzt:\n"+ upgrade);
        // Matched by exact string; any unrecognised text falls to the last branch and cuts the
        // ultimate cooldown by 20%.
        if(upgrade == "Schaden + 2")
        {
            damage += 2;
        }else if(upgrade == "Attackspeed * 0.8")
        {
            attackCoolDownInSeconds *= 0.8f;
        }else if(upgrade == "Faehigkeit + 1")
        {
            UltNumber = UltNumber + 1;
            UpgradeUlt();
        }
        else if(upgrade == "Ult Schaden + 5")
        {
            UltDamage += 5;
        }
        else
        {
            ultiCoolDownInSeconds *= 0.8f;
        }
    }
     
    /// <summary>
    /// Toggles membership; Enemy uses this both to register and to unregister itself.
    /// </summary>
    public void addEnemyToList(GameObject enemy)
    {
        if (enemys.Contains(enemy))
        {
            enemys.Remove(enemy);
        }
        else
        {
            enemys.Add(enemy);
        }
    }
}
