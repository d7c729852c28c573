/*
 * Keeps one instance alive across scene loads; any later copy destroys its own game object on
 * start.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    static AudioController instance = null;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
