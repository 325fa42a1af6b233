/*
 * Runs the options window: SetupWindow wires tap handlers for the legal, privacy, terms, help,
 * login and background areas, shows a version label when tuning allows, and sets the audio sliders
 * to the stored levels. WindowRefresh shows or hides the platform group and fills in the player's
 * name. It runs on every frame from Update, on re-entry, and when the login popup's callback
 * fires. Leaderboard and achievement taps go through HandleDelayedOperation, which lets only one
 * call through per 200 ms.
 */
using System;
using System.Text;
using UnityEngine;
using EB.Sparx;


public class Options_Screen : Window
{

    /// <summary>
    /// These are filled in only near the end of SetupWindow; until then the slider change handlers
    /// find them null and return.
    /// </summary>
    GameObject  	musicSlider;
    UISlider 		musicUISlider;
    GameObject 		SFXSlider;
    UISlider 		SFXUISlider;

    //-------------------------------------------------------------------------
    protected override void SetupWindow()
    {
        // The base setup runs first, before any children are searched or handlers attached.
        base.SetupWindow();

        SetupLoginButton();

        BoxCollider box;

        #region LEGAL
        var legalIcon = EB.Util.GetObjectExactMatch(gameObject, "Legal");
        box = EB.Util.FindComponent<BoxCollider>(legalIcon);

        if (box != null)
        {
            // "+=" adds to any listener already on the collider instead of replacing it.
            UIEventListener.Get(box.gameObject).onClick += (GameObject go) =>
            {
                LegalHandler();
            };
        }
        #endregion

        #region PRIVACY
        var privacyIcon = EB.Util.GetObjectExactMatch(gameObject, "Privacy");
        box = EB.Util.FindComponent<BoxCollider>(privacyIcon);

        if (box != null)
        {
            UIEventListener.Get(box.gameObject).onClick += (GameObject go) =>
            {
                PrivacyHandler();
            };
        }
        #endregion

        #region TERMSOFSERVICE
        var TOSIcon = EB.Util.GetObjectExactMatch(gameObject, "TermsOfService");
        box = EB.Util.FindComponent<BoxCollider>(TOSIcon);

        if (box != null)
        {
            UIEventListener.Get(box.gameObject).onClick += (GameObject go) =>
            {
                TOSHandler();
            };
        }
        #endregion

        #region HELP
        var helpIcon = EB.Util.GetObjectExactMatch(gameObject, "Help");
        box = EB.Util.FindComponent<BoxCollider>(helpIcon);

        if (box != null)
        {
            UIEventListener.Get(box.gameObject).onClick += (GameObject go) =>
            {
                HelpHandler();
            };
        }
        #endregion	

        #region BG
        var bg = EB.Util.GetObjectExactMatch(gameObject, "BG");
        box = EB.Util.FindComponent<BoxCollider>(bg);

        if (box != null)
        {
            // A background tap only logs.
            UIEventListener.Get(box.gameObject).onClick += (GameObject go) =>
            {
                Debug.Log("OptionsScreen: this could be used to dismiss any pop-ups (exp a WebView that is internal to the Fast App)");
            };
        }
        #endregion

        // The version label is turned on only when the tuning flag is set and the object is found.
        if (Tuning.Instance.DisplayClientVersionLabel)
        {
            var versionLabel = EB.Util.GetObjectExactMatch(gameObject, "VersionLabel");
            if (versionLabel != null)
            {
                versionLabel.SetActive(true);
                EB.UIUtils.SetLabelContents(gameObject, "VersionLabel", "Version: " + EB.Version.GetVersion());
            }
        }

        //Setup Slider
        WindowRefresh();
        // WindowRefresh runs before the sliders are looked up, so the slider handlers can fire
        // from the UI and find musicUISlider or SFXUISlider still null; they check for that and
        // return.
        musicSlider = EB.Util.GetObjectExactMatch(gameObject, "MusicSlider");
        musicUISlider = EB.Util.FindComponent<UISlider>(musicSlider);

        SFXSlider = EB.Util.GetObjectExactMatch(gameObject, "SFXSlider");
        SFXUISlider = EB.Util.FindComponent<UISlider>(SFXSlider);

        // The sliders start at the stored levels. Calling the change handlers then sends those
        // values back through the same path that UI drags use.
        musicUISlider.value = AudioControl.MusicLevel;
        SFXUISlider.value = AudioControl.SFXLevel;
        OnMusicSliderChange();
        OnSFXSliderChange();

    } //SetupWindow()

