/*
 * Wanders a decorative object within the map border: Start reads the bounds of the first child
 * collider of the object named Map and randomises timing and speed, and Update steps along the
 * current direction, flips the sprite and clamps the position to those bounds.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Windows;

public class EyeCandyMovement : MonoBehaviour
{
    private BoxCollider2D mapBorder;
    private Vector2 minBounds, maxBounds;

    public bool normalRotation = true;
    // Start is called before the first frame update

    private float changeDirCooldown = 1, restCooldown = 3, speed = 1;

    /// <summary>
    /// Zero until restCooldown first expires after three seconds, so the object stands still at
    /// first.
    /// </summary>
    Vector2 dir = new Vector2(0,0);
    void Start()
    {
        // Integer Random.Range excludes its maximum: the direction changes every 1 to 4 seconds
        // and speed is 1 or 2.
        changeDirCooldown += Random.Range(0, 4);
        speed +=  Random.Range(0, 2);
        mapBorder = GameObject.Find("Map").transform.GetChild(0).GetComponent<BoxCollider2D>();
        minBounds = mapBorder.bounds.min;
        maxBounds = mapBorder.bounds.max;

    }

    // Update is called once per frame
    void Update()
    {
        restCooldown -= Time.deltaTime;
        if (restCooldown < 0)
        {
            restCooldown = changeDirCooldown;
            dir = new Vector2(speed * Random.Range(-1f, 1f), speed * Random.Range(-1f, 1f));
        }
        transform.Translate(dir * Time.deltaTime, Space.World);
        Rotate(dir);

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

   
}
