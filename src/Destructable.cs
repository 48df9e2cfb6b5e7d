/*
 * Keeps integer health that refills whenever the object is enabled; at zero or below it hides
 * itself and lowers the shared active count.
 */
using UnityEngine;

public class Destructable : MonoBehaviour
{
    [SerializeField]
    private int maxHealth = 5;

    private int health;

    // Start is called before the first frame update
    void Start()
    {
        health = maxHealth;
    }

    private void OnEnable()
    {
        health = maxHealth;
    }

    public void TakeDamage(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            gameObject.SetActive(false);
            DistributeData.virusesActive--;
        }
    }
}
