/*
 * A fired interrupt. ExecuteCommand must run first: it copies the shared punch-through, pushes the
 * body along its up axis and schedules removal after 2 s. Each Decoy or Destructable hit deals the
 * shared damage (truncated for Destructable) and spends one punch-through. Below 1 the shot is
 * destroyed, so a shot with 2 stops at its second hit, and other objects cost nothing.
 */
using UnityEngine;

public class Send : MonoBehaviour
{
    private Rigidbody rig;
    private float punchThrough;

    public void ExecuteCommand()
    {
        punchThrough = ShootingAttributes.punchThrough;
        rig = GetComponent<Rigidbody>();
        rig.AddForce(transform.up * ShootingAttributes.speed * 50.0f);
        Destroy(gameObject, 2.0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        Decoy enemy = other.gameObject.GetComponent<Decoy>();
        Destructable destructable = other.gameObject.GetComponent<Destructable>();
        if (enemy != null)
        {
            enemy.TakeDamage(ShootingAttributes.damage);
        }
        else if (destructable != null)
        {
            destructable.TakeDamage((int)ShootingAttributes.damage);
        }
        else
        {
            return;
        }

        punchThrough--;
        if (punchThrough < 1)
        {
            Destroy(gameObject);
        }
    }
}
