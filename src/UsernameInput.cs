/*
 * Keeps a username saved in PlayerPrefs in step with a UI input field. The object survives scene
 * loads, and each time Client_Lobby loads it finds that scene's field, re-attaches the change
 * listener and restores the saved name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UsernameInput : MonoBehaviour
{
    [HideInInspector]
    public string username;
    private InputField inputField;

    private void Awake()
    {
        // Found in Awake so the field is set before Start attaches the listener.
        inputField = GameObject.Find("UsernameInputField").GetComponent<InputField>(); 
    }

    // Use this for initialization
    void Start ()
    {
        DontDestroyOnLoad(gameObject);
        inputField.onValueChanged.AddListener((string a) => { ApplyUsername(); });
        if (PlayerPrefs.GetString("Username") != string.Empty)
        {
            inputField.text = PlayerPrefs.GetString("Username");
            // Also shows the saved name on the field's second child's Text.
            inputField.transform.GetChild(1).gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("Username");
        }
    }

    public void ApplyUsername()
    {
        // Edits are copied and saved only while username is not null.
        if (username != null)
        {
            username = inputField.text;
            PlayerPrefs.SetString("Username", username);
        }
    }
    void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Client_Lobby")
        {       
            // The lobby scene has its own field, so the reference and listener are set up again.
            inputField = GameObject.Find("UsernameInputField").GetComponent<InputField>();
            inputField.onValueChanged.AddListener((string a) => { ApplyUsername(); });
            if (PlayerPrefs.GetString("Username") != string.Empty)
            {
                inputField.text = PlayerPrefs.GetString("Username");
            }
        }
    }
}
