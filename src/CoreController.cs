/*
 * Player core: a hit subtracts its damage from the health slider, and GetRepairAmount returns a
 * fixed repair amount, 20 unless set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoreController : MonoBehaviour
{
    [SerializeField]
    private Slider health;
    [SerializeField]
    private float repairAmount = 20;

    public void GotHit(float damage)
    {
        health.value -= damage;
    }

    public float GetRepairAmount()
    {
        return repairAmount;
    }
}
