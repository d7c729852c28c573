/*
 * Replaces each block arriving in the facing direction with a new pooled block of the same channel
 * whose power is raised by amplifyValue and capped at 100, so 70 + 50 gives 100.
 */
using UnityEngine;

public class AmplifierComponent : DataComponent
{
    public float amplifyValue = 50f;

    // Start is called before the first frame update
    new void Start()
    {
        globalStart();
    }

    public override void executeComponent(DataBlock dataBlockIn)
    {
        if (componentDirection == dataBlockIn.direction)
        {
            base.executeComponent(dataBlockIn);
            float newPower = Mathf.Min(dataBlockIn.power + amplifyValue, 100f);

            DataBlock myBlock = myGM.poolController.getDataBlock();
            myBlock.transform.localPosition = transform.position + componentDirection * positionOffset;
            myBlock.initDataBlock(newPower, componentDirection, currentChannel);
        }

        // Blocks from other directions are consumed without any output.
        dataBlockIn.ggBlock();
    }
}
