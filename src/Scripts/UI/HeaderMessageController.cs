/*
 * Shows queued header messages one at a time, each for its own duration, with a timer image
 * draining as it runs. ShowMessage only enqueues, and Update does all display work as a small
 * state machine. While idle, a non-empty queue reveals the panel and starts running. While
 * running, Update counts down the current message. When time is up it shows the next queued
 * message, or, with the queue empty, clears the text, hides the panel and goes idle.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeaderMessageController : MonoBehaviour
{
    public class Message
    {
        public string text;
        public float duration;

        public Message(string text, float duration)
        {
            this.text = text;
            this.duration = duration;
        }
    }

    public Queue<Message> MessageQueue = new Queue<Message>();

    public Animator PanelAnimator;
    public TextMeshProUGUI MessageText;
    public Image timer;
    public GameObject Content;

    private Message currentMessage_;
    private float messageTimeRemaining_;
    private bool isRunning_;

    public void ShowMessage(string message, float duration = 3f, bool interrupt = false)
    {
        if (interrupt)
        {
            // Interrupting drops pending messages and zeroes the countdown, so the next Update
            // replaces the current message with this one at once.
            messageTimeRemaining_ = 0f;
            MessageQueue.Clear();
        }

        MessageQueue.Enqueue(new Message(message, duration));
    }

    void Start()
    {
    }
    
    void Update()
    {
        if (isRunning_)
        {
            // A message with zero duration is replaced on the next frame without reaching the fill
            // calculation.
            if (messageTimeRemaining_ > float.Epsilon)
            {
                messageTimeRemaining_ -= Time.deltaTime;
                if (timer != null)
                {                    
                    // Drains from 1 to 0: a 3 second message with 1.5 seconds left gives a fill of
                    // 0.5.
                    timer.fillAmount = (messageTimeRemaining_ / currentMessage_.duration);                  
                }
            }
            else
            {
                if (MessageQueue.Count > 0)
                {
                    currentMessage_ = MessageQueue.Dequeue();                    
                    MessageText.SetText(currentMessage_.text);
                    messageTimeRemaining_ = currentMessage_.duration;
                }
                else
                {
                    isRunning_ = false;
                    MessageText.SetText("");
                    if (PanelAnimator != null)
                        PanelAnimator.SetTrigger("Hide");
                    Content.SetActive(false);
                }
            }
        }
        else
        {
            if (MessageQueue.Count > 0)
            {
                Content.SetActive(true);
                if (PanelAnimator != null) 
                    PanelAnimator.SetTrigger("Show");
                // The countdown is used up at this point, so the next frame dequeues the first
                // message.
                isRunning_ = true;
            }
        }
    }
}
