/*
 * Checks the exit and privacy dialogs, the localisation tables and the encoded save data against
 * the simulated engine from WorldTest. Each test builds its objects with Make, moves time forward
 * with Engine.Step or Engine.Run, and asserts on widget visibility, alpha, dialog or menu state,
 * opened URLs and quit requests. Fade timings are checked by running a little past the value
 * passed to FadeInUI. Quit timings are checked on both sides of the half-second delay.
 */
using DRAVATROGames.Daleel;
using UnityEngine;
using Xunit;

public class CoreTests : WorldTest
{
    /// <summary>
    /// Bare UIWidget, optionally parented; a null setup action leaves every field at its default.
    /// </summary>
    static UIWidget Widget(string name, Transform parent = null)
    {
        return Make<UIWidget>(name, null, parent);
    }

    /// <summary>
    /// The root is created before the box so the setup lambda can capture it; the label and both
    /// button groups are parented under it, so hiding the root hides them too.
    /// </summary>
    static DRAVATROMessageBox MessageBox()
    {
        UIWidget root = Widget("MessageRoot");
        return Make<DRAVATROMessageBox>("MessageBox", m =>
        {
            m.MenuRoot = root;
            m.MessageLabel = Make<UILabel>("Message", null, root.transform);
            m.OkButton = Widget("Ok", root.transform);
            m.OkCancelButtons = Widget("OkCancel", root.transform);
        });
    }

