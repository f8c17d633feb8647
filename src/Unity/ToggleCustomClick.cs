/*
 * Extends Toggle so each pointer click, after normal toggle handling, also invokes OnToggleClicked
 * with this instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToggleCustomClick : Toggle
{
    public Action<ToggleCustomClick> OnToggleClicked = delegate { };

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        OnToggleClicked(this);
    }
}
