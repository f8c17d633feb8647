/*
 * Wraps a Facepunch Steamworks client for the game's app id. The constructor creates the client
 * once and keeps it only if it reports itself valid. It records a success or failure status, plus
 * the exception message when creation throws, and logs the result; on any failure client_ is left
 * null. Update pumps the client and Destroy disposes it, both skipping a null client. The ID and
 * achievement methods check IsInitialized first, and the popup methods only raise the matching
 * events.
 */
using System;
using BMG;
using Facepunch.Steamworks;

/// The Steam client's service: it starts Facepunch's client for the game's app id; when Steam is
/// not running the client is not valid, and the service stays uninitialized.
public class SteamService : ISteamService
{
    private readonly IServiceLogger logger_;
    private Facepunch.Steamworks.Client client_;

    public SteamService(IServiceLogger logger)
    {
        logger_ = logger;
        IsSupported = true;
        CurrentSteamLinkStatus = SteamLinkStatus.NotInitialized;
        try
        {
            client_ = new Facepunch.Steamworks.Client(APP_ID);
            if (client_.IsValid)
            {
                IsInitialized = true;
                m_lastSteamInitStatus = SteamInitStatus.Success;
            }
            else
            {
                m_lastSteamInitStatus = SteamInitStatus.FailedClientInvalid;
                // An invalid client is disposed and dropped at once, so the null checks in Update
                // and Destroy treat it as no client at all.
                client_.Dispose();
                client_ = null;
            }
        }
        catch (Exception e)
        {
            m_lastSteamInitStatus = SteamInitStatus.FailedClientException;
            m_lastSteamInitException = e.Message;
            client_ = null;
        }
        logger_.LogFormat("Steam initialized: {0} ({1})", IsInitialized, m_lastSteamInitStatus);
    }

    public override Facepunch.Steamworks.Client Client { get { return client_; } }

    public override void Update()
    {
        if (client_ != null)
        {
            client_.Update();
        }
    }

    public override void Destroy()
    {
        if (client_ != null)
        {
            client_.Dispose();
            client_ = null;
        }
        // With IsInitialized cleared, GetAuthTicket, GrantSteamAchievement and GetUserSteamID fall
        // back to their uninitialized results after disposal.
        IsInitialized = false;
    }

    public override void ShowSteamStoreAppPage()
    {
        UnityEngine.Application.OpenURL("https://store.steampowered.com/app/" + APP_ID);
    }

    public override void ShowSteamDLCStoreAppPage()
    {
        UnityEngine.Application.OpenURL("https://store.steampowered.com/app/" + DLC_ID);
    }

    public override string GetAuthTicket()
    {
        // Without an initialized client this yields the literal "null_error" instead of an id.
        return IsInitialized ? client_.SteamId.ToString() : "null_error";
    }

    public override void SaveSettingsToSteamCloud()
    {
    }

    public override void GetSettingsFromSteamCloud()
    {
    }

    public override void GrantSteamAchievement(string achievementSteamID, bool apply = true)
    {
        if (!IsInitialized)
        {
            return;
        }
        // Every achievement whose Id equals the argument gets State set to apply, so passing false
        // clears it; an unknown id changes nothing.
        foreach (Achievement achievement in client_.Achievements.All)
        {
            if (achievement.Id == achievementSteamID)
            {
                achievement.State = apply;
            }
        }
    }

    public override bool IsCovenDLCOwned()
    {
        return false;
    }

    public override ulong GetUserSteamID()
    {
        // Returns 0 as the id when there is no initialized client.
        return IsInitialized ? client_.SteamId : 0;
    }

    public override bool IsCloudEnabledForApp()
    {
        return false;
    }

    public override void ShowSteamLinkPopup(bool ignoreSuppress)
    {
        RaiseOnShowSteamLinkPopup(ignoreSuppress);
    }

    public override void ShowSteamPrepurchasePopup(int flag)
    {
        RaiseOnShowSteamPrepurchasePopup(flag);
    }
}
