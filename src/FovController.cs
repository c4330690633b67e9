/*
 * Works out one darkness value from the current floor and time-of-day state and mirrors it onto
 * the overlay sprite's alpha. Floor changes arrive from the map's onFloorChanged event, and time
 * changes from the Day, SunSet, Dusk and Night calls. Each setter recomputes the value through
 * Apply. Light-giving objects are kept alongside in per-floor lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fog of war and daylight. It records the floor, the time of day and the light-giving objects
/// per floor, and derives how dark the view is: caves are always dark, the surface follows the
/// clock. An optional overlay sprite shows that darkness. Every call applies at once.
/// </summary>
public class FovController : MonoBehaviour {

    private static FovController _instance;

    /// <summary>
    /// Lazily finds the scene's instance, or creates one on a new GameObject when none exists.
    /// </summary>
    public static FovController Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<FovController>();
                if (_instance == null) {
                    _instance = new GameObject("FovController").AddComponent<FovController>();
                }
            }
            return _instance;
        }
    }

    [SerializeField]
    private SpriteRenderer overlay;
    [SerializeField]
    private float caveDarkness = 0.9f;

    private int floor;
    private TimeController.TimeState state = TimeController.TimeState.Morning;
    private float darkness;
    private Dictionary<int, List<Objects>> revealers = new Dictionary<int, List<Objects>>();
    /// <summary>
    /// Guards against subscribing twice, since both Start and Init try to subscribe.
    /// </summary>
    private bool subscribed;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    void Start() {
        Subscribe();
    }

    void Subscribe() {
        // If the map does not exist yet at Start, the subscription is tried again on the next
        // Init.
        if (!subscribed && GameController.instance != null && GameController.instance.map != null) {
            subscribed = true;
            GameController.instance.map.onFloorChanged += Map_onFloorChanged;
        }
    }

    void Map_onFloorChanged(Vector2 holePosition, int floor) {
        this.floor = floor;
        Apply(true);
    }

    public void Init(int floor, TimeController.TimeState state) {
        Subscribe();
        this.floor = floor;
        this.state = state;
        Apply(true);
    }

    public void Day(bool instant) {
        state = TimeController.TimeState.Morning;
        Apply(instant);
    }

    public void SunSet(bool instant) {
        state = TimeController.TimeState.Sunset;
        Apply(instant);
    }

    public void Dusk(bool instant) {
        state = TimeController.TimeState.Dusk;
        Apply(instant);
    }

    public void Night(bool instant) {
        state = TimeController.TimeState.NightHour;
        Apply(instant);
    }

    /// <summary>
    /// Returns to the surface in the morning with no revealers, so the overlay ends up hidden.
    /// </summary>
    public void Reset() {
        floor = 0;
        state = TimeController.TimeState.Morning;
        revealers.Clear();
        Apply(true);
    }

    /// <summary>
    /// A list is created for a floor on first use, and registering the same object twice keeps one
    /// entry.
    /// </summary>
    public void RegisterRevealer(Objects obj, int floor) {
        List<Objects> list;
        if (!revealers.TryGetValue(floor, out list)) {
            list = new List<Objects>();
            revealers[floor] = list;
        }
        if (!list.Contains(obj)) {
            list.Add(obj);
        }
    }

    public void RemoveRevealer(Objects obj, int floor) {
        List<Objects> list;
        if (revealers.TryGetValue(floor, out list)) {
            list.Remove(obj);
        }
    }

    /// <summary>
    /// Morning and any state not listed give 0, which hides the overlay.
    /// </summary>
    float StateDarkness(TimeController.TimeState s) {
        switch (s) {
            case TimeController.TimeState.Sunset: return 0.25f;
            case TimeController.TimeState.Dusk: return 0.5f;
            case TimeController.TimeState.NightHour: return 0.75f;
            case TimeController.TimeState.DeepNight: return 0.85f;
        }
        return 0f;
    }

    void Apply(bool instant) {
        // Any floor above 0 uses caveDarkness whatever the clock says. Dusk on floor 0 gives 0.5,
        // while on floor 2 it gives the default 0.9.
        darkness = floor > 0 ? caveDarkness : StateDarkness(state);
        if (overlay != null) {
            Color c = overlay.color;
            c.a = darkness;
            overlay.color = c;
            // Only the alpha changes; the overlay's colour is kept, and the overlay is disabled
            // when fully transparent.
            overlay.enabled = darkness > 0f;
        }
    }

    public float Darkness { get { return darkness; } }
}
