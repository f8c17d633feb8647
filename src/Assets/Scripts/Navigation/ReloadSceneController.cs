using System;

using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadSceneController : MonoBehaviour
{
    public void Start()
    {
        Debug.Log("Entered Reload Scene.");
        // Services are destroyed before the ApplicationContext object and before Loading is
        // opened.
        GlobalServiceLocator.Destroy();

        // in case this is a dev build, we need to destroy the ApplicationContext too
        GameObject applicationContextGO = GameObject.Find("ApplicationContext");
        if (applicationContextGO != null)
        {
            Destroy(applicationContextGO);
        }

        Debug.LogFormat("Current Date/Time: {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
        Debug.Log("Switching to Loading Scene");

        // Loads by scene name, so "Loading" must be in the build's scene list.
        SceneManager.LoadScene("Loading");
    }
}