    [Fact]
    public void ExitDialogFadesInAndOutAndQuitsHalfASecondLater()
    {
        UIWidget root = Widget("ExitRoot");
        ExitGameManager exit = Make<ExitGameManager>("Exit", e => e.MenuRoot = root);
        // One step runs startup, after which the dialog root must be hidden.
        Engine.Step();
        Assert.False(root.gameObject.activeSelf);

        // The dialog state switches to ExitGame at once; the 0.3 s run is longer than the 0.2
        // passed in, so the fade has finished and alpha is exactly 1.
        exit.FadeInUI(0.2f, 0f, null);
        Assert.Equal(GameLoader.EDialogState.ExitGame, GameLoader.Instance.DialogState);
        Engine.Run(0.3f);
        Assert.True(root.gameObject.activeSelf);
        Assert.Equal(1f, root.alpha);

        // Cancel keeps the ExitGame state until the fade-out completes; only then is the root
        // hidden and the state back to Nothing.
        exit.OnCancelButtonClicked();
        Assert.Equal(GameLoader.EDialogState.ExitGame, GameLoader.Instance.DialogState);
        Engine.Run(0.3f);
        Assert.False(root.gameObject.activeSelf);
        Assert.Equal(GameLoader.EDialogState.Nothing, GameLoader.Instance.DialogState);

        // 0.4 s after the click no quit has been requested; by 0.6 s it has, which brackets the
        // half-second delay.
        exit.OnQuitButtonClicked();
        Engine.Run(0.4f);
        Assert.False(Engine.QuitRequested);
        Engine.Run(0.2f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ConsentDialogCallsAcceptAfterItsFadeOutAndPolicyAtOnce()
    {
        UIWidget root = Widget("PrivacyRoot");
        PrivacyDialog dialog = Make<PrivacyDialog>("Privacy", d => d.RootWidget = root);
        Engine.Step();
        Assert.False(root.gameObject.activeSelf);

        int accepted = 0;
        int policy = 0;
        // The last two arguments are the accept and policy callbacks; IsOpen is true straight
        // away, before any time passes.
        dialog.FadeInUI(0.2f, 0f, null, () => accepted++, () => policy++);
        Assert.True(dialog.IsOpen());
        Engine.Run(0.3f);
        Assert.Equal(1f, root.alpha);

        // The policy callback fires synchronously, with no run in between.
        dialog.OnPrivacyPolicyButtonClicked();
        Assert.Equal(1, policy);

        // Accept closes the dialog at once, but the accept callback waits until the 0.3 s run has
        // finished the fade-out.
        dialog.OnAcceptButtonClicked();
        Assert.False(dialog.IsOpen());
        Assert.Equal(0, accepted);
        Engine.Run(0.3f);
        Assert.Equal(1, accepted);
        Assert.False(root.gameObject.activeSelf);

        // Quit from this dialog is also delayed, so 0.6 s is run before checking.
        dialog.OnQuitButtonClicked();
        Engine.Run(0.6f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void InGamePrivacyDialogOpensThePolicyOnlyOnOkAndWithdrawClearsConsent()
    {
        // The loader carries the policy link that the OK path opens later.
        GameLoader loader = Make<GameLoader>("GameLoader", g => g.mPrivacyPolicyLink = "file:///policy.html");
        DRAVATROMessageBox box = MessageBox();
        UIWidget root = Widget("PrivacyGameRoot");
        PrivacyDialogGame dialog = Make<PrivacyDialogGame>("PrivacyGame", d => d.RootWidget = root);
        Engine.Step();

        // This dialog sets the loader's MenuState to Privacy rather than changing DialogState.
        dialog.FadeInUI(0.1f, 0f, null);
        Assert.Equal(GameLoader.EMenuState.Privacy, loader.MenuState);

        // The policy button asks through the message box with OK and Cancel shown. Cancel opens
        // nothing, and the box root is hidden once its fade ends.
        dialog.OnPrivacyPolicyButtonClicked();
        Engine.Run(0.5f);
        Assert.True(box.OkCancelButtons.gameObject.activeSelf);
        Assert.False(box.OkButton.gameObject.activeSelf);
        box.OnCancelButtonClicked();
        Engine.Run(0.5f);
        Assert.Empty(Engine.OpenedURLs);
        Assert.False(box.MenuRoot.gameObject.activeSelf);

        // Second round: OK opens the loader's link exactly once.
        dialog.OnPrivacyPolicyButtonClicked();
        Engine.Run(0.5f);
        box.OnOkButtonClicked();
        Engine.Run(0.5f);
        Assert.Equal(new[] { "file:///policy.html" }, Engine.OpenedURLs);

        // Close directly followed by FadeInUI. After 0.5 s the dialog is open and fully opaque, so
        // the reopen wins over the pending fade-out.
        dialog.OnCloseButtonClicked();
        dialog.FadeInUI(0.1f, 0f, null);
        Engine.Run(0.5f);
        Assert.True(root.gameObject.activeSelf && dialog.IsOpen());
        Assert.Equal(1f, root.alpha);

        // Close puts MenuState back to MainMenu synchronously; hiding waits for the fade.
        dialog.OnCloseButtonClicked();
        Assert.Equal(GameLoader.EMenuState.MainMenu, loader.MenuState);
        Engine.Run(0.5f);
        Assert.False(root.gameObject.activeSelf);

        // Consent is set first and the cache cleared, so the getter reads what withdraw stored
        // rather than a cached value. Withdraw then also leads to a quit 0.6 s later.
        PlayerData.Instance.PrivacyPolicyAccepted = true;
        dialog.OnWithdrawButtonClicked();
        PlayerPrefsCryp.ClearCache();
        Assert.False(PlayerData.Instance.PrivacyPolicyAccepted);
        Engine.Run(0.6f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LocalisationGivesBothLanguagesAndPlacesTheNumber()
    {
        DRAVATROLocalisation text = DRAVATROLocalisation.Instance;
        // Init must run before any lookup. Without SetLanguage the English strings are returned;
        // SetLanguage(1) switches to the second table.
        text.Init();
        Assert.Equal("DRIVE 3 LAPS", text.DriveXLaps("3"));
        Assert.Equal("Drift", text.Drift(false));
        Assert.Equal("Log in", text.LogIn());
        // The quit message is picked from a set, so only membership is checked.
        Assert.Contains(text.GetQuitMessage(), new[] { "Leaving? You must be kidding.", "For boring works and studies get outta here",
            "Please don't leave...", "Go ahead. I don't care!", "Exit to Android ?", "Support developer. For better updates, tell friends about this game",
            "You want to quit. Ok I understand. Drive safely in traffic and be careful to the motorcycles" });
        // The race tip is one of the garage help sections. The sections are joined by a blank line
        // and a tab, so splitting on that gives five parts.
        Assert.Contains(text.GetRaceTip(), text.GetGarageHelp());
        Assert.Equal(5, text.GetGarageHelp().Split("\n\n\t").Length);

        text.SetLanguage(1);
        Assert.Equal("3 TUR SUR", text.DriveXLaps("3"));
        // In this language the number comes first, while English puts it mid-phrase.
        Assert.Equal("10 KAYDIR", text.DoXDrift("10"));
        Assert.Equal("YANLAMA", text.Drift());
    }

    [Fact]
    public void SavedDataIsReadBackFromTheFileAndATamperedValueGivesTheDefault()
    {
        // Fresh defaults: ads on, no cash and full music level.
        PlayerData data = PlayerData.Instance;
        Assert.True(data.AdsEnabled);
        Assert.Equal(0, data.Cash);
        Assert.Equal(1f, data.MusicLevel);

        data.Cash = 1234;
        data.AdsEnabled = false;
        data.SoundLevel = 0.5f;
        // Values are stored encoded, so the raw Cash entry is not the plain number.
        Assert.NotEqual("1234", PlayerPrefs.GetString("Cash", ""));
        // Clearing the cache forces the next getter to decode from PlayerPrefs.
        PlayerPrefsCryp.ClearCache();
        Assert.Equal(1234, data.Cash);

        // Engine.Reset followed by ClearCache shows that the values come back from the backing
        // file, not only from memory.
        Engine.Reset();
        PlayerPrefsCryp.ClearCache();
        Assert.Equal(1234, data.Cash);
        Assert.False(data.AdsEnabled);
        Assert.Equal(0.5f, data.SoundLevel);

        // An entry that is not base64 and one encoded with another password both give the default
        // (0 cash, ads on) rather than throwing.
        PlayerPrefs.SetString("Cash", "not base64 !");
        PlayerPrefs.SetString("AdsEnabled", XOREncryptionDecryption.Encode("0", "another password"));
        PlayerPrefsCryp.ClearCache();
        Assert.Equal(0, data.Cash);
        Assert.True(data.AdsEnabled);
    }
}