    //-------------------------------------------------------------------------
    public override void WindowReEntry()
    {
        base.WindowReEntry();
        WindowRefresh();
    } //WindowReEntry()

    //-------------------------------------------------------------------------
    public void WindowRefresh()
    {
        SetPlatformButtons();
        SetUserName();
    } //WindowRefresh()

    //-------------------------------------------------------------------------
    public void Update()
    {
        // The refresh runs on every frame, so a change in sign-in state shows up without reopening
        // the window; each pass searches the hierarchy by name.
        WindowRefresh();
    } //Update()

    //-------------------------------------------------------------------------
    void SetupLoginButton()
    {
        var loginButton = EB.Util.GetObjectExactMatch(gameObject, "LoginButton");

        var buttonHandler = EB.Util.FindComponent<SharedComponentButtonInputHandler>(loginButton);
        var box = EB.Util.FindComponent<BoxCollider>(loginButton);

        if (box != null)
        {
            // "=" replaces any earlier listener, so only one login handler stays attached.
            UIEventListener.Get(box.gameObject).onClick = (GameObject go) =>
            {
                LoginHandler();
            };
        }

        // The label is set from a localization key, not from literal text.
        buttonHandler.SetLabelContents("ID_UI_OPTIONS_LOGIN");
    } //SetupLoginButton()

    //-------------------------------------------------------------------------
    void SetUserName()
    {
        // With no login manager or auth data, the label is set to an empty string.
        string usernameString = string.Empty;

        if (EB.Sparx.Hub.Instance.LoginManager != null &&
            EB.Sparx.Hub.Instance.LoginManager.AuthData != null)
        {
            usernameString = EB.Sparx.Hub.Instance.LoginManager.AuthData.Email;

            if (string.IsNullOrEmpty(usernameString))
            {
                usernameString = EB.Localizer.GetString("ID_UI_OPTIONS_GUEST");
            }

            // The auth Name, when set, takes the place of the email or guest text chosen above; the
            // result is formatted through ID_UI_OPTIONS_CURRENT_NAME.
            if (!string.IsNullOrEmpty(EB.Sparx.Hub.Instance.LoginManager.AuthData.Name))
            {
                usernameString = EB.Sparx.Hub.Instance.LoginManager.AuthData.Name;
            }
            // For example, with an empty Email and an empty Name, the guest text is the value
            // passed to the format.
            usernameString = EB.Localizer.Format("ID_UI_OPTIONS_CURRENT_NAME", usernameString);
        }

        EB.UIUtils.SetLabelContents(gameObject, "PlayingAsLabel", usernameString);

    } //SetUserName()

    //-------------------------------------------------------------------------
    void SetPlatformButtons()
    {
        // The manager may be null; platformLoggedIn is then false, and both the name label and the
        // platform group are hidden.
        PlatformManagerAbstract platform = EB.Sparx.Hub.Instance.GooglePlayGamesManager;
        string platformName = "GooglePlay";

        var platformObj = EB.Util.GetObjectExactMatch(gameObject, platformName);
        var playingAsLabel = EB.Util.GetObjectExactMatch(gameObject, "PlayingAsLabel");
        bool platformLoggedIn = (platform != null && platform.IsLoggedIn);

        if (playingAsLabel != null)
        {
            // The name label filled in by SetUserName is visible only while the platform is signed
            // in.
            playingAsLabel.SetActive(platformLoggedIn);
        }

        if (platformObj != null)
        {
            platformObj.SetActive(platformLoggedIn);
            if (platformLoggedIn)
            {
                var leaderboardButton = EB.Util.GetObjectExactMatch(gameObject, platformName + "_Leaderboard");
                if (leaderboardButton != null)
                {
                    leaderboardButton.SetActive(true);

                    var box = EB.Util.FindComponent<BoxCollider>(leaderboardButton);
                    if (box != null)
                    {
                        // This runs on every refresh while signed in; assigning with "=" replaces
                        // the listener instead of stacking another each time.
                        UIEventListener.Get(box.gameObject).onClick = (GameObject go) =>
                        {
                            HandleDelayedOperation(EB.SafeAction.Wrap(this, () => {
                                platform.ShowLeaderboardUI();
                            }));
                        };
                    }
                }

                // The object is looked up by this exact name, so the scene object must use the
                // same spelling.
                var achievementsButton = EB.Util.GetObjectExactMatch(gameObject, platformName + "_Achivements");
                if (achievementsButton != null)
                {
                    achievementsButton.SetActive(true);

                    var box = EB.Util.FindComponent<BoxCollider>(achievementsButton);
                    if (box != null)
                    {
                        UIEventListener.Get(box.gameObject).onClick = (GameObject go) =>
                        {
                            HandleDelayedOperation(EB.SafeAction.Wrap(this, () => {
                                platform.ShowAchievementsUI();
                            }));
                        };
                    }
                }
            }
            else
            {
                // While signed out, this log line is written on every refresh, so once per frame.
                Debug.Log("Platform Game Manager Status: " + platformName + " -> " + (platform == null ? "NULL" : platform.IsLoggedIn.ToString()));
            }
        }
    } //SetPlatformButtons()

