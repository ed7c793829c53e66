/*
 * On-screen joystick that turns a touch position into a direction on the X/Z plane, with length at
 * most 1, and moves the knob image to match. Releasing the touch zeroes the vector and recenters
 * the knob.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler {

    private Image backgroundImage;
    private Image joystickImage;

    public Vector3 inputVector;
    public bool isBeingUsed;

    // Use this for initialization
    void Start () {
        backgroundImage = GetComponent<Image>();
        joystickImage = transform.GetChild(0).GetComponent<Image>();      
	}



    public virtual void OnDrag(PointerEventData ped)
    {
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            // Offsets become fractions of the background size, doubled below: width 200 and x 50
            // give 0.25, then 0.5.
            pos.x = (pos.x / backgroundImage.rectTransform.sizeDelta.x);
            pos.y = (pos.y / backgroundImage.rectTransform.sizeDelta.y);
            inputVector = new Vector3(pos.x * 2, 0, pos.y * 2);
            // Clamps to length 1, so (1.2, 0, 0.9) with length 1.5 becomes (0.8, 0, 0.6).
            inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

            // The knob moves at most 40 percent of the background's size from center.
            joystickImage.rectTransform.anchoredPosition = new Vector3(inputVector.x * (backgroundImage.rectTransform.sizeDelta.x / 2.5f), inputVector.z * (backgroundImage.rectTransform.sizeDelta.y / 2.5f));
        }
    }

    public virtual void OnPointerDown(PointerEventData ped) {
        // Handles the press like a drag, so the knob jumps to the touch at once.
        OnDrag(ped);
        isBeingUsed = true;
    }


    public virtual void OnPointerUp(PointerEventData ped) {
        isBeingUsed = false;
        inputVector = Vector3.zero;
        joystickImage.rectTransform.anchoredPosition = Vector3.zero;
    }

    public Vector3 GetDirection()
    {
        // Gives the knob's world offset from the joystick in the knob's local space, or zero when
        // centered.
        var input = joystickImage.rectTransform.position - transform.position;
        if (input == Vector3.zero)
        {
            return Vector3.zero;
        }
        input = joystickImage.rectTransform.InverseTransformDirection(input);
        return input;
    }
}
