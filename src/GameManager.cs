/*
 * Acts as the game's hub that survives scene changes. A static constructor finds or creates the
 * single GameManager object. Awake sets up ads, push registration, saved settings, language lines
 * and the sound and particle banks. LoadingData reads player preferences once and, on the first
 * run, routes to the menu through LoadScene, which reads SceneToLoad. SaveProfileOnline posts the
 * stored profile with an MD5 check value and keeps the user id the server returns; it runs again
 * whenever the push registration id changes for an existing profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using SimpleJSON;
using Structs;

public class GameManager : MonoBehaviour {

	public bool DebugGame;
	public DateTime RealTime;

	private static GameManager instance;
	private SoundManager soundManager;
	private MainMenuDirector mainMenuDirector;
	private Structs.GameState gameState;
	private bool DataLoaded;
	private string screenResolution = "HD";
	private string sceneToLoad = string.Empty;
    private string currentLanguage;

	// Options for all the games:
	public bool IsSoundOn;
	public bool IsMusicOn;
	public bool IsShowInterestial;
	public bool IsEnableAds;
	public bool IsFirstTime;

    // Options for this game:
    public bool IsProfileCreated;
    public int idUser;
    public string GUID;
    public string Nick;
    public int Gener;
    public string Comment;
    public string RegID;
    private string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    public GoogleMobileAdBanner BannerAndroid;

    // Game:
    public List <Match> listMatchs = new List<Match>();
    public Match currentMatch;

    // Language
    public List<string> ListTraduction;
    

	/// <summary>
	/// Runs before the first use of any GameManager static member, so Instance is set even when no
	/// scene holds a GameManager; an existing object named GameManager is reused rather than
	/// duplicated.
	/// </summary>
	static GameManager() {
		GameObject gameManager = GameObject.Find("GameManager");
		
		if (gameManager == null) {
			gameManager = new GameObject("GameManager", typeof(GameManager));
		}
		
		instance = gameManager.GetComponent<GameManager>();
	}

	public static GameManager Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
 
        AndroidAdMobController.instance.Init("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        BannerAndroid = AndroidAdMobController.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);

        GCM.Initialize();

        // Receives the push registration id; only a changed id is saved, and an existing profile
        // is re-sent so the server holds the new id.
        GCM.SetRegisteredCallback((string registrationId) =>
        {
            if (!registrationId.Equals(RegID))
            {
                RegID = registrationId;
                PlayerPrefs.SetString("ProfileREGID", RegID);
                if (IsProfileCreated)
                {
                    this.StartCoroutine(this.SaveProfileOnline(null));
                }
            }
        });

        GCM.SetMessageCallback((Dictionary<string, object> table) =>
        {            
            Debug.Log("Message!!!");
            // Expects each push payload to carry a content_text entry, which is shown as a toast.
            GCM.ShowToast(table["content_text"].ToString());
        }
        );

        IsShowInterestial = false;
		LoadingData();
		soundManager = SoundManager.Instance;

		Application.targetFrameRate = 30;
		// A width of 728 pixels or more counts as tablet; the initial HD value lasts only until
		// Awake.
		if (Screen.width >= 728) {
			screenResolution = "tablet";
		} else {
			screenResolution = "movil";
		}
		// Each bank sets its static Instance in its own Awake, so SoundsBank.Instance and
		// ParticlesBank.Instance stay null until these copies exist.
		Instantiate(Resources.Load("Prefabs/General/SoundsBank"));
		Instantiate(Resources.Load("Prefabs/General/ParticlesBank"));
	}

	void Update() {

	}

	/// <summary>
	/// Returns true when a uniform value in 0 to 100 is at most percentage, so 25 wins about a
	/// quarter of calls and 100 or more always wins.
	/// </summary>
	public bool Lotery(float percentage)
	{
		bool result = false;
		float random = UnityEngine.Random.Range(0f,100f);
		if(random <= percentage)
		{
			result = true;
		}
		return result;
	}

    public void NoInternetConnection() {
        GCM.ShowToast("No internet connection, try later.");
    }

    #region md5 Encoder
    /// <summary>
    /// Writes the MD5 digest of the UTF-8 bytes as lowercase hex, each byte padded to two digits
    /// (byte 10 gives 0a), so the 16-byte digest yields 32 characters.
    /// </summary>
    public string GetMd5Hash(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        //create a md5 object
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        //hash bytes to string from hex to string
        string hash = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hash += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        return hash.PadLeft(32, '0');
    }
    #endregion

	public void LoadingData() {

		// Preferences, language and push registration are read only on the first call; later calls
		// go straight to the game-state check.
		if (!DataLoaded)
        {
            // Load all Data about the game:
            IsEnableAds = PlayerPrefsX.GetBool("EnableAds", true);
            IsSoundOn = PlayerPrefsX.GetBool("SoundIsOn", true);
            IsMusicOn = PlayerPrefsX.GetBool("MusicIsOn", true);

            // Load Data of the game
            IsProfileCreated = PlayerPrefsX.GetBool("ProfileCreated", false);
            idUser = PlayerPrefs.GetInt("UserId", 0);
            RegID = PlayerPrefs.GetString("ProfileREGID", string.Empty);
            GUID = SystemInfo.deviceUniqueIdentifier;
            Nick = PlayerPrefs.GetString("ProfileNick", string.Empty);
            Gener = PlayerPrefs.GetInt("ProfileIsMan", 1);
            Comment = PlayerPrefs.GetString("ProfileComment", string.Empty);

            // Verification Language
            if (Application.systemLanguage == SystemLanguage.Spanish)
            { currentLanguage = "ES"; }
            else
            { currentLanguage = "EN"; }

            // Register User on Android
            GCM.Register(SENDER_IDS);

            // Loading Language:
            ListTraduction = new List<string>();
            // Loads Languages/ES or Languages/EN from Resources; the split drops blank lines, so
            // ListTraduction indexes count only non-empty lines.
            TextAsset CurTraduction = Resources.Load("Languages/" + currentLanguage) as TextAsset;
            string DataAsText = CurTraduction.text;
            string[] DataLines = DataAsText.Split(new string[]{ "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in DataLines)
            {
                ListTraduction.Add(line);
            }
            DataLoaded = true;
        }

		// Only while the state is UnKnow: sets the main menu state, names MenuScene as the target
		// and, after a 0.3 second fade to black, opens LoadScene, whose LoadManager then loads
		// SceneToLoad.
		if (GameState == GameState.UnKnow) {
			GameState = GameState.MainMenu;
			sceneToLoad = "MenuScene";
			CameraFade.StartAlphaFade( Color.black, false, 0.3f, 0, ()=>{
				
                Application.LoadLevel ("LoadScene");
			});
		}
    }
    /// <summary>
    ///  Sends the user profile to the server and stores the user id it returns
    /// </summary>
    /// <param name="panel"></param>
    /// <returns></returns>
    public IEnumerator SaveProfileOnline(PanelProfile panel)
    {
        // The check value covers GUID, Nick, Gener and Comment plus a fixed suffix, in that order;
        // regid and language are sent but not hashed.
        string hash = GetMd5Hash(GUID + Nick + Gener.ToString() + Comment + "HASH_SALT_PLACEHOLDER");

        WWWForm form = new WWWForm();
        form.AddField("regid", RegID);
        form.AddField("guid", GUID);
        form.AddField("username", Nick);
        form.AddField("gener", Gener.ToString());
        form.AddField("comment", Comment);
        form.AddField("language", currentLanguage);
        // The os field is 0, 1 or 2 for Android, iPhone or WP8, and is left out on any other
        // platform.
        if (Application.platform == RuntimePlatform.Android) form.AddField("os", 0);
        else if (Application.platform == RuntimePlatform.IPhonePlayer) form.AddField("os", 1);
        else if (Application.platform == RuntimePlatform.WP8Player) form.AddField("os", 2);
        form.AddField("hash", hash);

        Debug.Log("Hash: " + hash);

        WWW hs_post = new WWW("http://www.gamestudio.example/services/sexyup_saveuser.php", form.data);
        float timeelapsed = 0.0f;

        // Waits one frame per pass; after 20 seconds it shows the no-connection toast and stops
        // waiting, and the unfinished request then skips the parsing below.
        while (!hs_post.isDone)
        {
            timeelapsed += Time.deltaTime;
            if (timeelapsed > 20.0f)
            {
                NoInternetConnection();
                break;
            }
            yield return 0;
        }

        if (hs_post.error != null)
        {
            Debug.Log("There was an error posting the user: " + hs_post.error + " | ");
        }
        
        if (hs_post.isDone && hs_post.error == null)
        {
            JSONNode data = JSON.Parse(hs_post.text);
            // A positive ok value is taken as the user id and saved; zero or a non-numeric reply
            // leaves idUser unchanged.
            if (data["ok"].AsInt > 0)
            {
                idUser = data["ok"].AsInt;
                PlayerPrefs.SetInt("UserId", idUser);
            }
        }

        // The panel closes whether the post succeeded, failed or timed out.
        if (panel != null) panel.ClosePanel();
    }

	public string ScreenResolution {
		get {
			return screenResolution;
		}
	}

	public string SceneToLoad {
		get {
			return sceneToLoad;
		}
		set {
			sceneToLoad = value;
		}
	}

	public SoundManager SoundManager {
		get {
			return soundManager;
		}
	}

	public MainMenuDirector MainMenuDirector {
		get {
			return mainMenuDirector;
		}
		set {
			mainMenuDirector = value;
		}
	}

	public Structs.GameState GameState {
		get {
			return gameState;
		}
		set {
			gameState = value;
		}
	}
}