    //-------------------------------------------------------------------------
    void LegalHandler()
    {
        EB.Debug.Log("LegalHandler");
        // Opens the legal popup on the popup layer with no callbacks.
        WindowManager.Instance.Open(FastWindowLayer.Popup, "Legal_Popup", null, null);
    } //LegalHandler()

    //-------------------------------------------------------------------------
    void PrivacyHandler()
    {
        EB.Debug.Log("PrivacyHandler");
        // Opens the external page through Unity; nothing here checks whether it opened.
        Application.OpenURL("https://privacy.publisher.example/mobile/app/privacy-policy.html");
    } //PrivacyHandler()

    //-------------------------------------------------------------------------
    void TOSHandler()
    {
        EB.Debug.Log("TOSHandler");
        Application.OpenURL("https://www.publisher.example/terms-of-service");
    } //TOSHandler()

    //-------------------------------------------------------------------------
    void LoginHandler()
    {
        // The callback passed to Open runs WindowRefresh, so the name and platform buttons reflect
        // any login change.
        WindowManager.Instance.Open(FastWindowLayer.Popup, "LoginOptions", null,
            EB.SafeAction.Wrap<WindowManager.WindowInfo>(this, (obj) => WindowRefresh()));
    } //LoginHandler()

    //-------------------------------------------------------------------------
    void HelpHandler()
    {
        // On an error there is no address to open.
        EB.Sparx.Hub.Instance.GetManager<LoginManager>().GetSupportUrl((err, url) => {
            if (err != null)
            {
                EB.Debug.LogError("HelpHandler: no support url: " + err);
                return;
            }
            // The address comes from the login manager's callback and is opened only when there is
            // no error.
            Application.OpenURL(url);
        });
    } //HelpHandler()

    //-------------------------------------------------------------------------
    public void OnMusicSliderChange()
    {
        if (musicUISlider == null) { return; }
        // The slider value goes straight into AudioControl with no scaling.
        AudioControl.MusicLevel = musicUISlider.value;
    } //OnMusicSliderChange()

    //-------------------------------------------------------------------------
    public void OnSFXSliderChange()
    {
        if (SFXUISlider == null) { return; }
        AudioControl.SFXLevel = SFXUISlider.value;
    } //OnSFXSliderChange()

    //-------------------------------------------------------------------------
    private bool _leavingApp = false;
    /// <summary>
    /// Runs the action after a 200 ms delay and drops any request made while one is pending. This
    /// collapses double taps into a single call.
    /// </summary>
    private void HandleDelayedOperation(EB.Action action)
    {
        // For example, taps at 0 ms and 100 ms run the action once, at about 200 ms. A tap after
        // the timer has fired starts a new delay.
        if (_leavingApp || action == null) return;

        _leavingApp = true;
        EB.Coroutines.SetTimeout(EB.SafeAction.Wrap(this, () =>
        {
            // The flag is cleared before the action runs, so the action itself may queue another
            // delayed call.
            _leavingApp = false;
            if (action != null)
                action();
        }), 200);
    }
} //Options_Screen()
