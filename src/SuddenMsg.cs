/*
 * Shows a message that grows and fades over a set time and then destroys its own GameObject.
 * SetInitialData sets the text, the duration and the start and end scale and opacity, and Update
 * interpolates between them linearly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuddenMsg : MonoBehaviour
{
    private Text text;

    private float duration = 2f;
    private float timeLeft = 2f;

    private float initialScale = 1f;
    private float finalScale = 2f;

    private float initialOpacity = 1f;
    private float finalOpacity;

    public void SetInitialData(string msg, float duration, float initialScale = 1f, float finalScale = 2f, float initialOpacity = 1f, float finalOpacity = 0f)
    {
        if(text == null && TryGetComponent(out Text txt))
        {
            text = txt;
        }

        text.text = msg;
        this.duration = duration;
        this.timeLeft = duration;

        this.initialScale = initialScale;
        this.finalScale = finalScale;

        this.initialOpacity = initialOpacity;
        this.finalOpacity = finalOpacity;
    }

    // Update is called once per frame
    void Update()
    {
        if (text == null && TryGetComponent(out Text txt))
        {
            text = txt;
        }

        // t rises from 0 toward 1 as time runs out; for example, a duration of 2 with 0.5 s left
        // gives t 0.75 and, with the default scales, a scale of 1.75.
        float t = (duration - timeLeft) / duration;
        transform.localScale = (initialScale + t * (finalScale - initialScale)) * Vector3.one;
        text.color = new Color(text.color.r, text.color.g, text.color.b, initialOpacity + t * (finalOpacity - initialOpacity));

        // Unscaled time keeps the animation running even when Time.timeScale is 0.
        timeLeft -= Time.unscaledDeltaTime;

        if (timeLeft <= 0)
        {
            Destroy(gameObject);
        }
    }
}
