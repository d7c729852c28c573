/*
 * Base behaviour for placeable components that react to data blocks entering their trigger.
 * globalStart caches the GM and the first child's sprite, then applies the facing direction;
 * subclasses hide Start and call globalStart themselves. They override executeComponent, usually
 * calling the base first so the component adopts the incoming block's channel colour.
 */
using UnityEngine;

public class DataComponent : MonoBehaviour
{
    public int elementID;
    public string title;
    public string description;

    protected GM            myGM;
    protected SpriteRenderer mySprite;
    protected int currentChannel = 0;
    public Vector3 componentDirection = Vector3.forward;
    public float positionOffset = 0.7f; // offset to simulate the spawn behind the GO

    public float cost = 10f;

    void Start()
    {
        globalStart();
    }

    public virtual void globalStart()
    {
        myGM = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>();
        mySprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        // it asummes the structure Component > Element + Label
        updateDirection(componentDirection);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only colliders tagged DataBlock reach executeComponent; others are ignored.
        if (collision.CompareTag("DataBlock"))
        {
            DataBlock dataBlockIn = collision.GetComponent<DataBlock>();
            executeComponent(dataBlockIn);
        }
    }

    protected void updateColor()
    {
        mySprite.color = myGM.dataColors[currentChannel];
    }

    public void updateDirection(Vector2 newDirection)
    {
        componentDirection = newDirection;
        // Only exact axis-aligned unit vectors match these checks, tested x before y; any other
        // vector leaves the rotation as it was.
        if (componentDirection.x == 1)
        {
            // euler to 0 == identity rotation
            transform.rotation = Quaternion.identity;
        }
        else if (componentDirection.x == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 180);
        }
        else if (componentDirection.y == 1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 90);
        }
        else if (componentDirection.y == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 270);
        }
    }

    public virtual void executeComponent(DataBlock dataBlockIn)
    {
        // The component takes the channel of the last block it processed and repaints itself in
        // that channel's colour from GM.dataColors.
        currentChannel = dataBlockIn.channel;    
        updateColor();
    }
}
