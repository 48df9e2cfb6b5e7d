/*
 * Enemy shot that, once ExecuteCommand is called, turns toward the player or straight back, is
 * pushed along its up axis and is removed after two seconds. On contact it damages a
 * CoreController, or awards XP through its manager when it meets a FireWall-tagged object.
 */
using UnityEngine;

public class TargetPlayer: MonoBehaviour
{
    private Rigidbody rig;
    [SerializeField] private float damage = 50.0f;
    private GameManager manager;

    public void ExecuteCommand(Transform player, bool aim, GameManager manager)
    {
        this.manager = manager;
        rig = GetComponent<Rigidbody>();
        float angleToRotate = 180.0f;
        if (aim)
        {
            // Vector3.Angle is unsigned, so the sign comes from the x offset: with up (0,1,0) and
            // the player straight to the right, 90 becomes -90, and rotating by that about z turns
            // up to +x.
            angleToRotate = Vector3.Angle(player.position - transform.position, transform.up);
            if (player.position.x > transform.position.x)
                angleToRotate = -angleToRotate;
        }


        transform.Rotate(Vector3.forward, angleToRotate);
        rig.AddForce(transform.up * ShootingAttributes.speed * 50.0f);
        Destroy(gameObject, 2.0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        CoreController targetPlayer = other.gameObject.GetComponent<CoreController>();
        if (targetPlayer != null)
        {
            targetPlayer.GotHit(damage);
            EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 6f, .1f, 1f);
            AudioSource audioSource = targetPlayer.gameObject.GetComponent<AudioSource>();
            audioSource.Play();
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        // This check runs separately from the player hit and needs manager to have been set by
        // ExecuteCommand.
        if (other.gameObject.CompareTag("FireWall"))
        {
            manager.playerEarnedXp(10);
            Destroy(gameObject);
        }
    }
}
