// Stand-in for the asset-store on-screen Joystick base class (the first commit's FixedJoystick derives from it); AxisOptions is the first commit's own file, compiled into this project.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A pointer held on the stick gives its offset from the background's centre over the background's
/// radius: AxisOptions drops the other axis, inside DeadZone it reads zero, beyond the edge it is
/// cut to length 1. Letting go returns it to zero.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>Radius in pixels of a background with no size set.</summary>
    private const float DefaultRadius = 100f;

    [SerializeField] private float handleRange = 1;
    [SerializeField] private float deadZone = 0;
    [SerializeField] private AxisOptions axisOptions = AxisOptions.Both;
    [SerializeField] protected RectTransform background = null;
    [SerializeField] private RectTransform handle = null;

    private Vector2 input = Vector2.zero;

    public float Horizontal => input.x;
    public float Vertical => input.y;
    public Vector2 Direction => input;

    public float HandleRange { get => handleRange; set => handleRange = Mathf.Abs(value); }
    public float DeadZone { get => deadZone; set => deadZone = Mathf.Abs(value); }
    public AxisOptions AxisOptions { get => axisOptions; set => axisOptions = value; }

    internal Vector2 ScreenCenter
    {
        get
        {
            Transform t = background != null ? background : transform;
            return new Vector2(t.position.x, t.position.y);
        }
    }

    private Vector2 Radius
    {
        get
        {
            Vector2 size = background != null ? background.sizeDelta : Vector2.zero;
            return new Vector2(size.x > 0 ? size.x / 2 : DefaultRadius, size.y > 0 ? size.y / 2 : DefaultRadius);
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 radius = Radius;
        Vector2 offset = eventData.position - ScreenCenter;
        Vector2 v = new Vector2(offset.x / radius.x, offset.y / radius.y);
        if (axisOptions == AxisOptions.Horizontal) v.y = 0;
        else if (axisOptions == AxisOptions.Vertical) v.x = 0;
        float length = v.magnitude;
        if (length <= deadZone) v = Vector2.zero;
        else if (length > 1) v = v.normalized;
        input = v;
        if (handle != null) handle.anchoredPosition = new Vector2(v.x * radius.x, v.y * radius.y) * handleRange;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
        if (handle != null) handle.anchoredPosition = Vector2.zero;
    }
}
