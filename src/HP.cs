using Photon.Pun;
using UnityEngine;

/// <summary>
/// Hit points of a player or an enemy; at 0 or below the object is destroyed over the network.
/// </summary>
public class HP : MonoBehaviourPun
{
    public float hp = 100;

    public float getHp()
    {
        return hp;
    }

    public void upgradeHP(int amount)
    {
        hp += amount;
    }

    /// <summary>
    /// A dead object takes no more damage, so an enemy leaves the players' lists only once.
    /// </summary>
    public void GetDamage(float amount, string tag)
    {
        if (hp <= 0)
            return;
        hp -= amount;
        Debug.Log(gameObject.name + " wurde von " + tag + " getroffen: -" + amount + ", noch " + hp + " HP");
        if (hp <= 0)
        {
            Enemy enemy = GetComponent<Enemy>();
            if (enemy != null)
                enemy.deleteThisFromPlayers();
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
