/*
 * Keeps data blocks as children for reuse: Start instantiates numberOfDataBlocks copies, and
 * getDataBlock activates and returns the first inactive child. DataBlock.ggBlock deactivates a
 * block, which puts it back in the pool.
 */
using UnityEngine;

public class PoolController : MonoBehaviour
{
    public GameObject dataBlock;
    public int numberOfDataBlocks = 100;

    // Start is called before the first frame update
    void Start()
    {
        for(int i=0; i<numberOfDataBlocks; i++)
        {
            Instantiate(dataBlock, Vector3.zero, Quaternion.identity, transform);
        }
    }

    public DataBlock getDataBlock()
    {
        foreach (Transform recChild in transform)
        {
            GameObject recGo = recChild.gameObject;
            if (!recGo.activeSelf)
            {
                recGo.SetActive(true);
                return recGo.GetComponent<DataBlock>();
            }
        }
        // When every child is active, a message is logged and null is returned.
        print("GG NO CHILD TO RETURRNNN");
        return null;
    }
}
