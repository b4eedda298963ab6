/*
 * Ranged player class: NormalAttack fires one networked bullet toward the mouse and Ultimate fires
 * a fan of them, one per entry in ultAngles, each tagged friendly and given fog and damage.
 * UpgradeUlt widens the fan by two bullets.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;

public class Ranger : Player
{
    public GameObject bulletPrefab;

    public Transform bulletSpawn;
    private float bulletSpeed = 800;

    /// <summary>
    /// Angle offsets in degrees, kept sorted; Start seeds 0 and calls UpgradeUlt, giving -7.5, 0
    /// and 7.5.
    /// </summary>
    private List<float> ultAngles = new List<float>();
    public void Start()
    {
        base.Start();
        ultAngles.Add(0.0f);
        UpgradeUlt();
    }
    public override void Ultimate()
    {
        if (timeTillUltiAvailable == 0)
        {
            timeTillUltiAvailable = ultiCoolDownInSeconds;

            Vector3 clickPoint = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            Vector2 direction = new Vector2(clickPoint.x - bulletSpawn.position.x, clickPoint.y - bulletSpawn.position.y).normalized;

            foreach (float i in ultAngles)
            {
                // Rotates the aim about the z axis by this offset.
                Vector2 dir = Quaternion.AngleAxis(i, Vector3.forward) * direction;
                GameObject bullet = PhotonNetwork.Instantiate(this.bulletPrefab.name, bulletSpawn.position, Quaternion.identity);
                bullet.GetComponent<Rigidbody2D>().AddForce(dir * bulletSpeed);
                bullet.gameObject.GetComponent<Bullet>().damage = UltDamage;
                bullet.gameObject.GetComponent<Bullet>().fog = fog;
                bullet.gameObject.tag = "friendlyBullet";
                // Ult bullets hide sprite child 1 and show children 2 to 4.
                bullet.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                bullet.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
                bullet.transform.GetChild(3).GetComponent<SpriteRenderer>().enabled = true;
                bullet.transform.GetChild(4).GetComponent<SpriteRenderer>().enabled = true;
                float rotateAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                bullet.GetComponent<Rigidbody2D>().rotation = rotateAngle;
            }

        }
    }

    public override void NormalAttack()
    {
        if (timeTillAttackAvailable == 0)
        {
            // The cooldown is set before spawning, so holding fire shoots once per
            // attackCoolDownInSeconds.
            timeTillAttackAvailable = attackCoolDownInSeconds;

            GameObject bullet = PhotonNetwork.Instantiate(this.bulletPrefab.name, bulletSpawn.position, Quaternion.identity);

            Vector3 clickPoint = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            Vector2 direction = new Vector2(clickPoint.x - bulletSpawn.position.x, clickPoint.y - bulletSpawn.position.y).normalized;

            bullet.GetComponent<Rigidbody2D>().AddForce(direction * bulletSpeed);

            float rotateAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
            bullet.GetComponent<Rigidbody2D>().rotation = rotateAngle;
            bullet.gameObject.GetComponent<Bullet>().fog = fog;
            bullet.gameObject.GetComponent<Bullet>().damage = damage;
            bullet.gameObject.tag = "friendlyBullet";
        }
    }

    public override void UpgradeUlt()
    {
        // Needs a non-empty list, which Start ensures. Being sorted, the last entry is the largest
        // and the first the smallest, so -7.5, 0, 7.5 becomes -15, -7.5, 0, 7.5, 15.
        ultAngles.Add(ultAngles[ultAngles.Count-1] +7.5f);
        ultAngles.Add(ultAngles[0] - 7.5f);
        ultAngles.Sort();
    }
}
