/*
 * Shows the white panel and starts an alpha fade on it.
 */
using System;

public class UIManager : DRAVATROSingleManager<UIManager>
{
    public UIWidget WhitePanel;

    public void FadeWhitePanel(float from, float to, float duration, float delay, Action onComplete)
    {
        // Activated first, because the fade starts a coroutine on the panel and Unity refuses to
        // start one on an inactive object.
        WhitePanel.gameObject.SetActive(true);
        new TweenedFadeTransition(WhitePanel, from, to, duration, delay, onComplete);
    }
}
