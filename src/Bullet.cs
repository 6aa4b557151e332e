/*
 * Moves along its forward axis at m_speed from Start and resolves trigger contacts. A player-owned
 * bullet hits AI, any other bullet hits the player, and a non-character contact destroys it.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float m_speed;

    private bool m_playerOwned;


    void OnTriggerEnter (Collider other)
    {
        GameObject otherObject = other.gameObject;
        Player player = (Player) otherObject.GetComponent(typeof(Player));
        AI ai = (AI) otherObject.GetComponent(typeof(AI));
        if (player)
        {
            // A bullet touching its own side neither hits nor is destroyed; it passes through.
            if (!m_playerOwned)
            {
                player.TakeHit();
            
                DestroyBullet();
            }
        }
        else if (ai)
        {
            if (m_playerOwned)
            {
                ai.TakeHit();
                
                DestroyBullet();
            }
        }
        else
        {
            DestroyBullet();
        }
    }

   void Start ()
    {
        rigidbody.velocity = transform.forward * m_speed;
    }


    void DestroyBullet ()
    {
        Destroy(gameObject);
    }

    public void SetPlayerOwned (bool tf)
    {
        m_playerOwned = tf;
    }
}
