using UnityEngine;

public class TurnComponent : DataComponent
{
    // spent alot of time to took to make it a concept similar to unity's colider
    // but it was probably exagerated since it's 1 turn per map, not worth it
    public bool turnRight = true;

    // Start is called before the first frame update
    new void Start()
    {
        globalStart(); 
    }

    /// <summary>
    /// Turns an aligned block 90 degrees keeping its full power.
    /// </summary>
    public override void executeComponent(DataBlock dataBlockIn)
    {
        if (componentDirection == dataBlockIn.direction)
        {
            base.executeComponent(dataBlockIn);
            // For direction (1,0) this gives (0,-1); turnRight false negates it to (0,1).
            Vector3 newDir = Vector3.Cross(componentDirection, Vector3.forward);
            newDir = turnRight ? newDir : -newDir;

            DataBlock myBlock = myGM.poolController.getDataBlock();
            myBlock.transform.localPosition = transform.position + newDir * positionOffset;
            myBlock.initDataBlock(dataBlockIn.power, newDir, currentChannel);
        }

        dataBlockIn.ggBlock();
    }
}
