/*
 * Drives the player's automatic fire. InitShooting writes the base values into the static
 * ShootingAttributes, scales them by upgrade levels saved in PlayerPrefs, and spawns one hidden
 * fire wall. It then starts a loop that spawns a Send shot at the muzzle every 1/fireRate seconds.
 * The two power-up coroutines run beside that loop for a limited time, firing pairs of shots from
 * the side or spread muzzles, with every shot parented under interuptQueue. StopShooting ends all
 * of these loops at once.
 */
using System.Collections;
using UnityEngine;

public class Shoot : MonoBehaviour
{
    // For Debuging issues
    [SerializeField] private bool clickToShoot;

    //private variables
    private Send command;

    //SerializeField variables
    [Space]
    [SerializeField] private GameObject fireWall;
    [SerializeField] private GameObject interuptPrefab;
    [SerializeField] private Transform muzzle;
    [SerializeField] private Transform fireWallMuzzle;
    [SerializeField] private Transform muzzleLeft;
    [SerializeField] private Transform muzzleRight;
    [SerializeField] private Transform muzzleLeftSpread;
    [SerializeField] private Transform muzzleRightSpread;
    [SerializeField] private Transform interuptQueue;

    public void InitShooting(float damageValue, float speed, float fireRate, float punchThrough, float freezeDamage)
    {
        ShootingAttributes.damage = damageValue;
        ShootingAttributes.speed = speed;
        ShootingAttributes.fireRate = fireRate;
        ShootingAttributes.punchThrough = punchThrough;
        ShootingAttributes.freezeDamage = freezeDamage;
        // Replaces the prefab reference with the scene instance, so later FireWall calls move and
        // show this single copy; calling InitShooting again would clone that instance.
        fireWall = Instantiate(fireWall, fireWallMuzzle.position, Quaternion.identity, interuptQueue);
        fireWall.SetActive(false);

        // Adding Upgrades
        AddUpgrades();

        // start shooting or wait for shooting button
        if (!clickToShoot) StartCoroutine(KeepShooting());
    }

    private void AddUpgrades()
    {
        // Each damage level adds 10% of the base value and each fire rate or punch-through level
        // adds 20%: damage 10 at level 3 becomes 10 + 10*3/10 = 13, and fire rate 2 at level 1
        // becomes 2.4. Speed and freezeDamage are not scaled.
        ShootingAttributes.damage += ShootingAttributes.damage * PlayerPrefs.GetInt("DamageUpgrade", 0) / 10.0f;
        ShootingAttributes.fireRate += ShootingAttributes.fireRate * PlayerPrefs.GetInt("FireRateUpgrade", 0) / 5.0f;
        ShootingAttributes.punchThrough += ShootingAttributes.punchThrough * PlayerPrefs.GetInt("PunchThroughUpgrade", 0) / 5.0f;
        Debug.Log("Damage:"+ShootingAttributes.damage+
                  ", FR"+ShootingAttributes.fireRate+
                  ", PT"+ ShootingAttributes.punchThrough);
    }

    public void StopShooting()
    {
        // Stops the automatic loop and any running power-up, since all of them were started on
        // this component.
        StopAllCoroutines();
    }

    public void MultiGunPower(float time)
    {
        StartCoroutine(MultiThreading(time));
    }

    public void SpreadPower(float time)
    {
        StartCoroutine(MultiSpreading(time));
    }

    /// <summary>
    /// Needs InitShooting to have run first, so that fireWall refers to the scene instance and not
    /// the serialized prefab.
    /// </summary>
    public void FireWall()
    {
        fireWall.transform.position = fireWallMuzzle.position;
        fireWall.SetActive(true);
    }

    private IEnumerator KeepShooting()
    {
        Debug.Log("shooting starting.");
        while (true)
        {
            command = Instantiate(interuptPrefab, muzzle.position, Quaternion.identity, interuptQueue).GetComponent<Send>();
            command.ExecuteCommand();
            // The interval is read on each pass, so a changed fireRate takes effect from the next
            // shot.
            yield return new WaitForSeconds(1.0f / ShootingAttributes.fireRate);
        }
    }

    // GunPower 1
    private IEnumerator MultiThreading(float powerTime)
    {
        float time = 0;
        while (time < powerTime)
        {
            // Each pass counts one full shot interval plus the frame time, so with powerTime 5 and
            // fireRate 2 about ten pairs are fired. The check comes before this line, so any
            // positive powerTime fires at least one pair.
            time += Time.deltaTime + 1.0f / ShootingAttributes.fireRate;
            command = Instantiate(interuptPrefab, muzzleLeft.position, muzzleLeft.rotation,interuptQueue).GetComponent<Send>();
            // The FireWall tag lets an enemy TargetPlayer shot that touches this shot award XP and
            // destroy itself.
            command.gameObject.tag = "FireWall";
            command.ExecuteCommand();

            command = Instantiate(interuptPrefab, muzzleRight.position, muzzleRight.rotation, interuptQueue).GetComponent<Send>();
            command.gameObject.tag = "FireWall";
            command.ExecuteCommand();
            yield return new WaitForSeconds(1.0f / ShootingAttributes.fireRate);
        }
    }

    // GunPower 2
    private IEnumerator MultiSpreading(float powerTime)
    {
        float time = 0;
        while (time < powerTime)
        {
            // Uses the same timing as MultiThreading; only the muzzles differ.
            time += Time.deltaTime + 1.0f / ShootingAttributes.fireRate;
            command = Instantiate(interuptPrefab, muzzleLeftSpread.position, muzzleLeftSpread.rotation, interuptQueue).GetComponent<Send>();
            command.gameObject.tag = "FireWall";
            command.ExecuteCommand();

            command = Instantiate(interuptPrefab, muzzleRightSpread.position, muzzleRightSpread.rotation, interuptQueue).GetComponent<Send>();
            command.gameObject.tag = "FireWall";
            command.ExecuteCommand();
            yield return new WaitForSeconds(1.0f / ShootingAttributes.fireRate);
        }
    }
    void Update()
    {
        // Debuging SHooting system
        if (clickToShoot && Input.GetButtonDown("Fire1"))
        {
            command = Instantiate(interuptPrefab, muzzle.position, Quaternion.identity, interuptQueue).GetComponent<Send>();
            command.ExecuteCommand();
        }
    }
}
