using System;

using UnityEngine;

/// <summary>
/// CrossInputHandler is a custom input manager based on the Unity old Input,
/// implements actions like OnHold, OnDown, OnRelease, DoubleTap and OnTap.
/// </summary>
[AddComponentMenu("Melmera/Tools/Cross Input Handler")]
public class CrossInputHandler : MonoBehaviour
{
    // Internal instance of the Input Manager
    private static CrossInputHandler m_instance;

    /// <summary>Reference to the instance of the Input Handler</summary>
    public static CrossInputHandler instance
    {
        // Falls back to a scene search only while no handler has woken, and can still return null.
        get
        {
            // Check if there's 
            // already an input handler
            if (m_instance == null)
            {
                // Get the instance from scene
                m_instance = FindObjectOfType<CrossInputHandler>();
            }

            // An instance must exitst in the scene
            if (m_instance == null && Melmera.DebugU.logLevel > Melmera.DebugU.LogLevel.NONE)
            {
                // Log to console that there's no 
                // input handler instance in the scene
                Debug.LogWarning("No CrossInputHandler instanse was found");
            }

            // Return the instance handler
            return m_instance;
        }
    }

    /// <summary>Option to get axis as raw input, or with smooth transitions</summary>
    [SerializeField]
    private bool m_rawAxis = true;

    /// <summary>Input handler for mouse events</summary>
    public MouseActions m_mouse;
    /// <summary>Input handler for Horizontal axis events</summary>
    public InputActions m_axis_hor;
    /// <summary>Input handler for Verical axis events</summary>
    public InputActions m_axis_ver;
    /// <summary>Input handler for "Fire1" axis events</summary>
    public InputActions m_fire1;
    /// <summary>Input handler for "Fire2" axis events</summary>
    public InputActions m_fire2;
    /// <summary>Input handler for "Fire3" axis events</summary>
    public InputActions m_fire3;
    /// <summary>Input handler for "Jump" button events</summary>
    public InputActions m_jump;
    /// <summary>Input handler for "Submit" button events</summary>
    public InputActions m_submit;
    /// <summary>Input handler for "Cancel" button events</summary>
    public InputActions m_cancel;

    /// <summary>Minimal delay in seconds for a Double Tap recognition</summary>
    public static float m_doubleTapMinDelay = 0.2f;
    /// <summary>Minimal delay in seconds for a Tap recognition</summary>
    public static float m_tapMinDelay = 0.05f;
    /// <summary>Minimal axis input valie for recognition</summary>
    public static float m_minAxisInput = 0.1f;

    #region Events Handlers
    /// <summary>
    /// Custom MouseActions struct used to pass functionality, 
    /// call events, and check event behaviour throught game.
    /// </summary>
    public struct MouseActions
    {
        /// <summary>Flags rather right mouse button is down</summary>
        public bool rightMB;
        /// <summary>Flags rather left mouse button is down</summary>
        public bool leftMB;

        /// <summary>Event handler that is invoked when Mouse active Axis movement is detected</summary>
        public event Action<float, float> onMouseAxis;
        /// <summary>Event handler that is invoked when Mouse button is pressed[down]</summary>
        public event Action<int> onPress;
        /// <summary>Event handler that is invoked when Mouse button is released[up]</summary>
        public event Action<int> onRelease;

        /// <summary>
        /// Method that is called from Input Handler "A" input is detected,
        /// Will check every press state to flag and OnPress event.
        /// </summary>
        /// <param name="button">Id value of the mouse button</param>
        public void FireOnDown(int button)
        {
            // Only buttons 0 and 1 set flags; any other id still raises onPress.
            switch (button)
            {
                case 0:
                    leftMB = true;
                    break;
                case 1:
                    rightMB = true;
                    break;
            }
            // MouseActions is a struct, so handlers must be added through the field itself
            // (instance.m_mouse.onPress += f); a copy held in a local keeps its own events and
            // flags.
            if (onPress != null) onPress(button);
        }

        /// <summary>
        /// Method that is called from Input Handler "A" input is detected,
        /// Will check every release state to flag and OnRelease event.
        /// </summary>
        /// <param name="button">Id value of the mouse button</param>
        public void FireOnRelease(int button)
        {
            switch (button)
            {
                case 0:
                    leftMB = false;
                    break;
                case 1:
                    rightMB = false;
                    break;
            }
            if (onRelease != null) onRelease(button);
        }

        /// <summary>
        /// Method that is called multiple times ones is a single mouse movement,
        /// fire's the onMouseAxis event and updates the mouse cursor.
        /// </summary>
        /// <param name="xAxis">Value of the X axis of mouse movement</param>
        /// <param name="yAxis">Value of the Y axis of mouse movement</param>
        public void FireOnAxis(float xAxis, float yAxis)
        {
            // Update calls this every frame, even with no movement, so handlers also receive (0,
            // 0).
            if (onMouseAxis != null) onMouseAxis(xAxis, yAxis);
        }
    }

    /// <summary>
    /// Custom InputAxisAction struct, to handle the execution state and flags of 
    /// every button or axis input
    /// </summary>
    public struct InputActions
    {
        // Internal parameters to handle action states
        private float tapTime; private bool pressed;

        /// <summary>Deamon used to check if there is a button hold, like a charge action</summary>
        public float tapDuration;

        /// <summary>Event handler that is triggered onPress the pertaining action button</summary>
        public event Action onPress;
        /// <summary>Event handler that is triggered OnDoubleTap the pertaining action button</summary>
        public event Action onDoubleTap;
        /// <summary>Event handler that is triggered OnRelease the pertaining action button</summary>
        public event Action onRelease;

