/*
 * Runs a level's flow: shows the level title panel and fades it out, polls the receivers for a
 * win, and handles game over. Start launches the fade and checkForWin; nextLevel and ggReceiver
 * each set a one-shot flag and clear canClick, which DragController reads to stop input. A win
 * blinks an overlay and loads the next scene by build index, while a game over shows a message,
 * shakes the camera and reloads the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GM : MonoBehaviour
{
    public string originaLvlTitle;
    public string originalLvlQuote;
    public Transform slotPanel;
    public AudioClip gameOverAudio;
    public AudioClip winAudio;
    public PoolController poolController;
    public CanvasGroup introPanel;
    public Text tilteText;
    public Text quoteText;
    public Color32[] dataColors;
    public Image blinkPanel;

    public float fadeTime = 1.2f;
    public float shakeAmount = 0.3f;
    public float shakeTime = 0.4f;

    private Transform myCam;
    private AudioSource myAudio;
    private bool isGameOver = false;
    private bool isWin = false;
    [HideInInspector]
    public bool canClick = true;

    void Awake()
    {
        updateLvlText(originaLvlTitle, originalLvlQuote);
        // The panel begins fully opaque so the title covers the board until fadeOutTextPanel runs.
        introPanel.alpha = 1;
    }

    // Start is called before the first frame update
    void Start()
    {
        myCam           = GameObject.FindGameObjectWithTag("MainCamera").transform;
        myAudio         = GetComponent<AudioSource>();
        isGameOver      = false;
        isWin           = false;


        StartCoroutine(fadeOutTextPanel());
        StartCoroutine(checkForWin());
    }

    private void updateLvlText(string title, string quote)
    {
        tilteText.text = title;
        quoteText.text = quote;
    }

    private IEnumerator fadeOutTextPanel()
    {
        yield return new WaitForSeconds(1f);

        // The fade moves in 0.05 s steps; with fadeTime 1.2 that is 24 steps, and the final
        // assignment pins alpha to exactly 0.
        float dt = 0.05f;
        float auxTime = 0f;

        while (auxTime < fadeTime)
        {
            auxTime += dt;

            introPanel.alpha = Mathf.Lerp(1f, 0f, auxTime / fadeTime);
            yield return new WaitForSeconds(dt);
        }

        introPanel.alpha = 0;
    }

    private IEnumerator fadeInTextPanel()
    {
        float dt = 0.05f;
        float auxTime = 0f;

        while (auxTime < fadeTime)
        {
            auxTime += dt;

            introPanel.alpha = Mathf.Lerp(0f, 1f, auxTime / fadeTime);
            yield return new WaitForSeconds(dt);
        }

        introPanel.alpha = 1;

        // After the panel is fully shown, a further 1.2 s passes before the current scene reloads.
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private IEnumerator checkForWin()
    {
        while (!isGameOver && !isWin)
        {
            bool allAreReady = true;
            yield return new WaitForSeconds(0.5f);

            // there is realy no cleaner way?
            foreach(Transform recChild in transform)
            {
                // Every direct child of the GM is expected to carry a Receiver; the level is won
                // only when all report isReady at the same 0.5 s check.
                if (!recChild.GetComponent<Receiver>().isReady)
                {
                    allAreReady = false;
                    break;
                }
            }

            if (allAreReady)
            {
                // nextLevel sets isWin, which ends this loop after the current pass.
                nextLevel();
            }
        }
    }

    private void nextLevel()
    {
        if (isWin)
            return;

        print("NExt Levl Receiver");
        isWin = true;
        canClick = false;

        StartCoroutine(blink());

        myAudio.PlayOneShot(winAudio);
    }

    private IEnumerator blink()
    {
        // The image is made transparent instantly before activation, then fades to half alpha over
        // 0.5 s and back over 0.5 s.
        blinkPanel.CrossFadeAlpha(0f, 0f, false);
        blinkPanel.gameObject.SetActive(true);
        blinkPanel.CrossFadeAlpha(0.5f, 0.5f, false);
        yield return new WaitForSeconds(0.5f);
        blinkPanel.CrossFadeAlpha(0f, 0.5f, false);
        yield return new WaitForSeconds(2f);
        blinkPanel.gameObject.SetActive(false);

        // The waits total 2.5 s from the start of the blink before the next build index loads.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void ggReceiver()
    {
        // Repeated calls from receivers sitting at zero power are ignored once the game is over.
        if (isGameOver)
            return;

        isGameOver = true;
        canClick = false;

        updateLvlText("GG", "'this game is ez'");
        StartCoroutine(fadeInTextPanel());

        StartCoroutine(shakeScreen());
        myAudio.PlayOneShot(gameOverAudio);
    }

    private IEnumerator shakeScreen()
    {
        float auxTime = 0f;
        float dt = 0.05f;
        Vector3 originalPos = myCam.transform.position;
        while (auxTime < shakeTime)
        {
            // Each 0.05 s step offsets the camera by a random point within shakeAmount; with
            // shakeTime 0.4 that is 8 steps, then the saved position is restored.
            Vector2 randomOffset = Random.insideUnitCircle * shakeAmount;
            myCam.transform.position = originalPos + new Vector3(randomOffset.x, randomOffset.y, 0f);
            
            auxTime += dt;
            yield return new WaitForSeconds(dt);
        }
        myCam.transform.position = originalPos;
        
    }
}
