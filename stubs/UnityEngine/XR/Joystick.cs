// Stand-in for the asset-store on-screen Joystick base class (the game's FixedJoystick derives from it); AxisOptions is the game's own file, compiled into this project.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A pointer held on the stick gives its offset from the stick's centre over its background's
/// radius (no layout is drawn, so a fixed one): AxisOptions drops the other axis, inside
/// DeadZone it reads zero, beyond the edge it is
/// cut to length 1. Letting go returns it to zero.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>Radius in pixels of the stick's background.</summary>
    private const float Radius = 100f;

    [SerializeField] private float deadZone = 0;
    [SerializeField] private AxisOptions axisOptions = AxisOptions.Both;

    private Vector2 input = Vector2.zero;

    public float Horizontal => input.x;
    public float Vertical => input.y;
    public Vector2 Direction => input;

    public float DeadZone { get => deadZone; set => deadZone = Mathf.Abs(value); }
    public AxisOptions AxisOptions { get => axisOptions; set => axisOptions = value; }

    internal Vector2 ScreenCenter => transform.position;

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 v = (eventData.position - ScreenCenter) / Radius;
        if (axisOptions == AxisOptions.Horizontal) v.y = 0;
        else if (axisOptions == AxisOptions.Vertical) v.x = 0;
        float length = v.magnitude;
        if (length <= deadZone) v = Vector2.zero;
        else if (length > 1) v = v.normalized;
        input = v;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
    }
}