        /// <summary>Event handler that is triggered by tapping the action button</summary>
        public event Action OnTap;
        /// <summary>Event handler that is triggered by holding the action button</summary>
        public event Action OnHold;
        /// <summary>Event handler that is triggered when there's an axis input like a joystick or gamepad</summary>
        public event Action<float> onAxis;

        /// <summary>Method to get call the trigger event and flag functions by action pressed</summary>
        /// <param name="axisInput">Value of gamepad or joystick action, keyboard actions by default is 0</param>
        public void FireOnDown(float axisInput = 0f)
        {
            // Fire an OnPress event by first press/down
            if (!pressed)
            {
                // Invoke OnPress 
                if (onPress != null) onPress();

                // Fire OnDoubleTap event by OnDoubleTap
                if (Time.time <= tapTime + m_doubleTapMinDelay)
                {
                    // A second press within m_doubleTapMinDelay of the previous first press raises
                    // onDoubleTap. For example, presses at 1.00 and 1.15 with 0.2 count as a
                    // double tap.
                    if (onDoubleTap != null) onDoubleTap();
                    // Zeroing tapTime makes a third quick press start a new window instead of
                    // counting as another double tap.
                    tapTime = 0;
                }
                else
                {
                    // This press opens a new double-tap window.
                    tapTime = Time.time;
                }

                // Flag as pressed
                pressed = true;
            }
            // Invoke OnHold
            if (OnHold != null) OnHold();

            // Check for axis input 
            if (axisInput != 0f && onAxis != null) onAxis(axisInput);

            // Update calls FireOnDown on every held frame, so tapDuration sums frame times for the
            // whole hold; OnHold fires each of those frames, while onPress fires only on the
            // first.
            tapDuration += Time.deltaTime;
        }

        /// <summary>Method to get call the trigger event and flag functions by an action release</summary>
        public void FireOnRelease()
        {
            // Check if any action has been execcuted first
            if (!pressed) return;

            // Fire a OnTap event
            if (tapDuration <= m_tapMinDelay)
            {
                // OnTap needs a total hold of at most m_tapMinDelay, so that value works as an
                // upper bound; onRelease follows either way.
                if (OnTap != null) OnTap();
            }

            // Fire a OnRelease event
            if (onRelease != null) onRelease();

            // Reset Tap Duration and flag has released state
            tapDuration = 0f;
            // Clearing pressed re-arms onPress and the double-tap check; a release with no prior
            // press returns early above.
            pressed = false;
        }
    }
    #endregion

    // Set the instance reference to this handler
    private void Awake()
    {
        // Each Awake overwrites the reference, so with several handlers the last one to wake is
        // returned.
        m_instance = this;
    }

    // Update is called every frame in scene
    private void Update()
    {
        // Fire Axis events
        if (m_rawAxis)
        {
            // Magnitudes below m_minAxisInput count as a release, so a stick resting near centre
            // holds nothing. For example, -0.05 releases, while -0.3 presses and passes -0.3 to
            // onAxis.
            if (Mathf.Abs(Input.GetAxisRaw("Horizontal")) >= m_minAxisInput)
                m_axis_hor.FireOnDown(Input.GetAxisRaw("Horizontal"));
            else
                m_axis_hor.FireOnRelease();

            if (Mathf.Abs(Input.GetAxisRaw("Vertical")) >= m_minAxisInput)
                m_axis_ver.FireOnDown(Input.GetAxisRaw("Vertical"));
            else
                m_axis_ver.FireOnRelease();
        }
        else
        {
            // GetAxis is smoothed, so after letting go the value decays and the action stays held
            // until it falls under m_minAxisInput.
            if (Mathf.Abs(Input.GetAxis("Horizontal")) >= m_minAxisInput)
                m_axis_hor.FireOnDown(Input.GetAxis("Horizontal"));
            else
                m_axis_hor.FireOnRelease();

            if (Mathf.Abs(Input.GetAxis("Vertical")) >= m_minAxisInput)
                m_axis_ver.FireOnDown(Input.GetAxis("Vertical"));
            else
                m_axis_ver.FireOnRelease();
        }
        //// Fire mouse events
        m_mouse.FireOnAxis(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));

        // Down is checked before Up, so a press and release in one frame raise onPress, then
        // onRelease.
        if (Input.GetMouseButtonDown(0)) m_mouse.FireOnDown(0);
        if (Input.GetMouseButtonDown(1)) m_mouse.FireOnDown(1);

        if (Input.GetMouseButtonUp(0)) m_mouse.FireOnRelease(0);
        if (Input.GetMouseButtonUp(1)) m_mouse.FireOnRelease(1);

        //// Fire Action events
        if (Input.GetButton("Fire1")) m_fire1.FireOnDown();
        // FireOnDown runs on every frame the button is held; the struct itself limits onPress to
        // once per hold.
        if (Input.GetButtonUp("Fire1")) m_fire1.FireOnRelease();

        if (Input.GetButton("Fire2")) m_fire2.FireOnDown();
        if (Input.GetButtonUp("Fire2")) m_fire2.FireOnRelease();

        if (Input.GetButton("Fire3")) m_fire3.FireOnDown();
        if (Input.GetButtonUp("Fire3")) m_fire3.FireOnRelease();

        if (Input.GetButton("Jump")) m_jump.FireOnDown();
        if (Input.GetButtonUp("Jump")) m_jump.FireOnRelease();

        if (Input.GetButton("Submit")) m_submit.FireOnDown();
        if (Input.GetButtonUp("Submit")) m_submit.FireOnRelease();

        if (Input.GetButton("Cancel")) m_cancel.FireOnDown();
        if (Input.GetButtonUp("Cancel")) m_cancel.FireOnRelease();
    }
}
