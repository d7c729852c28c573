// The host program: does the engine's part for the game's scripts. It builds the menu and the two levels in code,
// runs the frames, and hands the typed pointer to the UI as the engine's event system would.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Replays the engine's frame loop from text commands. The pointer state lives in statics, so Start
/// must clear it before each run.
/// </summary>
public static class Program
{
    static UiElement hovered, pressed;

    public static void Main()
    {
        Start();
        // Runs one command per input line until end of input.
        for (string line; (line = Console.ReadLine()) != null;)
            Command(line);
    }

    /// <summary>Starts afresh at the menu.</summary>
    public static void Start()
    {
        // Makes float.TryParse and the "0.##" formats in Look use '.' on every machine, so "wait
        // 0.5" and the printed lines never depend on the locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Start can run again in the same process, so hover and press state from the last run must
        // not carry over.
        hovered = pressed = null;
        // List order gives the build index: Menu 0, Level 1 is 1, Level 2 is 2. The last argument
        // is the one channel each level's receiver accepts.
        Engine.Reset(("Menu", Menu),
            ("Level 1", () => Level("Level 1", "'keep it fed'", 0)),
            ("Level 2", () => Level("Level 2", "'not every colour is welcome'", 1)));
    }

    public static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // left is 0 and right is 1. Any other word, or a wrong word count, gives -1, so press and
        // release fail their guards and print the usage.
        int button = w.Length == 2 ? Array.IndexOf(new[] { "left", "right" }, w[1]) : -1;
        float x = 0, y = 0;
        switch (w.Length > 0 ? w[0] : "")
        {
            case "wait" when w.Length == 2 && float.TryParse(w[1], out x):
                // Runs round(S / step) frames. A value under half a step runs none, and Math.Round
                // sends exact halves to the even count.
                for (int i = 0; i < Math.Round(x / Engine.step); i++)
                    Frame();
                break;
            case "mouse" when w.Length == 3 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y):
                Input.mousePosition = new Vector3(x, y, 0);
                Frame();
                break;
            case "press" when button >= 0:
                Input.SetButton(button, true);
                Frame(() =>
                {
                    // Only the left button can press an element. A right press clears it, so a
                    // later left release clicks nothing.
                    pressed = button == 0 ? hovered : null;
                    // Only palette buttons (id 0 and up) start a drag. Slots and plain buttons
                    // keep id -1.
                    if (pressed != null && pressed.id >= 0)
                        pressed.drag.onStartDrag(pressed.id);
                });
                break;
            case "release" when button >= 0:
                Input.SetButton(button, false);
                Frame(() =>
                {
                    // A click needs the left release over the same element the press hit.
                    if (button == 0 && pressed != null && pressed == hovered)
                        pressed.click?.Invoke();
                    pressed = null;
                });
                break;
            case "look" when w.Length == 1:
                Look();
                break;
            default:
                Console.WriteLine("commands: wait S | mouse X Y | press left|right | release left|right | look");
                break;
        }
    }

    /// <summary>Hands on the pointer, then runs one frame.</summary>
    static void Frame(Action buttons = null)
    {
        UiElement now = null;
        foreach (GameObject g in Engine.Live())
        {
            UiElement u = g.GetComponent<UiElement>();
            // The hit test ignores z. If two elements both cover the pointer, the later one in
            // Live() wins.
            Vector3 d = g.transform.position - Input.mousePosition;
            if (u != null && Math.Abs(d.x) <= 0.5f && Math.Abs(d.y) <= 0.5f)
                now = u;
        }
        // The element that was hovered gets Hover(false) before the new one gets Hover(true), so a
        // highlight is cleared before another is set.
        if (now != hovered)
        {
            if (hovered != null)
                hovered.Hover(false);
            if (now != null)
                now.Hover(true);
            hovered = now;
        }
        // Runs after the hover update, so a press takes the element that is under the pointer now.
        buttons?.Invoke();
        Engine.Frame();
    }

    static void Look()
    {
        foreach (GameObject g in Engine.Live())
        {
            Transform t = g.transform;
            string line = $"{g.name} ({t.position.x:0.##}, {t.position.y:0.##}) rot {t.rotation.eulerAngles.z:0} scale {t.localScale.x:0.##}";
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            Image image = g.GetComponent<Image>();
            ParticleSystem particles = g.GetComponent<ParticleSystem>();
            Text text = g.GetComponent<Text>();
            CanvasGroup group = g.GetComponent<CanvasGroup>();
            if (sprite != null || image != null)
            {
                // If an object has both, the sprite colour is printed.
                Color32 c = sprite != null ? sprite.color : image.color;
                line += $" colour #{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
            }
            if (particles != null && particles.isPlaying)
                line += " particles";
            if (text != null)
                line += $" \"{text.text}\"";
            if (group != null)
                line += $" alpha {group.alpha:0.##}";
            Console.WriteLine(line);
        }
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool rect = false)
    {
        // UiElement.Hover casts its transform to RectTransform, so every UI element must be made
        // with rect true or that cast throws.
        var g = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // The parent is set first, so the position is relative to it.
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static void Music()
    {
        GameObject music = Make("Music");
        music.AddComponent<AudioController>();
        music.AddComponent<AudioSource>();
    }

    static UiElement Button(string name, float x, float y, Transform parent, Action click)
    {
        UiElement button = Make(name, parent, x, y, true).AddComponent<UiElement>();
        button.gameObject.AddComponent<Image>();
        button.click = click;
        return button;
    }

    static void Menu()
    {
        Music();
        MenuGM menu = Make("MenuGM").AddComponent<MenuGM>();
        // The level builds its own Music as well. PlayStartsLevelOneKeepingOneMusic expects a
        // single AudioController after the load.
        Button("Play", 0, 0, null, menu.goToGame);
    }

    /// <summary>Layer 8, a collider of radius 0.5 and child 0 with the sprite: a sender, receiver or part.</summary>
    static GameObject Body(string name, Transform parent, float x, float y)
    {
        GameObject g = Make(name, parent, x, y);
        g.layer = 8;
        g.AddComponent<Collider>().radius = 0.5f;
        // The sprite must stay child 0. The receiver adds its particle children after it, and the
        // tests read GetChild(0) for the colour.
        Make("Sprite", g.transform).AddComponent<SpriteRenderer>();
        return g;
    }

    static T Part<T>(int id, string title, string description) where T : DataComponent, new()
    {
        T part = Engine.Prefab(Body(title, null, 0, 0)).AddComponent<T>();
        part.elementID = id;
        part.title = title;
        part.description = description;
        part.componentDirection = Vector3.right;
        return part;
    }

    static void Level(string title, string quote, int channel)
    {
        GameObject cam = Make("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);

        GameObject gmObject = Make("GM");
        // Tests and scripts look the GM up by this tag.
        gmObject.tag = "GM";
        gmObject.AddComponent<AudioSource>();
        GM gm = gmObject.AddComponent<GM>();
        // Indexed by channel: 0 red, 1 green, 2 blue.
        gm.dataColors = new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255) };
        gm.originaLvlTitle = title;
        gm.originalLvlQuote = quote;
        GameObject intro = Make("Intro");
        gm.introPanel = intro.AddComponent<CanvasGroup>();
        gm.tilteText = Make("Title", intro.transform).AddComponent<Text>();
        gm.quoteText = Make("Quote", intro.transform).AddComponent<Text>();
        GameObject blink = Make("Blink");
        // Stays hidden until a win. FedReceiverWinsAndLoadsNextLevel checks it comes on.
        blink.SetActive(false);
        gm.blinkPanel = blink.AddComponent<Image>();

        GameObject receiverObject = Body("Receiver", gmObject.transform, 14, -4);
        receiverObject.tag = "NotComponent";
        Receiver receiver = receiverObject.AddComponent<Receiver>();
        receiver.ggParticle = Make("gg", receiverObject.transform).AddComponent<ParticleSystem>();
        receiver.readyParticle = Make("ready", receiverObject.transform).AddComponent<ParticleSystem>();
        // A slot index in the grid: 59 lies at (59 % 13, -(59 / 13)) = (7, -4), where the level
        // start moves the receiver.
        receiver.indexToInit = 59;
        // The receiver takes pulses moving down.
        receiver.inDirection = new Vector3(0, -1, 0);
        receiver.initialPower = 50;
        receiver.channelAllowed = channel;

        GameObject senderObject = Body("Sender", null, -2, -2);
        senderObject.tag = "NotComponent";
        senderObject.AddComponent<AudioSource>();
        Sender sender = senderObject.AddComponent<Sender>();
        // Slot 27 is (1, -2).
        sender.indexToInit = 27;
        sender.direction = Vector2.right;
        sender.channel = 0;
        sender.spawnAudio = new AudioClip();
        gm.gameOverAudio = gm.winAudio = new AudioClip();

        GameObject dragObject = Make("DragController");
        dragObject.AddComponent<AudioSource>();
        DragController drag = dragObject.AddComponent<DragController>();
        GameObject shadow = Make("Shadow");
        shadow.SetActive(false);
        drag.currentElement = shadow.AddComponent<SpriteRenderer>();
        drag.slotBaseColor = new Color32(128, 128, 128, 255);
        drag.slotHighlightColor = new Color32(255, 255, 0, 255);
        drag.pickAudio = drag.cancelDragAudio = drag.placeAudio = new AudioClip();
        drag.shadowImages = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        // Made before the array so turnRight can be set. Array position matches elementID 0 to 4.
        TurnComponent turnLeft = Part<TurnComponent>(1, "Turn left", "Turns a pulse 90 degrees to the left.");
        turnLeft.turnRight = false;
        drag.componentsPrefabs = new[]
        {
            Part<TurnComponent>(0, "Turn right", "Turns a pulse 90 degrees to the right.").gameObject,
            turnLeft.gameObject,
            Part<SplitterComponent>(2, "Splitter", "Splits a pulse in three at two thirds of its power.").gameObject,
            Part<AmplifierComponent>(3, "Amplifier", "Adds 50 to a pulse's power, up to 100.").gameObject,
            Part<SwitcherComponent>(4, "Switcher", "Sends a pulse on in its own colour at two thirds of its power.").gameObject,
        };
        drag.titleText = Make("Component Title").AddComponent<Text>();
        drag.descriptionText = Make("Component Description").AddComponent<Text>();
        drag.buttonsPanel = Make("Buttons");
        Button("Turn left", 9, -10, drag.buttonsPanel.transform, () => drag.turnComponent(false));
        Button("Turn right", 10, -10, drag.buttonsPanel.transform, () => drag.turnComponent(true));
        Button("Sell", 11, -10, drag.buttonsPanel.transform, drag.sellComponent);
        // Seven buttons for five prefabs. The tests place a Switcher from ids 5 and 6 with
        // channels 1 and 2. Button k sits at (k, -9).
        for (int id = 0; id < 7; id++)
        {
            UiElement palette = Button("Palette " + id, id, -9, null, null);
            palette.drag = drag;
            palette.id = id;
        }

        GameObject slot = Engine.Prefab(Make("Slot", null, 0, 0, true));
        slot.AddComponent<Image>().color = drag.slotBaseColor;
        // Keeps the default id -1, which makes it a slot.
        slot.AddComponent<UiElement>().drag = drag;
        GameObject slots = Make("Slots");
        slots.AddComponent<SlotSpawner>().slot = slot;
        // Lays out only the children that exist when its Awake runs.
        slots.AddComponent<GridLayout>();
        gm.slotPanel = slots.transform;

        GameObject pulse = Engine.Prefab(Make("Pulse"));
        pulse.tag = "DataBlock";
        pulse.AddComponent<Rigidbody>();
        // A small radius, so a pulse has to come close to hit a body of radius 0.5.
        pulse.AddComponent<Collider>().radius = 0.1f;
        DataBlock block = pulse.AddComponent<DataBlock>();
        GameObject look = Make("Block", pulse.transform);
        block.myBlock = look.transform;
        block.mySprite = look.AddComponent<SpriteRenderer>();
        block.myParticle = look.AddComponent<ParticleSystem>();
        gm.poolController = Make("Pool").AddComponent<PoolController>();
        gm.poolController.dataBlock = pulse;

        Music();
    }
}

/// <summary>
/// A UI element as the event system sees it: it covers the unit square around its position. A slot (id -1) or
/// palette button (id 0 to 6) tells the DragController of the pointer; a button runs its click.
/// </summary>
public class UiElement : Component
{
    public DragController drag;
    public int id = -1;
    public Action click;

    public void Hover(bool on)
    {
        // Plain buttons have no DragController and show nothing on hover.
        if (drag == null)
            return;
        var rect = (RectTransform)transform;
        // Slots use the slot highlight; palette buttons use the plain one.
        if (id < 0 && on)
            drag.highlightSlotOn(rect);
        else if (id < 0)
            drag.highlightSlotOff(rect);
        else if (on)
            drag.highlightOn(rect);
        else
            drag.highlightOff(rect);
    }
}

/// <summary>Lays out the slots as the panel's grid layout would: 13 to a row, one unit apart.</summary>
public class GridLayout : MonoBehaviour
{
    void Awake()
    {
        // Index i goes to (i % 13, -(i / 13)). For example, 14 lands at (1, -1), and rows run
        // downward.
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).localPosition = new Vector3(i % 13, -(i / 13), 0);
    }
}
