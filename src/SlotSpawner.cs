using UnityEngine;

public class SlotSpawner : MonoBehaviour
{
    public GameObject slot;
    /// <summary>
    /// Slots are instantiated in Awake so they exist before senders and receivers index slotPanel
    /// children.
    /// </summary>
    public int slotsN = 103;

    private void Awake()
    {
        for (int i = 0; i < slotsN; i++)
        {
            // should go into the pool system -> create a empty go, instantiate 103*ceil(N^2/Panel size) and set them to false
            // just not gonna do it, no need for that
            Instantiate(slot, Vector3.zero, Quaternion.identity, transform);
        }
    }
}
