/*
 * Turns presses and drags on this UI image into a joystick-style direction on the X/Z plane, plus
 * a held flag for other scripts to read. A press enlarges the button, sets the flag and runs the
 * drag maths at once; a release undoes the scale and clears both values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class AbilityButtonTriggers : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    private Image backgroundImage;
    public Vector3 inputVector;
    
    public bool activated;

    // Use this for initialization
    void Start()
    {
        this.activated = false;
        this.backgroundImage = this.GetComponent<Image>();
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.backgroundImage.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            pos.x = (pos.x / this.backgroundImage.rectTransform.sizeDelta.x);
            pos.y = (pos.y / this.backgroundImage.rectTransform.sizeDelta.y);

            this.inputVector = new Vector3(pos.x * 2, 0, pos.y * 2);
            // Clamps the result to unit length: a drag to local (0.4, 0.4) on a 1×1 rect gives
            // (0.8, 0, 0.8), with magnitude about 1.13, so it is normalized.
            this.inputVector = (this.inputVector.magnitude > 1.0f) ? this.inputVector.normalized : this.inputVector;
        }
    }

    public virtual void OnPointerDown(PointerEventData ped)
    {
        transform.localScale = transform.localScale + new Vector3(0.2f, 0.2f, 0.0f);
        this.activated = true;
        this.OnDrag(ped);
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        transform.localScale = transform.localScale - new Vector3(0.2f, 0.2f, 0.0f);
        this.inputVector = Vector3.zero;
        this.activated = false;
    }
}
