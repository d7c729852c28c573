using UnityEngine;

/// <summary>
/// Pooled pulse that moves at constant velocity and loses power over time, shrinking as it does.
/// </summary>
public class DataBlock : MonoBehaviour
{
    private const float maxPower        = 100f;
    private const float lifeTime        = 3f;
    private const float minSizeFactor   = 0.2f; // the data will start at this factor of the complete power

    public Transform        myBlock;
    public SpriteRenderer   mySprite;
    public ParticleSystem   myParticle;
    private GM              myGM;
    private bool            hasStarted = false;
    private Vector3         initialBlockScale;
    private Rigidbody       myBody;
    
    public float  power = maxPower;
    public float  powerLossAmplifier = 1f;
    public float  speed = 5f;
    public Vector3 direction = Vector3.right;
    public int    channel = 0;
    
    private Color32 myColor = Color.white;
    /// <summary>
    /// With lifeTime 3 this is about 33.3 power per second, so a full 100 block drops to the 10
    /// cutoff in about 2.7 seconds.
    /// </summary>
    private float powerLossPerSecond    = maxPower * (1f / lifeTime);
    private float powerShrinkFactor     = 125f;
    // != to 100 since a factor 0.2 is added and min size would be lifeTime * 1.2

    void Awake()
    {
        myGM = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>();
        initialBlockScale = mySprite.transform.localScale;
    }

    // Start is called before the first frame update
    void Start()
    {
        // only executed when spawning the object of the scene and not from the pool
        // basically, testing
        if (!hasStarted)
        {
            gameObject.SetActive(false);
            initDataBlock(maxPower, Vector3.right, 0);
        }
    }

    void FixedUpdate()
    {
        power -= (powerLossPerSecond * powerLossAmplifier) * Time.fixedDeltaTime;

        // Scale runs from 0.2 + 100/125 = 1.0 at full power down to 0.2 + 10/125 = 0.28 at the
        // cutoff.
        myBlock.localScale = initialBlockScale * (minSizeFactor + power / powerShrinkFactor);

        // Blocks at 10 or less are returned to the pool, so amplified or split blocks below this
        // vanish at once.
        if (power <= 10)
            ggBlock();
    }

    private void udpateDirection()
    {
        myBody.velocity = direction * speed;
    }

    /// <summary>
    /// Must be called after the pool activates the block; it marks it started so Start does not
    /// deactivate it, and channel must index dataColors.
    /// </summary>
    public void initDataBlock(float newPowerVal, Vector2 initialDirection, int colorChannel)
    {
        hasStarted = true;
        myBody = GetComponent<Rigidbody>();
        channel = colorChannel;
        myColor = myGM.dataColors[channel];

        mySprite.color = myColor;
        
        power = newPowerVal;
        myBlock.localScale = initialBlockScale * (minSizeFactor + power / powerShrinkFactor);

        ParticleSystem.MainModule main = myParticle.main;
        main.startColor = (Color)myColor;

        direction = initialDirection;
        udpateDirection();
    }

    /// <summary>
    /// Zeroing power and deactivating is what hands the block back to PoolController.getDataBlock.
    /// </summary>
    public void ggBlock()
    {
        power = 0f;
        gameObject.SetActive(false);
    }
}
