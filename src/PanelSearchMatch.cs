/*
 * Lets the player pick a sex and asks a web service to create a match. OnEnable clears the choice
 * and the button scales. ClickSexMan and ClickSexWoman enlarge the chosen button and record 1 or
 * 2. SearchMatch does nothing until a choice is made, then shows the searching label and runs
 * SearchOpponent. SearchOpponent posts the user id, the choice and an MD5 hash, then on success
 * refreshes PanelSelectMatch.
 */
using UnityEngine;
using System.Collections;

public class PanelSearchMatch : MonoBehaviour
{

    private GameManager gameManager;

    public UILabel LabelSearch;
    public GameObject ButtonSexMan;
    public GameObject ButtonSexWoman;

    private int SexSelected;

    private void Start ( )
    {
        gameManager = GameManager.Instance;
    }

    private void Update ( )
    {

    }

    void OnEnable ( )
    {
        LabelSearch.gameObject.SetActive ( false );
        SexSelected = 0;

        ButtonSexMan.transform.localScale = Vector3.one;
        ButtonSexWoman.transform.localScale = Vector3.one;
    }

    public void OnClose ( )
    {
        gameObject.SetActive ( false );
    }

    public void ClickSexMan ( )
    {
        ButtonSexMan.transform.localScale = new Vector3 ( 1.2f , 1.2f , 1.0f );
        ButtonSexWoman.transform.localScale = Vector3.one;
        SexSelected = 1;
    }

    public void ClickSexWoman ( )
    {
        ButtonSexMan.transform.localScale = Vector3.one;
        ButtonSexWoman.transform.localScale = new Vector3 ( 1.2f , 1.2f , 1.0f );
        SexSelected = 2;
    }

    public void SearchMatch ( )
    {
        // Zero means no choice has been made since the last OnEnable.
        if ( SexSelected == 0 ) return;

        LabelSearch.gameObject.SetActive ( true );

        StartCoroutine ( SearchOpponent ( ) );
    }

    IEnumerator SearchOpponent ( )
    {
        // The hashed text is the user id, then the choice, then a fixed suffix; for example,
        // idUser 42 with choice 2 starts with "422".
        string hash = gameManager.GetMd5Hash ( gameManager.idUser.ToString ( ) + SexSelected.ToString ( ) + "HASH_SALT_PLACEHOLDER" );

        WWWForm form = new WWWForm ( );

        form.AddField ( "iduser" , gameManager.idUser.ToString ( ) );
        form.AddField ( "gener" , SexSelected.ToString ( ) );
        form.AddField ( "hash" , hash );

        WWW hs_post = new WWW ( "http://www.studio.example/services/sexyup_creatematch.php" , form.data );

        // Polls once per frame and adds up deltaTime. After more than 20 seconds it reports no
        // connection, hides the label and stops waiting, so the isDone block below is skipped.
        float timeelapsed = 0.0f;
        while (!hs_post.isDone)
        {
            timeelapsed += Time.deltaTime;
            if ( timeelapsed > 20 )
            {
                gameManager.NoInternetConnection ( );
                LabelSearch.gameObject.SetActive ( false );
                break;
            }
            yield return 0;
        }

        if ( hs_post.error != null )
            Debug.Log ( "There was an error getting the high score: " + hs_post.error );

        if ( hs_post.isDone )
        {
            var N = SimpleJSON.JSON.Parse ( hs_post.text );

            Debug.Log ( hs_post.text );

            // Either a transport error or an "ok" value of 0 hides the label and shows toast entry
            // 50.
            if ( hs_post.error != null || N [ "ok" ].AsInt == 0 )
            {
                LabelSearch.gameObject.SetActive ( false );
                GCM.ShowToast ( gameManager.ListTraduction [ 50 ] );
                yield break;
            }

            // On success, PanelSelectMatch.OnEnable is called directly to reload its contents.
            gameManager.MainMenuDirector.PanelSelectMatch.OnEnable ( );
        }
    }
}
