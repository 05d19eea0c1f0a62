/*
 * Shows and hides an exit-game dialog by fading MenuRoot between 0 and 1, while also toggling its
 * active state, position and the opened flag. It sets the GameLoader dialog state to ExitGame on
 * show and to Nothing on hide. HideWidget runs only in the fade-out's completion callback, so the
 * menu stays active until the fade-out completes.
 */
using UnityEngine;

public class ExitGameManager : MonoBehaviour {
    public UIWidget MenuRoot;

    private bool mOpened = false;
    private float mTransititionTime = 0.1f;
    
    public void FadeInUI (float time, float delay, System.Action onComplete)
    {
        ShowWidget();
        new TweenedFadeTransition(MenuRoot, 0.0f, 1.0f, time, delay, () => {
            if (onComplete != null)
                onComplete ();
        });
    }
    
    public void FadeOutUI(float time, float delay, System.Action onComplete)
    {
        // An inactive menu is not faded, so onComplete is never invoked in that case.
        if (MenuRoot.gameObject.activeInHierarchy) {           
            new TweenedFadeTransition(MenuRoot, 1.0f, 0.0f, time, delay, () => {
                HideWidget ();
                if (onComplete != null)
                    onComplete ();
            });
        }
    }

    public void OnCloseButtonClicked() 
    {
        FadeOutUI (0.2f, 0.0f, null);
        PlayButtonSound (0);
    }        
    
    void HideWidget() {
        DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.Nothing;
        MenuRoot.gameObject.SetActive(false);
        // The menu is parked at Config.Menu.DownPos while hidden; ShowWidget moves it back to the
        // origin.
        MenuRoot.transform.localPosition = Config.Menu.DownPos;
        mOpened = false;
    }
    
    void ShowWidget() {
        DRAVATROSingleManager<GameLoader>.Instance.DialogState = GameLoader.EDialogState.ExitGame;
        MenuRoot.gameObject.SetActive(true);
        MenuRoot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        mOpened = true;
    }

    void Awake()
    {
        mOpened = false;
    }

    void Start() 
    {
        // Hides the menu without HideWidget, leaving DialogState untouched at startup.
        MenuRoot.gameObject.SetActive (false);        
    }
    
    public void OnCancelButtonClicked()
    {
        // Cancel shares the close path: a 0.2 second fade-out plus a button sound.
        OnCloseButtonClicked();
    }

    public void OnQuitButtonClicked()
    {        
        new DelayedInvoke(this, 
                          0.5f, 
                          () => {
                              Application.Quit();
                          });               
    }

    void PlayButtonSound(int type)
    {
        DRAVATROSingleManager<SoundController>.Instance.PlayButtonSound();
    }
}
