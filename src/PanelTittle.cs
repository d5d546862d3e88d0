/*
 * Drives the title screen. Each time it is enabled, it hides the profile panel. It then opens the
 * profile panel for a first-time user, or re-sends the stored profile online with a null caller.
 * It also shows the Android banner. Escape quits the app. Play and Ranking fade to black before
 * the director switches panels.
 */
using UnityEngine;

public class PanelTittle : MonoBehaviour
{
    
    private GameManager gameManager;

    public PanelProfile panelProfile;

    private void OnEnable ( )
    {
        gameManager = GameManager.Instance;
        panelProfile.gameObject.SetActive ( false );

        if ( !gameManager.IsProfileCreated )
        {
            panelProfile.ShowPanel ( );
        }
        else 
        {
            // A null caller is passed here, while ButtonOk passes its own panel.
            StartCoroutine ( gameManager.SaveProfileOnline ( null ) );
        }
        gameManager.BannerAndroid.Show ( );
    }

    private void Update ( )
    {
        if ( Input.GetKeyDown ( KeyCode.Escape ) )
        {
            Application.Quit ( );
        }
    }

    public void ButtonPlay ( )
    {
        // The panel switch runs in the callback, only after the 0.7-second fade to black.
        CameraFade.StartAlphaFade ( Color.black , false , 0.7f , 0 , () => {
            gameManager.MainMenuDirector.ActivatePanel ( "Select" );
        } );
    }

    public void ShowProfile ( )
    {
        panelProfile.inputNick.value = gameManager.Nick;
        panelProfile.inputComment.value = gameManager.Comment;
        panelProfile.ShowPanel ( );
    }

    public void ButtonRate ( )
    {
        Application.OpenURL ( "market://details?id=com.Bellera.SexyUp" );
    }

    public void ButtonRanking ( )
    {
        CameraFade.StartAlphaFade ( Color.black , false , 0.7f , 0 , () => {
            gameManager.MainMenuDirector.ActivatePanel ( "Ranking" );
        } );
    }

}
