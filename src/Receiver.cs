/*
 * Endpoint that needs a steady supply of data on one channel. Its power drains every physics step;
 * blocks arriving in inDirection add a fifth of their power on the allowed channel or subtract it
 * on any other. Power at 95 or more sets the isReady flag that GM.checkForWin polls, and reaching
 * 0 calls GM.ggReceiver. The sprite fades from the channel colour toward black as power drops.
 */
using UnityEngine;
using System.Collections;

public class Receiver : MonoBehaviour
{
    public float maxPower = 100f;

    public int channelAllowed = 0;
    public float powerLossPerSecond = 4f;
    public float initialPower = 50f;
    public Vector3 inDirection = Vector2.right;
    public int indexToInit = 0;
    public bool isReady = false;
    public ParticleSystem ggParticle;
    public ParticleSystem readyParticle;

    private GM myGM;
    private SpriteRenderer mySprite;
    private Color32 originalColor;
    private Color32 ggColor;
    private float currentPower = 80;  // usefull for testings

    // Start is called before the first frame update
    void Start()
    {
        myGM = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>();
        mySprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        originalColor = myGM.dataColors[channelAllowed];
        mySprite.color = originalColor;
        ggColor = Color.black;
        updateDirection();
        StartCoroutine(lateStart());

        ParticleSystem.MainModule main = readyParticle.main;
        main.startColor = (Color)originalColor;
        ggParticle.Stop();
        readyParticle.Stop();
    }

    private IEnumerator lateStart()
    {
        // With fadeTime 1.2 the wait is 0.96 s; the receiver then jumps to slot indexToInit of the
        // slot panel and its power is reset, so any drain before that is discarded.
        yield return new WaitForSeconds(myGM.fadeTime * 0.8f);
        transform.position = myGM.slotPanel.GetChild(indexToInit).position;
        currentPower = initialPower;

    }

    private void updateDirection()
    {
        if (inDirection.x == 1)
        {
            // euler to 0 == identity rotation
            transform.rotation = Quaternion.identity;
        }
        else if (inDirection.x == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 180);
        }
        else if (inDirection.y == 1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 90);
        }
        else if (inDirection.y == -1)
        {
            transform.rotation = Quaternion.Euler(Vector3.forward * 270);
        }
    }

    void FixedUpdate()
    {
        currentPower -= powerLossPerSecond * Time.deltaTime;
        // Power is floored at 0 so the colour lerp and the thresholds never see negatives.
        currentPower = Mathf.Max(currentPower, 0);

        // could've been better but it does the trick
        // i basically the only thing that's changing is the ready and the particles effect
        // maybe i should hovethe particles to a new class to controll the effects, no time to
        // beautify this code though
        if (currentPower >= 95)
        {
            // Branches are checked top to bottom: 90 keeps the ready particle without isReady, 20
            // starts the warning particle, and 0 calls ggReceiver on every step it stays there,
            // which GM ignores after the first.
            isReady = true;
            setParticle(readyParticle, true);
        }
        else if (currentPower >= 80)
        {
            isReady = false;
            setParticle(readyParticle, true);
        }
        else if (currentPower <= 0)
        {
            isReady = false;
            myGM.ggReceiver();
        }
        else if (currentPower <= 25)
        {
            isReady = false;
            setParticle(ggParticle, true);
        }
        else
        {
            isReady = false;
            setParticle(ggParticle, false);
            setParticle(readyParticle, false);
        }

        // At power 50 of 100 the colour sits halfway between black and the channel colour.
        mySprite.color = Color32.Lerp(ggColor, originalColor, currentPower/maxPower);
    }

    private void setParticle(ParticleSystem myPart, bool active)
    {
        // Starting an already playing system is skipped so Play isn't restarted every step.
        if(active && myPart.isPlaying)
            return;

        if (active)
        {
            myPart.Play();
        }
        else if (!active)
        {
            myPart.Stop();
        }
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.CompareTag("DataBlock"))
        {
            DataBlock dataBlockIn = collision.GetComponent<DataBlock>();
            receiveData(dataBlockIn);
        }
    }

    private void receiveData(DataBlock dataBlockIn)
    {
        // Blocks from other directions give nothing but are still returned to the pool.
        if (inDirection == dataBlockIn.direction)
        {
            if (dataBlockIn.channel == channelAllowed)
            {
                // A full 100-power block adds 20, capped at maxPower; a wrong-channel one removes
                // 20, with the floor applied on the next physics step.
                currentPower += dataBlockIn.power / 5f;
                currentPower = Mathf.Min(currentPower, maxPower);
            }
            else
            {
                currentPower -= dataBlockIn.power / 5f;
            }
        }
        dataBlockIn.ggBlock();
    }
}
