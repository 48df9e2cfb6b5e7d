/*
 * Runs a square grid of data nodes under attack, pairing each cell with one pooled virus and one
 * pooled decoy and spawning them on a timed loop while an integrity slider mirrors node damage and
 * repair. InitializeGameData must run first: it builds the node grid, sets the slider, builds the
 * enemy grids and schedules the attack loop. Live nodes are tracked in activeNodesList, which
 * NodeBusyOrDown shrinks when a node dies. The static virusesActive count is shared with Decoy and
 * Destructable, which lower it as their objects die.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DistributeData : MonoBehaviour
{
    [SerializeField]
    private GameObject[] nodes;
    [SerializeField]
    private Slider integrity;
    [SerializeField]
    private GameObject virusPrefab, decoyPrefab, dataBitPrefab;
    [SerializeField]
    private GameManager manager;
    [SerializeField]
    private int size;
    [SerializeField]
    private Transform bitsParent, virusParent, particleHome;
    [SerializeField]
    private float gap;
    [SerializeField]
    private CoreController player;

    /// <summary>
    /// Indexed [i, j] by column and row; enemies are toggled active rather than created and
    /// destroyed.
    /// </summary>
    private GameObject[,] decoys, viruses;
    private DataIntegrity[,] dataBits;
    private Vector3 pos;

    private int[] mappingList;
    /// <summary>
    /// Coordinates of nodes; entries 0 through activeNodes are live, those after it are down.
    /// </summary>
    private Vector2[] activeNodesList;
    /// <summary>
    /// Index of the last live entry, one less than the live count.
    /// </summary>
    private int activeNodes;

    /// <summary>
    /// Defaults, replaced by InitializeGameData.
    /// </summary>
    private int attackStrength = 6;
    private int numberOfAttackers = 1;
    private float attackInterval = 2;

    private Coroutine attack;

    public static int virusesActive = 0;

    public void InitializeGameData(int numberOfAttackers, int attackStrength, float attackInterval)
    {
        // Reset because a static count outlives a previous game.
        virusesActive = 0;

        this.numberOfAttackers = numberOfAttackers;
        this.attackStrength = attackStrength;
        this.attackInterval = attackInterval;

        // Must precede the slider line, which reads dataBits[0,0].
        InitializeData();
        // E.g. size 4 and node max health 5 give 4*4*5 - 100 = -20.
        integrity.value = (size*size*(dataBits[0,0].GetMaxHealth())) - 100;
        InitializeAttack();

        // Gives the player two seconds before the first spawn.
        Invoke("StartAttack", 2);
    }

    private void StartAttack()
    {
        attack = StartCoroutine(Attack());
    }

    public void StopAttack()
    {
        StopCoroutine(attack);
    }

    public void LevelUp(bool addAttacker)
    {
        // Attackers per cycle cap at 10; attack strength keeps rising.
        if (addAttacker && numberOfAttackers < 10)
        {
            numberOfAttackers++;
        }
        attackStrength++;
    }

    public void PatchNodes()
    {
        StartCoroutine(Patching());
    }

    /// <summary>
    /// Repairs one row per 0.03 seconds, adding each live node's missing health back to the slider,
    /// then adds the player's repair amount once.
    /// </summary>
    private IEnumerator Patching()
    {
        for (int j = 0; j < size; j++)
        {
            for (int i = 0; i < size; i++)
            {
                if (dataBits[i,j].gameObject.activeSelf)
                {
                    integrity.value += dataBits[i, j].Patch();
                }
            }
            yield return new WaitForSeconds(0.03f);
        }
        integrity.value += player.GetRepairAmount();
    }

    public void FreezeViruses(float duration)
    {
        // Drops any pending StartAttack so only the one scheduled here resumes the loop.
        CancelInvoke();
        StopCoroutine(attack);
        StartCoroutine(FreezeWave(duration));
        Invoke("StartAttack", duration);
    }

    /// <summary>
    /// Freezes enemies row by row, 0.05 seconds apart, giving a sweeping wave.
    /// </summary>
    private IEnumerator FreezeWave(float duration)
    {
        for (int j = 0; j < size; j++)
        {
            for (int i = 0; i < size; i++)
            {
                if (viruses[i, j].activeSelf)
                {
                    viruses[i, j].GetComponent<Virus>().Freeze(duration);
                }

                if (decoys[i, j].activeSelf)
                {
                    decoys[i, j].GetComponent<Decoy>().Freeze(duration);
                }
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void AttackNode(int i, int j, float damage)
    {
        // Dead nodes take no damage and cost no integrity.
        if (dataBits[i, j].gameObject.activeSelf)
        {
            dataBits[i, j].TakeDamage(damage);
            LoseIntegrity(damage);
        }
    }

    public void LoseIntegrity(float damage)
    {
        integrity.value -= damage;
    }

    /// <summary>
    /// Activates the first free virus slot among the eight neighbours, scanning x then y from -1,
    /// beside a live node; if none qualifies, nothing spawns and the count is unchanged.
    /// </summary>
    private void RelocateVirus(int i, int j)
    {
        for (int x = -1; x < 2; x++)
        {
            for (int y = -1; y < 2; y++)
            {
                if (i + x < size && j + y < size && i + x >= 0 && j + y >= 0 && (x != 0 || y != 0) && dataBits[i + x, j + y].gameObject.activeSelf && !viruses[i + x, j + y].activeSelf)
                {
                    viruses[i + x, j + y].SetActive(true);
                    virusesActive++;
                    return;
                }
            }
        }
    }

    private void RelocateDecoy(int i, int j)
    {
        for (int x = -1; x < 2; x++)
        {
            for (int y = -1; y < 2; y++)
            {
                // Unlike RelocateVirus, also requires no decoy in the neighbour cell.
                if (i + x < size && j + y < size && i + x >= 0 && j + y >= 0 && (x != 0 || y != 0) && dataBits[i + x, j + y].gameObject.activeSelf && !viruses[i + x, j + y].activeSelf && !decoys[i + x, j + y].activeSelf)
                {
                    decoys[i + x, j + y].SetActive(true);
                    virusesActive++;
                    return;
                }
            }
        }
    }

    IEnumerator Attack()
    {
        int x, y;

        while (true)
        {
            for (int i = 0; i < numberOfAttackers; i++)
            {
                // Spawns only while the active count is at most attackStrength and at most
                // activeNodes.
                if (virusesActive <= attackStrength && virusesActive <= activeNodes)
                {
                    // The int overload excludes the upper bound, so this picks indexes 0 through
                    // activeNodes, i.e. only live nodes.
                    int random = Random.Range(0, activeNodes + 1);
                    Vector2 current = activeNodesList[random];
                    x = (int)(current.x);
                    y = (int)(current.y);

                    // About 60% virus, 40% decoy.
                    if (Random.value > 0.4)
                    {
                        if (!viruses[x, y].activeSelf && !decoys[x, y].activeSelf && dataBits[x, y].gameObject.activeSelf)
                        {
                            virusesActive++;
                            viruses[x, y].SetActive(true);
                        }
                        else
                        {
                            RelocateVirus(x, y);
                        }
                    }
                    else
                    {
                        if (!viruses[x, y].activeSelf && !decoys[x, y].activeSelf && dataBits[x, y].gameObject.activeSelf)
                        {
                            virusesActive++;
                            decoys[x, y].SetActive(true);
                        }
                        else
                        {
                            RelocateDecoy(x, y);
                        }
                    }
                }
                // Each attacker attempt waits a third of the interval, so one cycle lasts
                // attackInterval * (numberOfAttackers / 3 + 1).
                yield return new WaitForSeconds(attackInterval / 3);
            }
            
            yield return new WaitForSeconds(attackInterval);
        }
    }

    public void NodeBusyOrDown(int i, int j)
    {
        //move the data bit to the back of the array
        for (int x = 0; x < size * size - 1; x++)
        {
            // Swaps the dead node with the last live entry, then shrinking activeNodes moves it
            // out of the live range; e.g. live 0..5, killing index 2 swaps 2 with 5 and leaves
            // 0..4.
            if (activeNodesList[x].x == i && activeNodesList[x].y == j)
            {
                Vector2 temp = activeNodesList[x];
                activeNodesList[x] = activeNodesList[activeNodes];
                activeNodesList[activeNodes] = temp;
                break;
            }
        }
        activeNodes--;

        //relocate virus
        viruses[i, j].GetComponent<Virus>().BlowUp();
        viruses[i, j].SetActive(false);
        virusesActive--;
        RelocateVirus(i, j);
    }

    private void InitializeAttack()
    {
        pos = virusParent.position;

        viruses = new GameObject[size, size];
        decoys = new GameObject[size, size];
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                // Cells sit 1 + gap apart from a start of size units left and below bitsParent;
                // e.g. size 4, gap 0.2: i = 0 at -4, i = 3 at -0.4.
                pos.x = bitsParent.position.x + i - size + (gap * i);
                pos.y = bitsParent.position.y + j - size + (gap * j);
                viruses[i, j] = Instantiate(virusPrefab, pos, Quaternion.identity, virusParent);
                decoys[i, j] = Instantiate(decoyPrefab, pos, Quaternion.identity, virusParent);
                viruses[i, j].GetComponent<Virus>().Initialize(i, j, this, manager, player.transform, particleHome);
                decoys[i, j].GetComponent<Decoy>().Initialize(i, j, this, manager, player.transform, particleHome);
                viruses[i, j].SetActive(false);
                decoys[i, j].SetActive(false);
            }
        }
    }

    private void InitializeData()
    {
        pos = bitsParent.position;

        activeNodesList = new Vector2[size * size];
        mappingList = new int[size * size];

        dataBits = new DataIntegrity[size, size];
        int x = 0;
        // All nodes start live, so the last live index is size*size - 1.
        activeNodes = (size * size) - 1;
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                mappingList[x] = x;
                activeNodesList[x].x = i;
                activeNodesList[x].y = j;
                x++;

                pos.x = bitsParent.position.x + i - size + (gap * i);
                pos.y = bitsParent.position.y + j - size + (gap * j);
                // x was already incremented, so nodes are read in i-major order: node index i*size
                // + j, e.g. size 3, cell (1, 2) uses nodes[5].
                dataBits[i, j] = nodes[x - 1].GetComponent<DataIntegrity>();
                dataBits[i, j].Init(i, j, this);
            }
        }
    }
}
