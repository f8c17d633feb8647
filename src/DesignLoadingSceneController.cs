using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class DesignLoadingSceneController : UIController
{
    public string BundleName;
    public string PrefabPath;

    public void Start()
    {
        StartCoroutine(Preload());
    }

    /// <summary>
    /// Only waits for Boot-scene services. BundleName and PrefabPath are not read in this class.
    /// </summary>
    IEnumerator Preload()
    {
        // This will ensure the components in the Boot scene have loaded.
        yield return new WaitForServiceInitialization();
    }
}
