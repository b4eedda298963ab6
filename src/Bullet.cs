using Photon.Pun;
using UnityEngine;

/// <summary>
/// A "friendlyBullet" hurts the "Enemy" body it meets, an "enemyBullet" the "Player" body; trigger colliders such as
/// an enemy's attention zone are no bodies. A bullet given the fog lights its way.
/// </summary>
public class Bullet : MonoBehaviourPun
{
    public float damage;
    public GameObject fog;

    private float lifeTimeInSeconds = 3;

    private void Update()
    {
        if (fog != null)
            fog.GetComponent<CalculateFog>().createLightCircle(2, (int)transform.position.x, (int)transform.position.y);

        lifeTimeInSeconds -= Time.deltaTime;
        if (lifeTimeInSeconds <= 0)
            PhotonNetwork.Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.isTrigger)
            return;
        if ((tag == "friendlyBullet" && collision.gameObject.tag == "Enemy") || (tag == "enemyBullet" && collision.gameObject.tag == "Player"))
        {
            collision.gameObject.GetComponent<HP>().GetDamage(damage, tag);
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
