/*
 * Drives one networked enemy. Each frame it counts down its timers, applies its type modifiers
 * once, samples the fog at its position and carries out the current decision. Every decisionPeriod
 * seconds DecisionMaking drops destroyed bullets, picks the nearest live player and chooses
 * between Follow, Flee, Dodge and Attack. DoAction then reads decision, target, bullets and
 * ausweichen to move, dodge or attack. Friendly bullets that enter its trigger are queued in
 * bullets for dodging, and Start registers the enemy with every Player found.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class Enemy : MonoBehaviourPun
{

    public PolygonCollider2D attention;
    public GameObject Master;

    /// <summary>
    /// Possible behaviours; the one chosen by DecisionMaking is stored in decision and carried out
    /// every frame by DoAction until the next decision.
    /// </summary>
    private enum Decisions
    {
        Dodge,
        Attack,
        Flee,
        Follow
    }

    /// <summary>
    /// Seconds between decisions. nextActionTime starts at 0, so the first Update decides at once.
    /// </summary>
    private float decisionPeriod = 0.7f;
    private float nextActionTime, randomMoveTimer, randomMoveTimerReset = 0.5f;


    protected float attackCoolDownInSeconds = 1;

    /// <summary>
    /// Counts down only while decision is Attack; an attack fires when it reaches zero or below and
    /// resets it to attackCoolDownInSeconds.
    /// </summary>
    protected float timeTillAttackAvailable = 0;

    public void Start()
    {
        
        fog = GameObject.Find("Fog");
        this.gameObject.tag = "Enemy";
        // Player.addEnemyToList toggles membership, so a second call for the same enemy removes it
        // again, which deleteThisFromPlayers relies on.
        players.AddRange(GameObject.FindGameObjectsWithTag("Player"));
        foreach (GameObject i in players)
        {
            i.GetComponent<Player>().addEnemyToList(this.gameObject);
        }
        // The integer overload of Random.Range excludes its maximum, so attackRange changes by -1
        // or 0, walkspeed gains 0 or 1 and bulletSpeed gains 0 to 199; the float overload gives a
        // cooldown between 0.5 and 1.5 seconds.
        if(rangeUnit)
            attackRange += UnityEngine.Random.Range(-1, 1);
        attackCoolDownInSeconds += UnityEngine.Random.Range(-0.5f, 0.5f);
        walkspeed += UnityEngine.Random.Range(0, 2);
        bulletSpeed += UnityEngine.Random.Range(0, 200);
    }

    private void Update()
    {
        // The light switched on by showLight stays active until this countdown passes zero.
        showLightSec -= Time.deltaTime;
        if(Licht != null && Licht.activeSelf &&  showLightSec <= 0)
        {
            Licht.SetActive(false);
        }

        // Applied once after setStartParams. Ignoring Start's random offsets, a boss gets
        // attackRange 4+2=6, walkspeed 4 and damage 6; a ranged boss then has 6*4=24 range.
        if (startValuesSet)
        {
            if (bossUnit)
            {
                attackRange += 2;
                walkspeed += 2;
                damage *= 2;
            } 
            if(rangeUnit)
                attackRange *= 4;
            startValuesSet = false;
        }

        nextActionTime -= Time.deltaTime;

        // The fog value is added to follow speed and to attack damage, so it is sampled every
        // frame.
        fogIntens = fog.GetComponent<CalculateFog>().GetFogValue(transform.position.x, transform.position.y);

        if (nextActionTime  <= 0)
        {
            DecisionMaking();
            nextActionTime = decisionPeriod;
        }

        DoAction();
    }

    private Decisions decision = Decisions.Follow;

    private List<GameObject> players = new List<GameObject>();




    private List<GameObject> bullets = new List<GameObject>();
    private Vector3 ausweichen = Vector3.zero;

    private Vector2 randomMove = Vector2.zero;

    private void DecisionMaking()
    {
        // Walks backwards so RemoveAt does not shift unvisited entries; destroyed Unity objects
        // compare equal to null. When the front bullet goes, the dodge point is cleared so
        // DoAction computes a new one from the next bullet.
        for(int i = bullets.Count - 1; i >= 0; i--)
        {
            
            if (bullets[i] == null)
            {
                bullets.RemoveAt(i);
                if (i == 0)
                {
                    ausweichen = Vector3.zero;
                }
            }
        }
        
        target = FindNearestTarget();
        // With no player left, this client disconnects from Photon and makes no decision.
        if(target == null)
        {

            Debug.Log("Keine Spieler mehr am Leben");
            Debug.Log("disconect");
            PhotonNetwork.Disconnect();
            return;
        }
        float distanceToTarget = Vector2.Distance(target.transform.position, transform.position);
        
        // Ranged units use a third of attackRange as dodge base, melee units a sixth.
        float rangeToDodge = rangeUnit ? attackRange/3f : attackRange/6f;
        float rangeToAttack = attackRange;
        
        // Attack pressure grows with the square of distance, dodge pressure linearly. Ignoring the
        // random terms, a melee unit with attackRange 4 at distance 3 gets 4+9=13 against
        // 0.67+15=15.67 and flees, while at distance 6 it gets 40 against 30.67 and follows.
        rangeToAttack += distanceToTarget * distanceToTarget + UnityEngine.Random.Range(-2, 10);
        rangeToDodge += distanceToTarget * 5f + UnityEngine.Random.Range(-2, 10);

        decision = rangeToAttack > rangeToDodge ? Decisions.Follow : Decisions.Flee;
        // Integer Random.Range yields 0 to 2+bullets.Count and only 0 to 2 keep the earlier
        // choice, so the dodge chance is n/(3+n): never with no tracked bullets, one in four with
        // one.
        decision = (UnityEngine.Random.Range(0, 3 + bullets.Count) < 2.2f) ? decision : Decisions.Dodge;
        // Only a Follow decision can become Attack, and only when the target is already inside
        // attackRange.
        if (distanceToTarget < attackRange && decision != Decisions.Flee && decision != Decisions.Dodge)
            decision = Decisions.Attack;
        

    }

    private void DoAction()
    {
        // An exception in the frame's action, such as a target destroyed since the last decision,
        // is caught and logged.
        try
        {

            // Ghost units also set a physics velocity: a wander vector re-rolled every
            // randomMoveTimerReset seconds plus the target's last movement step times three
            // walkspeeds; the decision branches below still run afterwards.
            if (ghostUnit)
            {
                if (randomMoveTimer <= 0)
                {
                    randomMove = new Vector2(UnityEngine.Random.Range(-walkspeed * 2f, walkspeed * 2f), UnityEngine.Random.Range(-5f, 5f));
                    randomMoveTimer = randomMoveTimerReset;
                }
                randomMoveTimer -= Time.deltaTime;
                Vector2 moveTo = randomMove + target.GetComponent<Player>().getMovement() * (walkspeed * 3);



                GetComponent<Rigidbody2D>().velocity = moveTo;
                Rotate(moveTo);
            }
           
            if (decision == Decisions.Dodge)
            {
                // Because the branches are separate ifs, switching to Follow here runs the Follow
                // branch in this same frame.
                if (bullets.Count == 0)
                {
                    decision = Decisions.Follow;

                }
                else
                {
                    Vector2 bVel = bullets[0].GetComponent<Rigidbody2D>().velocity;
                    // The dodge point is fixed once per bullet: the enemy position offset by the
                    // bullet velocity rotated 90 degrees, to either side with equal chance.
                    if (UnityEngine.Random.Range(0f, 1f) >= 0.5 && ausweichen == Vector3.zero)
                    {

                        ausweichen = new Vector3(transform.position.x + Vector2.Perpendicular(bVel).x, transform.position.y + Vector2.Perpendicular(bVel).y, transform.position.z);
                    }
                    else if (ausweichen == Vector3.zero)
                    {
                        ausweichen = new Vector3(transform.position.x - Vector2.Perpendicular(bVel).x, transform.position.y - Vector2.Perpendicular(bVel).y, transform.position.z);

                    }
                    Rotate(ausweichen - this.transform.position);
                    transform.position = Vector2.MoveTowards(transform.position, ausweichen, walkspeed * 2f * Time.deltaTime);
                }
            }
            if (decision == Decisions.Follow)
            {
                Rotate(target.transform.position - this.transform.position);
                
                transform.position = Vector2.MoveTowards(transform.position, target.transform.position, (walkspeed + fogIntens)  * Time.deltaTime);
            }
            if (decision == Decisions.Flee)
            {
                Rotate(target.transform.position - this.transform.position);

                // A negative maxDistanceDelta makes MoveTowards move away from the target.
                transform.position = Vector2.MoveTowards(transform.position, target.transform.position, -1f * walkspeed * Time.deltaTime);
            }
            if (decision == Decisions.Attack)
            {
                if (timeTillAttackAvailable <= 0)
                {
                    if (rangeUnit)
                    {
                        GameObject bullet = PhotonNetwork.Instantiate(this.bulletPrefab.name, transform.position, Quaternion.identity);

                        // Aim is the target position jittered by integer offsets from -5 to 4 on
                        // each axis, normalised so bulletSpeed alone sets the force.
                        Vector2 direction = new Vector2(target.transform.position.x + UnityEngine.Random.Range(-5, 5) - transform.position.x, target.transform.position.y + UnityEngine.Random.Range(-5, 5) - transform.position.y).normalized;

                        bullet.GetComponent<Rigidbody2D>().AddForce(direction * bulletSpeed);

                        bullet.gameObject.GetComponent<Bullet>().damage = damage + fogIntens;
                        bullet.gameObject.tag = "enemyBullet";
                        // Atan2 measures from +x; subtracting 90 makes a rotation of 0 mean travel
                        // along +y.
                        float rotateAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                        bullet.GetComponent<Rigidbody2D>().rotation = rotateAngle;
                    }
                    else
                    {
                        showLight();
                        // The decision can be up to decisionPeriod old, so distance is checked
                        // again before damage; the light shows even on a miss.
                        if (Vector2.Distance(transform.position,target.transform.position) <= attackRange)
                        {
                            target.GetComponent<HP>().GetDamage(damage + fogIntens, tag);
                        }
                        
                    }

                    timeTillAttackAvailable = attackCoolDownInSeconds;
                }
                timeTillAttackAvailable -= Time.deltaTime;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Irgendwas hat in Enemy nicht geklappt!, vermutlich keine spieler mehr am leben." + decision + " ... " + e );
        }



    }

    public bool normalRotation = true;

    /// <summary>
    /// Mirrors the sprite through the sign of localScale.x; normalRotation inverts the mapping, and
    /// a zero x component leaves the scale unchanged.
    /// </summary>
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

    private void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.gameObject.tag == "friendlyBullet")
        {

            bullets.Add(collision.gameObject);
            
            
        }
        
    }

    public GameObject bulletPrefab;

    private float bulletSpeed = 300;

    private float damage = 3;

    private int attackRange = 4;

    private float walkspeed = 2;

    public GameObject fog;

    private GameObject target;
    private float fogIntens;

    /// <summary>
    /// Returns the closest non-null player within 10000 units, or null, removing destroyed players
    /// on the way; with &lt;= and backward iteration a tie goes to the lower index.
    /// </summary>
    private GameObject FindNearestTarget()
    {
        GameObject tempTarget = null;
        float minDistance = 10000;
        for (int i = players.Count-1; i >= 0; i--)
        {  
            if (players[i] != null)
            {
                float d = Vector2.Distance(players[i].transform.position, transform.position);
                if (d <= minDistance)
                {
                    minDistance = d;
                    tempTarget = players[i];
                }
            }else
                players.RemoveAt(i);
        }
        return tempTarget;
    }
    private bool ghostUnit;
    private bool rangeUnit;
    private bool bossUnit;
    private bool startValuesSet;
    /// <summary>
    /// Arms the one-time adjustment that the next Update applies; ghostUnit takes effect directly
    /// in DoAction.
    /// </summary>
    public void setStartParams(bool ghost, bool range, bool boss)
    {
        this.ghostUnit = ghost;
        this.rangeUnit = range;
        this.bossUnit = boss;
        startValuesSet = true;
    }
    public void boostEnemy(int attackDamage, int Hp)
    {
        gameObject.GetComponent<HP>().upgradeHP(Hp);
        damage += attackDamage;
    }
    /// <summary>
    /// Through the toggling addEnemyToList this removes the enemy from players that registered it
    /// in Start.
    /// </summary>
    public void deleteThisFromPlayers()
    {
        foreach (GameObject i in players)
        {
            i.GetComponent<Player>().addEnemyToList(this.gameObject);
        }

    }

    private float showLightSec;
    private float lightCooldown = 0.2f;
    public GameObject Licht;
    public GameObject lightn;

    /// <summary>
    /// Update hides Licht again once lightCooldown seconds have passed.
    /// </summary>
    public void showLight()
    {
        Licht.SetActive(true);
        showLightSec = lightCooldown;
    }
}
