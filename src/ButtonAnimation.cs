/*
 * Plays a short "pop" on a UI button by enlarging its scale over five frames, then shrinking it
 * back over five more. It ignores a repeat press on the same button while that button's animation
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonAnimation : MonoBehaviour
{
    GameObject lastPressedButton;
    bool buttonAnimPlaying;

    public void StartButtonPressAnim(GameObject button)
    {
        // A different button, or the same one after finishing, starts a new coroutine.
        if (buttonAnimPlaying == true && lastPressedButton == button) { return; }

        buttonAnimPlaying = true;
        lastPressedButton = button;
        StartCoroutine(ButtonPressAnimation(button));
    }

    IEnumerator ButtonPressAnimation(GameObject button)
    {
        // Each step is 1/50 of the starting scale, so scale 1 grows to 1.1, then returns to 1.
        float amountX = button.transform.localScale.x / 50;
        float amountY = button.transform.localScale.y / 50;
        for (int i = 0; i < 5; i++)
        {          
            button.transform.localScale += new Vector3(amountX, amountY);
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < 5; i++)
        {           
            button.transform.localScale -= new Vector3(amountX, amountY);
            yield return new WaitForEndOfFrame();
        }
        buttonAnimPlaying = false;
    }
}
