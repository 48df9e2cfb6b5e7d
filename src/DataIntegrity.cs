/*
 * Tracks the health of one grid node: Start caches full health and the sprite's starting colour,
 * Init stores the node's grid cell and owner, TakeDamage tints the sprite toward lowHealthColor
 * or, at zero, reports the cell through NodeBusyOrDown and hides the node, and Patch restores full
 * health.
 */
using UnityEngine;

public class DataIntegrity : MonoBehaviour
{
    [SerializeField]
    private float maxHealth = 5;
    [SerializeField]
    private SpriteRenderer image;
    [SerializeField]
    private Color lowHealthColor;

    private int x, y;
    private float health;
    private Color shade;
    private DistributeData dataManager;

    // Start is called before the first frame update
    void Start()
    {
        health = maxHealth;
        image = GetComponent<SpriteRenderer>();
        shade = image.color;
    }

    public float GetMaxHealth()
    {
        return maxHealth;
    }

    public void Init(int i, int j, DistributeData data)
    {
        dataManager = data;
        x = i;
        y = j;
    }

    public float Patch()
    {
        float missing = maxHealth - health;
        health = maxHealth;
        image.color = shade;
        return missing;
    }

    public bool TakeDamage(float damage)
    {
        health -= damage;
        if (health <= 0)
        {
            dataManager.NodeBusyOrDown(x, y);
            gameObject.SetActive(false);
        }
        else
        {
            // Tints in proportion to lost health, e.g. maxHealth 5 and health 2 give 0.6 of the
            // way to lowHealthColor.
            float shadePercent = 1 - (health / maxHealth);
            image.color = Color.Lerp(shade, lowHealthColor, shadePercent);
        }
        return true;
    }
}
