/// <summary>
/// Static shared stats: shot values that Send reads, the virus level that GameManager raises, enemy
/// health and XP.
/// </summary>
public class ShootingAttributes
{
    public static float damage, speed, fireRate, punchThrough, freezeDamage;
}

public class VirusAttributes
{
    public static int currentLevel = 1;
    public static float maxHealth = 3;
}

public class DecoyAttributes
{
    public static float maxHealth = 3;
    public static int xP = 10;
}
