/*
 * Drives drag-and-drop placement of components on the board and the options panel for a selected
 * one. Update runs only while GM.canClick is true: right click opens options or cancels a drag,
 * and left clicks go through selectWithClickLogic, which picks an existing component, follows the
 * mouse and finishes the drag. UI callbacks (onStartDrag, highlightSlotOn/Off) start a drag of a
 * new element and mark a free slot; onEndDrag either moves the dragged object or instantiates a
 * prefab there. isDragging, draggingNewEl and slotHighlighted are shared flags that cancelDrag
 * resets together.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragController : MonoBehaviour
{
    public SpriteRenderer   currentElement;
    public GameObject       currentGO;
    public Color32          slotBaseColor;
    public Color32          slotHighlightColor;
    public float            scaleFactor = 1.4f;
    public Sprite[]         shadowImages;
    public GameObject[]     componentsPrefabs;
    public Text             titleText;
    public Text             descriptionText;
    public GameObject       buttonsPanel;

    public AudioClip pickAudio;
    public AudioClip cancelDragAudio;
    public AudioClip placeAudio;
    private AudioSource myAudio;

    private DataComponent   selectedComponentForOptions;
    private RectTransform   highLightedSlot;
    private GM              myGM;
    private Camera          myCam;
    private Vector3         highlightedSlotPosition;
    private float           sphereRad = 0.3f;
    private float           alplhaVal = 150f;
    private int             currentElementID;
    private bool            draggingNewEl = false;
    private bool            isDragging    = false;
    private bool            slotHighlighted = false;

    // Start is called before the first frame update
    void Start()
    {
        myGM = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>();
        myCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        myAudio = GetComponent<AudioSource>();
        closeOptions();
    }

    void Update()
    {
        if (!myGM.canClick)
            return;

        // Options open only when not dragging; the same right click during a drag falls through to
        // the cancel check below instead.
        if (!isDragging && Input.GetMouseButtonDown(1))
        {
            selectOptions();
        }

        selectWithClickLogic();

        if (isDragging && Input.GetMouseButtonDown(1))
        {
            myAudio.PlayOneShot(cancelDragAudio, 0.4f);
            cancelDrag();
        }
    }

    private void selectOptions()
    {
        RaycastHit hit;
        Ray cameraToMouse = myCam.ScreenPointToRay(Input.mousePosition);

        // it's on layer 8 and 0 if it's empty (dont have a component on)
        if (Physics.SphereCast(cameraToMouse, sphereRad, out hit, 20, 1 << 8))
        {
            // Layer 8 hits tagged NotComponent open no options; the cast uses a 0.3 radius and a
            // 20 unit range.
            if (hit.transform.CompareTag("NotComponent"))
                return;

            selectedComponentForOptions = hit.transform.GetComponent<DataComponent>();
            updateOptions();
        }
    }

    private void updateOptions()
    {
        buttonsPanel.SetActive(true);
        titleText.text = selectedComponentForOptions.title;
        descriptionText.text = selectedComponentForOptions.description;
    }

    private void closeOptions()
    {
        buttonsPanel.SetActive(false);
        // Clearing the selection means turnComponent and sellComponent need a component selected
        // again through selectOptions before they are called.
        selectedComponentForOptions = null;
        // just returning it to default text
        titleText.text = "Component Name";
        descriptionText.text = "Description";
    }

    // handles the completion drag when the user select an element, then an empty slot to place it 
    private void selectWithClickLogic()
    {
        // A new pick starts only when no drag, new-element drag or slot highlight is active;
        // otherwise the held and released mouse states move and finish the current drag.
        if (!somethingHigh() && Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray cameraToMouse = myCam.ScreenPointToRay(Input.mousePosition);

            // first click
            // it's on layer 8 and 0 if it's empty (dont have a component on)
            if (Physics.SphereCast(cameraToMouse, sphereRad, out hit, 20, 1 << 8))
            {
                if (hit.transform.CompareTag("NotComponent"))
                    return;

                currentGO = hit.transform.gameObject;
                DataComponent dataComponent = hit.transform.GetComponent<DataComponent>();

                int switcherForIndex = 0;
                // Elements 4 and up are switchers, whose drag ID adds their channel: a switcher
                // with elementID 4 on channel 2 drags as 6, which generalStartDrag maps back to
                // shadow sprite 4 and colour dataColors[2].
                if (dataComponent.elementID >= 4)
                {
                    SwitcherComponent switchClass = hit.transform.GetComponent<SwitcherComponent>();
                    switcherForIndex = switchClass.switcherChannel;
                }

                closeOptions();
                generalStartDrag(dataComponent.elementID + switcherForIndex);
                // The ghost copies the picked object's rotation after generalStartDrag has reset
                // it to identity.
                currentElement.transform.rotation = hit.transform.rotation;
            }
        }
        else if (isDragging && Input.GetMouseButton(0))
        {
            onDragEvent();
        }
        else if (isDragging && Input.GetMouseButtonUp(0))
        {
            onEndDrag();
        }
    }

    private bool somethingHigh()
    {
        return (isDragging || draggingNewEl || slotHighlighted);
    }

    public void cancelDrag()
    {
        isDragging      = false;
        draggingNewEl   = false;
        slotHighlighted = false;
        currentGO       = null;
        currentElement.gameObject.SetActive(false);
        closeOptions();

        if (highLightedSlot != null)
        {
            // The slot is restored only if one is still stored; highlightSlotOff clears the
            // reference when the pointer leaves a slot.
            highLightedSlot.GetComponent<Image>().color = slotBaseColor;
            highLightedSlot.localScale = Vector3.one;
        }
    }

    public void highlightOn(RectTransform myRect)
    {
        // Plain hover scaling is skipped during a drag, when highlightSlotOn handles slot scaling
        // instead.
        if (isDragging)
            return;

        myRect.localScale = Vector3.one * scaleFactor;
    }

    public void highlightOff(RectTransform myRect)
    {
        myRect.localScale = Vector3.one;
    }

    public void onStartDrag(int element)
    {
        // GM clears canClick after a win or game over, which blocks new drags started from the UI.
        if (!myGM.canClick)
            return;

        draggingNewEl = true;
        generalStartDrag(element);
    }

    private void generalStartDrag(int element)
    {
        myAudio.PlayOneShot(pickAudio);
        isDragging = true;
        currentElementID = element;

        // IDs 0 to 3 use their own shadow sprite in the slot base colour; higher IDs share sprite
        // 4 tinted by channel. Alpha is 150/255, about 0.59, so the ghost is translucent.
        if (element < 4)
        {
            currentElement.sprite = shadowImages[element];
            Color tempColour = slotBaseColor;
            tempColour.a = alplhaVal / 255;
            currentElement.color = tempColour;
        }
        else
        {
            currentElement.sprite = shadowImages[4];
            Color tempColour = myGM.dataColors[element - 4];
            tempColour.a = alplhaVal / 255;
            currentElement.color = tempColour;
        }

        Vector3 mouseToWorldPos = myCam.ScreenToWorldPoint(Input.mousePosition);
        // The world position's z is forced to 0 so the ghost stays on the z = 0 plane.
        mouseToWorldPos.z = 0;
        currentElement.transform.position = mouseToWorldPos;
        currentElement.transform.rotation = Quaternion.identity;
        currentElement.gameObject.SetActive(true);
    }

    public void onDragEvent()
    {
        Vector3 mouseToWorldPos = myCam.ScreenToWorldPoint(Input.mousePosition);
        mouseToWorldPos.z = 0;
        currentElement.transform.position = mouseToWorldPos;
    }

    public void onEndDrag()
    {
        // Options are reopened only after a successful placement, and only after cancelDrag has
        // cleared the flags, because cancelDrag itself calls closeOptions.
        bool selectOptionsAfter = false;
        if (slotHighlighted)
        {
            myAudio.PlayOneShot(placeAudio);
            selectOptionsAfter = true;

            // An existing component is only moved; its rotation and channel stay as they were.
            if (!draggingNewEl)
            {
                // move gameObject to new on if the object was dragged
                currentGO.transform.position = highlightedSlotPosition;
            }
            else
            {
                // instantiate new element if it's being placed
                GameObject aux;
                if (currentElementID < 4)
                {
                    aux = Instantiate(componentsPrefabs[currentElementID], highlightedSlotPosition, Quaternion.identity);
                }
                else
                {
                    // Switchers share prefab 4 and get their channel from the ID, so ID 6 gives
                    // switcherChannel 2.
                    aux = Instantiate(componentsPrefabs[4], highlightedSlotPosition, Quaternion.identity);
                    SwitcherComponent switchClass = aux.GetComponent<SwitcherComponent>();
                    switchClass.switcherChannel = currentElementID - 4;
                }
            }
        }

        cancelDrag();

        if (selectOptionsAfter)
        {
            // selectOptions casts again at the mouse position to select whatever component sits
            // under the cursor.
            selectOptions();
        }
    }

    // when dragging, if you're ontop of something, it block the colider
    // the component SpawnSlotTrigger is in upSlot, down, left and right
    // if the player drags over those childs, it highlights them as a potentialy spawn slots 
    public void highlightSlotOn(RectTransform myRect)
    {
        // Slots react only while something is being dragged.
        if (!isDragging)
            return;

        // same cast as when selecting a component
        RaycastHit hit;
        // A slot counts as free only when the same sphere cast finds no component on layer 8 under
        // the mouse; occupied slots stay unhighlighted.
        Ray cameraToMouse = myCam.ScreenPointToRay(Input.mousePosition);
        // the slot is free if no component on layer 8 is under the mouse
        if (!Physics.SphereCast(cameraToMouse, sphereRad, out hit, 20, 1 << 8))
        {
            slotHighlighted = true;
            highLightedSlot = myRect;
            // The slot's position is kept for onEndDrag, which moves or instantiates the component
            // there.
            highlightedSlotPosition = myRect.transform.position;
            myRect.localScale = Vector3.one * scaleFactor;
            myRect.GetComponent<Image>().color = slotHighlightColor;
        }
    }

    public void highlightSlotOff(RectTransform myRect)
    {
        myRect.localScale = Vector3.one;
        myRect.GetComponent<Image>().color = slotBaseColor;
        slotHighlighted = false;
        highLightedSlot = null;
    }

    public void turnComponent(bool turnRight)
    {
        // maybe definitly a better way of doing this
        int multiplier = turnRight ? 1 : -1;
        // Crossing the direction with +z turns it a quarter clockwise: right (1,0) gives (0,-1),
        // down; the -1 multiplier turns it to (0,1) instead.
        selectedComponentForOptions.updateDirection(multiplier * Vector3.Cross(selectedComponentForOptions.componentDirection, Vector3.forward));
    }

    public void sellComponent()
    {
        // kinda boring, could've been way simpler
        Destroy(selectedComponentForOptions.gameObject);
        // Closing the options also drops the reference to the destroyed component.
        closeOptions();
    }
}
