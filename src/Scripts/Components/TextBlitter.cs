/*
 * Reveals textToBlit one character every interval seconds, after a wait of delay seconds, on the
 * attached text component. It loops: once duration seconds pass, it starts over and keeps any time
 * beyond duration. A negative duration shows the text once and stops.
 */
using TMPro;
using System.Linq;
using UnityEngine;

public class TextBlitter : MonoBehaviour
{
    private bool dirty_ = true;

    private TMP_Text textComponent_;
    public string textToBlit = "";
    public float duration = 6f;
    public float interval = 0.1f;

    private float durationElapsed_;
    public float delay;

    /// <summary>
    /// The starting value of -1 makes the first set to 0 different, so the text is cleared in
    /// Start.
    /// </summary>
    private int charactersShown_ = -1;
    private int CharactersShown
    {
        get
        {
            return charactersShown_;
        }
        set
        {
            if (charactersShown_ != value)
            {
                charactersShown_ = value;
                textComponent_.text = textToBlit.Substring(0, value);
            }
        }
    }
    private int TotalCharacters = 0;

    private void Start()
    {
        textComponent_ = gameObject.GetComponent<TextMeshProUGUI>();
        if (dirty_)
        {
            ResetAnim(0);
        }
    }

    private void ResetAnim(float offsetTime = 0f)
    {
        durationElapsed_ = 0f;
        CharactersShown = 0;
        // The length is read here, so a text changed later uses the old length until the next
        // reset.
        TotalCharacters = textToBlit.Length;

        //don't destroy left off time
        durationElapsed_ += offsetTime;
    }

    private void Update()
    {
        if (string.IsNullOrEmpty(textToBlit))
        {
            return;
        }

        durationElapsed_ += Time.deltaTime;

        //reset when needed
        if (duration >= 0 && durationElapsed_ >= duration)
        {
            ResetAnim(durationElapsed_ - duration);
        }

        if (durationElapsed_ > delay)
        {
            // Example: delay 0.5, interval 0.1 and 1.27 s elapsed give (0.77 / 0.1) = 7
            // characters, never more than TotalCharacters.
            CharactersShown = Mathf.Min((int)((durationElapsed_ - delay) / interval), TotalCharacters);
        }
        else
        {
            CharactersShown = 0;
        }
    }
}
