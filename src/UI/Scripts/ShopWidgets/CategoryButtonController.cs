/*
 * Holds a TextMeshPro name label for a shop category button.
 */
using UnityEngine;
using TMPro;

public class CategoryButtonController : MonoBehaviour
{
    public TextMeshProUGUI NameLabel;

    void Start()
    {

    }

    void Update()
    {

    }
}
