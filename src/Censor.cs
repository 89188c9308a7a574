using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class Censor : MonoBehaviour
{
    string[] badWords;

    /// <summary>
    /// Exact, case-sensitive match against the comma-split list; a match clears the input field.
    /// </summary>
    public void CheckIfBad(string word)
    {
        List<string> words = new List<string>(badWords);

        if (words.Contains(word))
            GetComponent<TMP_InputField>().text = "";
    }

    void Awake()
    {
        // StreamingAssets is copied into a built player, unlike the rest of the Assets folder.
        string path = Path.Combine(Application.streamingAssetsPath, "swearWords.csv");

        badWords = File.ReadAllText(path).Split(',');
    }
}
