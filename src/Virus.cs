/*
 * A Decoy that attacks its grid cell at damage per second each frame.
 */
using UnityEngine;

public class Virus : Decoy
{
    [SerializeField]
    private float damage = 2;

    void Update()
    {
        dataHandler.AttackNode(i, j, damage * Time.deltaTime);
    }
}
