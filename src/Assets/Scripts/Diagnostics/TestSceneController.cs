/*
 * Test scene that waits for services to be ready, then spawns fifteen character prefabs under this
 * object. Each one is loaded with CharacterService data and kept in characterObjects_. The All*
 * methods then play one animation on every spawned character. The remaining handlers only log or
 * do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using static GlobalServiceLocator;

public class TestSceneController : UIController
{
    [Header("Test Scene")]
    public GameObject CharacterPrefab;
    public GameObject HousePrefab;

    /// <summary>
    /// Filled only by Start after the service wait. The animation methods iterate this list, so
    /// before Start finishes they act on nothing.
    /// </summary>
    List<GameObject> characterObjects_ = new List<GameObject>();

    private ICharacterService characterService_;

    // Start is called before the first frame update
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        Debug.Log("Child Class IEnumerator Start");

        for (int i = 0; i < 15; i++)
        {
            // The loop index i is passed as both of GetCharacterData's first two arguments, so
            // characters 0 through 14 are requested in order.
            CharacterData data = GlobalServiceLocator.CharacterService.GetCharacterData(i, i, DeathAnimation.Hanging);
            GameObject go = Instantiate(CharacterPrefab);
            GameCharacterController cc = go.GetComponent<GameCharacterController>();
            cc.transform.parent = this.gameObject.transform;
            characterObjects_.Add(go);
            cc.LoadActor(data);
        }
    }

    #region Character Tests
    public void AllIdle()
    {
        foreach (GameObject go in characterObjects_)
        {
            go.GetComponent<GameCharacterController>().PlayAnimation(ActorAnimation.Idle);
        }
    }
    public void AllWalkForward()
    {
        foreach (GameObject go in characterObjects_)
        {
            go.GetComponent<GameCharacterController>().PlayAnimation(ActorAnimation.WalkingForward);
        }
    }
    public void AllWalkBack()
    {
        foreach (GameObject go in characterObjects_)
        {
            go.GetComponent<GameCharacterController>().PlayAnimation(ActorAnimation.WalkingBackward);
        }
    }
    #endregion

    #region Player Choice
    public void SelectPlayer(int i)
    {
        Debug.Log(i);
    }
    #endregion

    #region Bundle Tests
    public void UnloadBundles()
    {
    }
    #endregion

    // Update is called once per frame
    private void Update()
    {
    }

    #region Button Handlers
    public void OnTestClicked()
    {
    }
    #endregion
}
