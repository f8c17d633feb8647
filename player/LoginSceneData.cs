// What the login scene file holds beyond what the Unity stand-in fills: the login controller sits on
// the scene's canvas, its login panel holding the name and password fields and the register, login,
// Facebook and Steam buttons (each *ButtonGO being its button's object). The registration, linking and
// not-linked panels are their controllers' objects, hidden until shown; the registration panel's forms
// are its controller's: the form's fields in the registration form, and in the notices form the terms
// of use, a long text of the string table's GUI_TERMS_OF_USE_n. The login's music is the home page's,
// which the home scene keeps playing.
using UnityEngine;

static class LoginSceneData
{
    static readonly string[] TermsOfUse = { "GUI_TERMS_OF_USE_1", "GUI_TERMS_OF_USE_2", "GUI_TERMS_OF_USE_3" };

    public static void Complete(Component c)
    {
        if (c is LongTextController text) text.textPartEntryNames = TermsOfUse;
        if (c is DatedMusicController music) music.DefaultMusic = "Sound/Home/HomepageMusic";
        if (c is LinkingController || c is NotLinkedController) c.gameObject.SetActive(false);
        if (c is RegistrationController form)
        {
            form.gameObject.SetActive(false);
            Move(form.RegistrationForm, form.WelcomeLabel, form.RegisterUsername, form.RegisterPassword, form.PasswordConfirm, form.Email, form.Referer, form.SubmitButton, form.ResetButton);
            form.TOSForm.AddComponent<LongTextController>();
        }
        if (!(c is BaseLoginSceneController login)) return;
        login.gameObject.AddComponent<Canvas>();
        login.RegisterButtonGO = Replace(login.RegisterButtonGO, login.RegisterButton.gameObject);
        login.LoginButtonGO = Replace(login.LoginButtonGO, login.LoginButton.gameObject);
        login.FacebookButtonGO = Replace(login.FacebookButtonGO, login.FacebookButton.gameObject);
        login.SteamButtonGO = Replace(login.SteamButtonGO, login.SteamButton.gameObject);
        login.PatchNotesButtonGO = Replace(login.PatchNotesButtonGO, login.PatchNotesButton.gameObject);
        login.StoryButtonGO = Replace(login.StoryButtonGO, login.StoryButton.gameObject);
        Move(login.LoginPanel, login.UsernameField, login.PasswordField, login.RememberMe, login.RegisterButton, login.LoginButton, login.FacebookButton, login.SteamButton);
        login.RegistrationPanel = Replace(login.RegistrationPanel, login.registrationController.gameObject);
        login.RegistrationForm = Replace(login.RegistrationForm, login.registrationController.RegistrationForm);
        login.NoticesForm = Replace(login.NoticesForm, login.registrationController.TOSForm);
        login.LinkingPanel = Replace(login.LinkingPanel, login.linkingController.gameObject);
        login.linkingController.LinkingPanel = Replace(login.linkingController.LinkingPanel, login.LinkingPanel);
        login.NotLinkedPanel = Replace(login.NotLinkedPanel, login.notLinkedController.gameObject);
    }

    static GameObject Replace(GameObject filled, GameObject holder)
    {
        Object.Destroy(filled);
        return holder;
    }

    static void Move(GameObject panel, params Component[] parts)
    {
        foreach (Component part in parts) part.transform.SetParent(panel.transform, false);
    }
}
