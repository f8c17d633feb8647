using System.Collections;
using UnityEngine;

public class DesignModeLoginController : MonoBehaviour
{
    public IEnumerator Start()
    {
        // This will ensure the components in the Boot scene have loaded.
        yield return new WaitForServiceInitialization();

        string username = PlayerPrefs.GetString("Login.Username");
        string password = PlayerPrefs.GetString("Login.Password");
        Client.LoginType loginType = Client.LoginType.Mobile;

        GlobalServiceLocator.UserService.Login(username, password, loginType, 99999, "");
    }
}
