/*
 * Starts the round on the first frame by handing its Inspector values to the data manager and then
 * to the shooter, and turns earned XP into levels. Each full xpPerLevel raises the shared virus
 * level and calls LevelUp, passing true on even levels; at 20 per level, 45 XP gives two levels
 * and keeps 5.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private DistributeData dataManager;
    [SerializeField]
    private Shoot shooter;
    [SerializeField]
    private int numberOfAttackers = 2, attackStrength = 6;
    [SerializeField]
    private float attackInterval = 1;
    [SerializeField]
    private float damage = 10, speed = 8, fireRate = 2, punchThrough = 1, freezeDamage = 1;
    [SerializeField]
    private int xpPerLevel = 20;

    private int xp;

    void Start()
    {
        dataManager.InitializeGameData(numberOfAttackers, attackStrength, attackInterval);
        shooter.InitShooting(damage, speed, fireRate, punchThrough, freezeDamage);
    }

    public void playerEarnedXp(int xp)
    {
        this.xp += xp;
        while (this.xp >= xpPerLevel)
        {
            this.xp -= xpPerLevel;
            VirusAttributes.currentLevel++;
            dataManager.LevelUp(VirusAttributes.currentLevel % 2 == 0);
        }
    }
}
