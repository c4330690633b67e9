using UnityEngine;

/// <summary>
/// Anti-cheat flags. All start false; the game raises them through GemHack and the
/// ...IdNotTheSame reports. StopTimer freezes growth and machine timers while set.
/// </summary>
public class FController : MonoBehaviour {

    private static FController _instance;

    /// <summary>
    /// Found or created on first use, because analytics calls can come before this Awake.
    /// </summary>
    public static FController Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<FController>();
                if (_instance == null) {
                    _instance = new GameObject("FController").AddComponent<FController>();
                }
            }
            return _instance;
        }
    }

    public bool StopTimer;

    private bool gemHacker;
    private bool googleMismatch;
    private bool amazonMismatch;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public bool Hacker {
        get { return gemHacker; }
    }

    public bool AnyHacker {
        get { return gemHacker || googleMismatch || amazonMismatch; }
    }

    public void GemHack() {
        gemHacker = true;
    }

    public void GoogleIdNotTheSame() {
        googleMismatch = true;
    }

    public void AmazonIdNotTheSame() {
        amazonMismatch = true;
    }
}
