/*
 * Keeps one MusicController alive across scene loads: the first to wake registers itself as
 * Instance, and any later copy destroys its own GameObject.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    private static MusicController _instance;

    public static MusicController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            // Removes the duplicate's whole GameObject, not just this component, so Instance keeps
            // pointing at the first copy.
            Destroy(gameObject);
            return;
        }

        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
