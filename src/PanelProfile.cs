/*
 * Runs a profile form stored in the shared GameManager. ShowPanel fades the panel in, fills the
 * nick, gender toggles and comment from GameManager, and shows the back button only once a profile
 * exists. ButtonOk checks that the nick is not empty, copies the form into GameManager, writes it
 * to PlayerPrefs, shows the submit panel and starts GameManager.SaveProfileOnline with this panel.
 * ClosePanel fades out and deactivates through a tween callback. IsWorking blocks repeat submits
 * until ShowPanel or ClosePanel clears it.
 */
using UnityEngine;
using System;

public class PanelProfile : MonoBehaviour
{

    private GameManager gameManager;
    private UIPanel Panel;
    private bool IsWorking;

    public UIInput inputNick;
    public UIInput inputComment;
    public UIToggle toggleMan;
    public UIToggle toggleWoman;
    public GameObject ButtonBack;
    public UIPanel PanelSubmit;

    private void Start ( )
    {
        gameManager = GameManager.Instance;
        Panel = GetComponent<UIPanel>();
    }

    private void Update ( )
    {
        
    }

    public void ShowPanel ( )
    {
        // Callers such as PanelTittle.OnEnable can reach ShowPanel before Start has run, so both
        // references are fetched again here.
        Panel = GetComponent<UIPanel> ( );
        gameManager = GameManager.Instance;

        PanelSubmit.gameObject.SetActive ( false );
        gameObject.SetActive ( true );
        // Without an existing profile there is no back button, so a first-time user has to submit
        // the form.
        ButtonBack.SetActive ( gameManager.IsProfileCreated  );
        Panel.alpha = 0f;

        TweenAlpha.Begin ( gameObject , 0.5f , 1f );

        inputNick.value = gameManager.Nick;
        // Gener 1 marks the man toggle and 2 the woman toggle; any other value leaves both toggles
        // off.
        toggleMan.startsActive = (gameManager.Gener == 1);
        toggleWoman.startsActive = (gameManager.Gener == 2);
        inputComment.value = gameManager.Comment;
        IsWorking = false;
    }

    public void ClosePanel ( )
    {
        TweenAlpha tween = TweenAlpha.Begin ( gameObject , 0.5f , 0f );
        tween.eventReceiver = gameObject;
        // The tween calls DesactivePanel by name when the fade to zero ends, so renaming that
        // method stops the panel from deactivating.
        tween.callWhenFinished = "DesactivePanel";
        IsWorking = false;
    }

    public void ButtonOk ( )
    {
        if ( !IsWorking )
        {
            // An empty nick only shows a translated toast (entry 51) and saves nothing.
            if ( inputNick.value.Equals ( string.Empty ) )
            {
                GCM.ShowToast ( gameManager.ListTraduction [ 51 ] );
            }
            else
            {
                PanelSubmit.gameObject.SetActive ( true );

                Debug.Log ( gameManager.GUID );

                gameManager.Nick = inputNick.value;

                // Only the man toggle is read, so any state other than man is stored as 2.
                if ( toggleMan.value )
                    gameManager.Gener = 1;
                else
                    gameManager.Gener = 2;

                gameManager.Comment = inputComment.value;
                gameManager.IsProfileCreated = true;

                PlayerPrefs.SetString ( "ProfileGUID" , gameManager.GUID );
                PlayerPrefs.SetString ( "ProfileNick" , gameManager.Nick );
                PlayerPrefs.SetInt ( "ProfileIsMan" , gameManager.Gener );
                PlayerPrefs.SetString ( "ProfileComment" , gameManager.Comment );
                PlayerPrefsX.SetBool ( "ProfileCreated" , gameManager.IsProfileCreated );

                // Set before the coroutine starts, so further clicks are ignored while the save
                // runs.
                IsWorking = true;

                StartCoroutine ( gameManager.SaveProfileOnline ( this ) );
            }
        }
    }

    private void DesactivePanel ( )
    {
        gameObject.SetActive ( false );
    }


}
