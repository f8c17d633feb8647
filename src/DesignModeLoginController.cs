/*
 * Waits for the Boot scene services, then reads saved credentials from PlayerPrefs and logs in
 * with them using the Mobile login type.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class DesignModeLoginController : MonoBehaviour
{
    public IEnumerator Start()
    {
        // This will ensure the components in the Boot scene have loaded.
        yield return new WaitForServiceInitialization();

        string username = PlayerPrefs.GetString("Login.Username");
        string password = PlayerPrefs.GetString("Login.Password");
        // When Login.IsCrypt is 1 the saved values are Base64 AES ciphertext; key and IV are
        // rebuilt from Login.C and Login.I through SimpleEncryptDecrypt before decrypting.
        if (PlayerPrefs.GetInt("Login.IsCrypt") == 1)
        {
            byte[] key = Encoding.ASCII.GetBytes(StringUtils.SimpleEncryptDecrypt(PlayerPrefs.GetString("Login.C"), 653252328));
            byte[] iv = Encoding.ASCII.GetBytes(StringUtils.SimpleEncryptDecrypt(PlayerPrefs.GetString("Login.I"), 653252328));
            username = Crypto.AESDecrypt(Convert.FromBase64String(username), key, iv);
            password = Crypto.AESDecrypt(Convert.FromBase64String(password), key, iv);
        }
        Client.LoginType loginType = Client.LoginType.Mobile;

        GlobalServiceLocator.UserService.Login(username, password, loginType, 99999, "");
    }
}
