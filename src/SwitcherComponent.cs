using UnityEngine;

public class SwitcherComponent : DataComponent
{
    public int switcherChannel = 0;
    // Start is called before the first frame update
    new void Start()
    {
        globalStart();
        // inits the component color
        currentChannel = switcherChannel;
        updateColor();
    }

    /// <summary>
    /// Base executeComponent is skipped, so the switcher keeps its own channel and recolours
    /// passing pulses.
    /// </summary>
    public override void executeComponent(DataBlock dataBlockIn)
    {
        if (componentDirection == dataBlockIn.direction)
        {
            // keeps its own channel, only updates the power
            float newPower = dataBlockIn.power * 2f / 3;
            
            DataBlock middleBlock = myGM.poolController.getDataBlock();
            middleBlock.transform.localPosition = transform.position + componentDirection * positionOffset;
            middleBlock.initDataBlock(newPower, componentDirection, currentChannel);
        }

        dataBlockIn.ggBlock();
    }
}
