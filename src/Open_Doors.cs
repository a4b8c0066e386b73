/*
 * Swings two doors open over about a second once an object named Cart_Base, or tagged Player,
 * enters this object's trigger.
 */
using UnityEngine;

public class Open_Doors : MonoBehaviour
{
    public GameObject Left_Door, Right_Door;
    [HideInInspector]
    public bool Is_Entered;

    /// <summary>
    /// Seconds since the swing started, used directly as the lerp factor; that is why the swing
    /// takes about one second.
    /// </summary>
    float time = 0;
   
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if(Is_Entered)
        {
            time += Time.deltaTime;
            // At time 0.5 the left door sits at 45 degrees and the right at 135, so the two doors
            // turn in opposite directions about y.
            Left_Door.transform.localEulerAngles = new Vector3(Left_Door.transform.localEulerAngles.x, Mathf.Lerp(90, 0, time), Left_Door.transform.localEulerAngles.z);
            Right_Door.transform.localEulerAngles = new Vector3(Right_Door.transform.localEulerAngles.x, Mathf.Lerp(90, 180, time), Right_Door.transform.localEulerAngles.z);
            // Stops once fully open (the lerp clamps at 1); time is never reset.
            if (time >= 1)
            {
                Is_Entered = false;
            }
            
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Cart_Base" || other.tag == "Player")
        {
            Is_Entered = true;
        }
    }
}
