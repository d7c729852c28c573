/*
 * Source that emits a full-power data block of its channel every spawnDt seconds for as long as it
 * lives. Start tints it, rotates it to its direction, randomises its audio pitch and, after the
 * intro fade, snaps it onto slot indexToInit of the GM's slot panel.
 */
using UnityEngine;
using System.Collections;

public class Sender : MonoBehaviour
{
    public Vector2          direction = Vector2.right;
    public int              channel = 0;
    public float            spawnDt = 0.5f;
    public int              indexToInit = 0;
    public AudioClip        spawnAudio;

    private AudioSource     myAudio;
    private GM              myGM;
    private SpriteRenderer  mySPrite;
    
   
    // Start is called before the first frame update
    void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // Each sender gets its own pitch between 0.75 and 1.25, so spawn sounds differ between
        // senders.
        myAudio.pitch = Random.Range(0.75f, 1.25f);
        myGM = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>();
        mySPrite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        mySPrite.color = myGM.dataColors[channel];
        updateDirection();
        StartCoroutine(lateStart());
        StartCoroutine(spawnDataBlocks());

    }

    private IEnumerator lateStart()
    {
        // fadeTime 1.2 gives 0.96 s, the same delay receivers use before taking their slots.
        yield return new WaitForSeconds(myGM.fadeTime * 0.8f);
        transform.position = myGM.slotPanel.GetChild(indexToInit).position;

    }

    private void updateDirection()
    {
        if (direction.x == 1)
        {
            // euler to 0 == identity rotation
            transform.rotation = Quaternion.identity;
        }
        else if (direction.x == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 180);
        }
        else if (direction.y == 1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 90);
        }
        else if (direction.y == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 270);
        }
    }

    private IEnumerator spawnDataBlocks()
    {
        while (true)
        {
            // The first block appears after one interval, not at start.
            yield return new WaitForSeconds(spawnDt);
            spawnBlock();
            myAudio.PlayOneShot(spawnAudio);
        }
    }

    private void spawnBlock()
    {
        DataBlock myBlock = myGM.poolController.getDataBlock();
        // The spawn point is always 0.7 units along world +x from the sender, whatever its
        // direction; the block then moves along direction.
        myBlock.transform.localPosition = transform.position + (Vector3)Vector2.right*0.7f;
        myBlock.initDataBlock(100, direction, channel);
    }
}
