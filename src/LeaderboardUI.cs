/*
 * Shows an online leaderboard and handles two popups that talk to a web API. GetScores downloads
 * the score list and rebuilds one prefab row per entry under contentParent; it runs at Start,
 * every 20 seconds, and after a successful submit. SubmitScore checks name and password locally,
 * then posts the locally saved HighScore. GetMyScore posts credentials and, on success, overwrites
 * the local HighScore with the server's value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;

public class LeaderboardUI : MonoBehaviour
{
    /// <summary>
    /// Field names must match the keys in the server's JSON, because JsonUtility maps by field
    /// name.
    /// </summary>
    [System.Serializable]
    public class ScoreEntry
    {
        public int place;
        public string name;
        public int score;
    }

    /// <summary>
    /// A non-empty error marks a rejected lookup, and score is used only when error is empty.
    /// </summary>
    [System.Serializable]
    public class MyScoreResponse
    {
        public int score;
        public string error;
    }

    [Header("Leaderboard")]
    public GameObject rowPrefab;
    public Transform contentParent;

    [Header("Submit Score Popup")]
    public GameObject submitPopup;
    public TMP_InputField submitNameInput;
    public TMP_InputField submitPasswordInput;
    public TMP_Text submitFeedbackText;

    [Header("My Score Popup")]
    public GameObject myScorePopup;
    public TMP_InputField myScoreNameInput;
    public TMP_InputField myScorePasswordInput;
    public TMP_Text myScoreFeedbackText;

    [Header("Web API")]
    public string apiScores = "https://leaderboard.example/api/cosmicsurvivors/leaderboard/scores";
    public string apiMyScore = "https://leaderboard.example/api/cosmicsurvivors/leaderboard/myscore";

    // ================= VALIDATION =================
    private bool IsValidPassword(string password)
    {
        // Requires at least six characters from letters, digits and the listed symbols. A space or
        // any other character fails, so "abc 123" is rejected.
        if (password.Length < 6)
            return false;

        return System.Text.RegularExpressions.Regex.IsMatch(
            password,
            @"^[a-zA-Z0-9!@#$%^&*()_+\-=]+$"
        );
    }

    private bool IsValidName(string name)
    {
        // Requires at least two characters of letters, digits, underscore or hyphen: "ab" passes
        // and "a.b" fails.
        if (name.Length < 2)
            return false;

        return System.Text.RegularExpressions.Regex.IsMatch(
            name,
            @"^[a-zA-Z0-9_\-]+$"
        );
    }

    // ================= POPUP CONTROL =================
    void Start()
    {
        LoadLeaderboard();
        StartCoroutine(AutoRefresh());
    }

    public void OpenSubmitPopup()
    {
        submitPopup.SetActive(true);
        if (submitFeedbackText != null)
            submitFeedbackText.text = "";
    }

    public void CloseSubmitPopup()
    {
        submitPopup.SetActive(false);
    }

    public void SubmitScore()
    {
        // Only the name is trimmed. The password is checked exactly as typed, so a trailing space
        // makes it invalid.
        string name = submitNameInput.text.Trim();
        string password = submitPasswordInput.text;

        if (!IsValidName(name))
        {
            if (submitFeedbackText != null)
                submitFeedbackText.text = "Invalid name: letters, numbers, _ and - only. Min 2 chars.";
            return;
        }

        if (!IsValidPassword(password))
        {
            if (submitFeedbackText != null)
                submitFeedbackText.text = "Invalid password: min 6 chars, no spaces.";
            return;
        }

        // Submits the best score stored on this device, or 0 if none was ever stored.
        int score = PlayerPrefs.GetInt("HighScore", 0);
        StartCoroutine(PostScore(name, password, score));
        // The popup closes before the request finishes, and PostScore reopens it with the error if
        // sending fails.
        submitPopup.SetActive(false);
    }

    IEnumerator PostScore(string name, string password, int score)
    {
        // The JSON is built by concatenation. The checks above allow no quote or backslash in
        // either string, so neither needs JSON escaping.
        string json =
            "{\"name\":\"" + name + "\"," +
            "\"password\":\"" + password + "\"," +
            "\"score\":" + score + "}";

        using UnityWebRequest req = new UnityWebRequest(apiScores, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);

        req.uploadHandler = new UploadHandlerRaw(bodyRaw);
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SetRequestHeader("Content-Type", "application/json");

        yield return req.SendWebRequest();
        Debug.Log("[POST SCORE] " + req.downloadHandler.text);

        // Result catches connection and HTTP errors. Any other reply counts as success, and its
        // body is only logged.
        if (req.result != UnityWebRequest.Result.Success)
        {
            submitPopup.SetActive(true);
            if (submitFeedbackText != null)
                submitFeedbackText.text = "Submit failed: " + req.error;
            yield break;
        }

        LoadLeaderboard();
    }

    // ================= MY SCORE =================
    public void OpenMyScorePopup()
    {
        myScorePopup.SetActive(true);
        if (myScoreFeedbackText != null)
            myScoreFeedbackText.text = "";
    }

    public void CloseMyScorePopup()
    {
        myScorePopup.SetActive(false);
    }

    public void GetMyScore()
    {
        string name = myScoreNameInput.text.Trim();
        string password = myScorePasswordInput.text;

        if (!IsValidName(name))
        {
            // Invalid input here is only logged; the popup's feedback text stays empty.
            Debug.Log("Invalid name.");
            return;
        }

        if (!IsValidPassword(password))
        {
            Debug.Log("Invalid password.");
            return;
        }

        // The routine reads the fields again, but StartCoroutine runs it up to its first yield
        // immediately, so it sees the same text just validated.
        StartCoroutine(GetMyScoreRoutine());
    }

    IEnumerator GetMyScoreRoutine()
    {
        string json =
            "{\"name\":\"" + myScoreNameInput.text.Trim() + "\"," +
            "\"password\":\"" + myScorePasswordInput.text + "\"}";

        using UnityWebRequest req = new UnityWebRequest(apiMyScore, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);

        req.uploadHandler = new UploadHandlerRaw(bodyRaw);
        req.downloadHandler = new DownloadHandlerBuffer();
        req.SetRequestHeader("Content-Type", "application/json");

        yield return req.SendWebRequest();

        if (req.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("[ERROR] " + req.error);
            yield break;
        }

        MyScoreResponse data =
            JsonUtility.FromJson<MyScoreResponse>(req.downloadHandler.text);

        if (!string.IsNullOrEmpty(data.error))
        {
            if (myScoreFeedbackText != null)
                myScoreFeedbackText.text = "Wrong name or password.";
        }
        else
        {
            // The server's score replaces the local HighScore even when lower, so a later
            // SubmitScore sends that value.
            PlayerPrefs.SetInt("HighScore", data.score);
            PlayerPrefs.Save();
            Debug.Log("[MY SCORE] Highscore loaded: " + data.score);
        }
    }

    // ================= LOAD LEADERBOARD =================
    public void LoadLeaderboard()
    {
        StartCoroutine(GetScores());
    }

    IEnumerator GetScores()
    {
        using UnityWebRequest req = UnityWebRequest.Get(apiScores);
        yield return req.SendWebRequest();

        if (req.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("[ERROR] " + req.error);
            yield break;
        }

        // Old rows are cleared only after a successful response, so a failed refresh keeps the
        // last list on screen.
        foreach (Transform child in contentParent)
            Destroy(child.gameObject);

        ScoreEntry[] scores = JsonHelper.FromJson<ScoreEntry>(req.downloadHandler.text);

        // An empty or missing list becomes a single placeholder row. The row prefab needs children
        // named PlaceText, NameText and ScoreText, each with a TMP_Text.
        if (scores == null || scores.Length == 0)
        {
            GameObject row = Instantiate(rowPrefab, contentParent);
            row.transform.Find("PlaceText").GetComponent<TMP_Text>().text = "-";
            row.transform.Find("NameText").GetComponent<TMP_Text>().text = "No scores yet";
            row.transform.Find("ScoreText").GetComponent<TMP_Text>().text = "-";
            yield break;
        }

        foreach (ScoreEntry entry in scores)
        {
            GameObject row = Instantiate(rowPrefab, contentParent);
            row.transform.Find("PlaceText").GetComponent<TMP_Text>().text = entry.place.ToString();
            row.transform.Find("NameText").GetComponent<TMP_Text>().text = entry.name;
            row.transform.Find("ScoreText").GetComponent<TMP_Text>().text = entry.score.ToString();
        }
    }

    // ================= BACK TO MENU =================
    public void BackToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    // ================= AUTO REFRESH =================
    IEnumerator AutoRefresh()
    {
        while (true)
        {
            // The loop waits first, so the first automatic refresh comes 20 seconds after the one
            // Start triggers. It ends only when this GameObject is deactivated or destroyed.
            yield return new WaitForSeconds(20f);
            LoadLeaderboard();
        }
    }
}
