/*
 * An enemy that sits on a grid cell, flashes when hit and, on death, plays a detached explosion,
 * lowers the shared active count, awards XP and, unless frozen, spawns a counter object aimed at
 * the player. Instances are pooled: Initialize runs once after creation, and OnEnable resets
 * colour, health and the aiming flag on each reuse.
 */
using UnityEngine;
using System.Collections;

public class Decoy : MonoBehaviour
{
    [SerializeField]
    protected Color lowHealthColor;
    [SerializeField]
    protected Color frozenColor;
    private Transform player;
    [SerializeField]
    protected Material image;
    [SerializeField]
    private GameObject counter;
    [SerializeField]
    protected GameObject blowUp;

    private bool frozen;
    protected DistributeData dataHandler;
    protected Color trueColor;
    protected float health;
    protected int i, j;
    protected Animation anim;
    protected GameManager manager;

    private bool canAim = false;

    public void Initialize(int i, int j, DistributeData data, GameManager manager, Transform player, Transform particleHome)
    {
        image = GetComponent<MeshRenderer>().material;
        trueColor = image.GetColor("Color_C84FE271");

        this.i = i;
        this.j = j;
        this.manager = manager;
        this.player = player;

        dataHandler = data;

        // Moves the explosion out of the decoy's hierarchy so it stays active after the decoy
        // itself is deactivated.
        blowUp.transform.SetParent(particleHome);
    }

    public void BlowUp()
    {
        blowUp.SetActive(true);
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        anim = GetComponent<Animation>();
    }

    private void OnEnable()
    {
        // dataHandler is still null on the first enable, which happens at instantiation before
        // Initialize runs, so the colour and animation reset is skipped then.
        if (dataHandler != null)
        {
            anim.Play("FadeIn");
            blowUp.SetActive(false);
            image.SetColor("Color_C84FE271", trueColor);
            // The counter spawned on death can aim only from level 10 onward.
            canAim = VirusAttributes.currentLevel >= 10;
        }
        health = DecoyAttributes.maxHealth;
    }

    public void TakeDamage(float damage)
    {
        health -= damage;
        float shadePercent = 1 - (health / VirusAttributes.maxHealth);
        StartCoroutine(Blink(shadePercent));

        if (health <= 0)
        {
            BlowUp();
            gameObject.SetActive(false);
            DistributeData.virusesActive--;
            Death();
        }
    }

    private IEnumerator Blink(float shadePercent)
    {
        image.SetColor("Color_C84FE271", lowHealthColor);
        yield return new WaitForSeconds(0.1f);
        image.SetColor("Color_C84FE271", Color.Lerp(trueColor, lowHealthColor, shadePercent));
        // Frozen colour overrides the damage tint.
        if (frozen)
        {
            image.SetColor("Color_C84FE271", frozenColor);
        }
    }

    public virtual void Death()
    {
        // Only an unfrozen decoy spawns a counter; XP is awarded either way.
        if (!frozen)
        {
            Instantiate(counter, transform.position, Quaternion.identity, null).GetComponent<TargetPlayer>().ExecuteCommand(player, canAim, manager);
        }
        manager.playerEarnedXp(DecoyAttributes.xP);
    }

    public void Freeze(float duration)
    {
        // Set before damage is applied so that a kill from the freeze skips the counter in Death.
        frozen = true;
        TakeDamage(ShootingAttributes.freezeDamage);
        Invoke("UnFreeze", duration);
    }

    public void UnFreeze()
    {
        frozen = false;
        image.SetColor("Color_C84FE271", trueColor);
    }
}
