/*
 * Splits each block arriving in the facing direction into three pooled blocks going straight, left
 * and right, each with two thirds of the incoming power, so 90 becomes three blocks of 60.
 */
using UnityEngine;

public class SplitterComponent : DataComponent
{
    // Start is called before the first frame update
    new void Start()
    {
        globalStart();
        
    }

    private void Update()
    {
    }

    public override void executeComponent(DataBlock dataBlockIn)
    {
        if (componentDirection == dataBlockIn.direction)
        {
            base.executeComponent(dataBlockIn);
            float newPower = dataBlockIn.power * 2f / 3;    // the new one has 2/3 the power of the combined one

            // middle 
            Vector3 newDir = componentDirection;

            DataBlock middleBlock = myGM.poolController.getDataBlock();
            middleBlock.transform.localPosition = transform.position + newDir * positionOffset;
            middleBlock.initDataBlock(newPower, newDir, currentChannel);

            // left 
            newDir = -Vector3.Cross(componentDirection, Vector3.forward);

            // Facing right (1,0), the cross product with +z is (0,-1), so this left block, its
            // negation, heads up (0,1) and the right block heads down.
            DataBlock leftBlock = myGM.poolController.getDataBlock();
            leftBlock.transform.localPosition = transform.position + newDir * positionOffset;
            leftBlock.initDataBlock(newPower, newDir, currentChannel);

            // right
            newDir = Vector3.Cross(componentDirection, Vector3.forward);

            DataBlock rightBlock = myGM.poolController.getDataBlock();
            rightBlock.transform.localPosition = transform.position + newDir * positionOffset;
            rightBlock.initDataBlock(newPower, newDir, currentChannel);
        }

        // The incoming block is always returned to the pool, split or not.
        dataBlockIn.ggBlock();
    }
}
