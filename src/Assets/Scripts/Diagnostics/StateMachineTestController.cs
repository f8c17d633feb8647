/*
 * Each submit click creates a new empty GameObject and attaches a new StateMachineTest component
 * to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateMachineTestController : MonoBehaviour
{
    public Button submitButton;

    public void onSubmitButtonClick() {
        GameObject stateMachineTestObject = new GameObject();
        stateMachineTestObject.AddComponent<StateMachineTest>();
    }

}
