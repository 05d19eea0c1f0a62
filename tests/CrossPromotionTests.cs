/*
 * Drives the cross-promotion panel end to end. Scene writes an image and a semicolon-separated ad
 * file into a local web folder, points GameLoader at the ad file, and builds the message box and
 * the panel, keeping the panel's widgets in fields for assertions. The tests load the ad, give the
 * local fetch a short run, show the panel, and check the parsed text, the loaded texture and the
 * message-box gate in front of the game link. They also cover an ad line that does not parse and
 * falls back to defaults, and an image that fails so the ad reports not ready.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CrossPromotionTests : WorldTest
{
    /// <summary>
    /// Payload served as promo.png; the panel test expects EncodeToPNG of the loaded texture to
    /// give exactly these bytes back.
    /// </summary>
    static readonly byte[] Image = { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3 };

    DRAVATROMessageBox mBox;
    UIWidget mRoot;
    UITexture mTexture;
    UILabel mTitle;
    UILabel mGameName;
    UILabel mExplanation;

    /// <summary>The scene: GameLoader linking the ad file, the message box and the panel. The
    /// image is served from another folder than the texture cache.</summary>
    DRAVATROCrossPromotionUI Scene(string adFile)
    {
        string web = Path.Combine(Engine.DataPath, "web");
        Directory.CreateDirectory(web);
        File.WriteAllBytes(Path.Combine(web, "promo.png"), Image);
        // WEB in the ad text becomes the folder's file URL, so the image entry points at the file
        // just written.
        File.WriteAllText(Path.Combine(web, "ad.txt"), adFile.Replace("WEB", "file://" + web));
        // The loader is disabled so its own Unity startup callbacks do not run; only the link
        // field is used.
        Make<GameLoader>("GameLoader", g => { g.enabled = false; g.mDRAVATROCrosspromotionLink = "file://" + Path.Combine(web, "ad.txt"); });
        mBox = Make<DRAVATROMessageBox>("MessageBox", b =>
        {
            b.MenuRoot = Make<UIWidget>("Root", null, b.transform);
            b.MessageLabel = Make<UILabel>("Message", null, b.MenuRoot.transform);
            b.OkButton = Make<UIWidget>("Ok", null, b.MenuRoot.transform);
            b.OkCancelButtons = Make<UIWidget>("OkCancel", null, b.MenuRoot.transform);
        });
        return Make<DRAVATROCrossPromotionUI>("CrossPromotion", ui =>
        {
            // Chained assignments wire each widget into the panel and keep it in a test field at
            // the same time.
            ui.MenuRoot = mRoot = Make<UIWidget>("Root", null, ui.transform);
            ui.OtherGameTexture = mTexture = Make<UITexture>("Texture", null, mRoot.transform);
            ui.Title = mTitle = Make<UILabel>("Title", null, mRoot.transform);
            ui.GameName = mGameName = Make<UILabel>("GameName", null, mRoot.transform);
            ui.Explanation = mExplanation = Make<UILabel>("Explanation", null, mRoot.transform);
        });
    }

    [Fact]
    public void PanelShowsTheLoadedAdAndOpensTheGameOnlyAfterOk()
    {
        // The ad fields in order are the game link, image, title, game name, explanation and
        // package, followed by two numbers.
        DRAVATROCrossPromotionUI ui = Scene("https://example.com/game;WEB/promo.png;TITLE;GAME;ABOUT;com.example.game;50;2");
        List<bool> loaded = new List<bool>();
        // The first load goes through Instance and needs a run to finish. The second load, made
        // directly on ui, reports true synchronously because the ad is already loaded.
        DRAVATROCrossPromotionUI.Instance.LoadInterstitialAd(loaded.Add);
        Engine.Run(0.1f);
        Assert.Equal(new[] { true }, loaded);
        ui.LoadInterstitialAd(loaded.Add);
        Assert.Equal(new[] { true, true }, loaded);

        ui.ShowInterstitialAd(Vector3.zero);
        Engine.Run(0.3f);
        Assert.True(ui.IsOpened() && mRoot.gameObject.activeSelf);
        Assert.Equal(1f, mRoot.alpha);
        // The texture shown must carry exactly the served bytes.
        Assert.Equal(Image, ((Texture2D)mTexture.mainTexture).EncodeToPNG());
        Assert.Equal(new[] { "TITLE", "GAME", "ABOUT" }, new[] { mTitle.text, mGameName.text, mExplanation.text });

        // Download asks through the box first: Cancel opens nothing, and a second try confirmed
        // with OK opens only the ad's game link.
        ui.OnDownloadButtonClicked();
        Engine.Run(0.4f);
        Assert.True(mBox.OkCancelButtons.gameObject.activeSelf);
        mBox.OnCancelButtonClicked();
        Engine.Run(0.4f);
        Assert.Empty(Engine.OpenedURLs);
        ui.OnDownloadButtonClicked();
        Engine.Run(0.4f);
        mBox.OnOkButtonClicked();
        Engine.Run(0.4f);
        Assert.Equal(new[] { "https://example.com/game" }, Engine.OpenedURLs);

        ui.OnCloseButtonClicked();
        Engine.Run(0.3f);
        Assert.False(ui.IsOpened() || mRoot.gameObject.activeSelf);
        // No exception may be recorded anywhere in the flow.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AdFileThatDoesNotParseShowsTheDefaults()
    {
        // Only three fields are given, so parsing fails; the load still reports true and the title
        // captured before loading is what the panel shows.
        DRAVATROCrossPromotionUI ui = Scene("https://example.com/game;WEB/promo.png;TITLE");
        string title = DRAVATROCrossPromotion.Instance.mTitle;
        List<bool> loaded = new List<bool>();
        ui.LoadInterstitialAd(loaded.Add);
        Engine.Run(0.1f);
        Assert.Equal(new[] { true }, loaded);
        ui.ShowInterstitialAd(Vector3.zero);
        Assert.Equal(title, mTitle.text);
    }

    /// <summary>
    /// A missing file and a file that is not an image must both fail the load.
    /// </summary>
    [Theory]
    [InlineData("missing.png")]
    [InlineData("text.png")]
    public void AdWhoseTextureFailsIsNotReadyAndNotShown(string image)
    {
        DRAVATROCrossPromotionUI ui = Scene("https://example.com/game;WEB/" + image + ";TITLE;GAME;ABOUT;com.example.game;50;2");
        // Written after Scene, so text.png exists for the second case.
        File.WriteAllText(Path.Combine(Engine.DataPath, "web", "text.png"), "not an image");
        List<bool> loaded = new List<bool>();
        ui.LoadInterstitialAd(loaded.Add);
        Engine.Run(0.1f);
        Assert.Equal(new[] { false }, loaded);
        // A failed texture leaves no file under DataPath.
        Assert.False(File.Exists(Path.Combine(Engine.DataPath, image)));
        ui.ShowInterstitialAd(Vector3.zero);
        Assert.False(mRoot.gameObject.activeSelf);
    }
}
