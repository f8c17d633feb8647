/// <summary>
/// The answer to a registration (RegistrationResultMessage); a failure shows GUI_ERROR_REG_{value}.
/// </summary>
public enum RegistrationStatus
{
    /// <summary>
    /// Values follow declaration order from 0 and end up in the text key, so their order matters.
    /// </summary>
    Success,
    ValidatingFacebookId,
    ValidatingSteamId
}
