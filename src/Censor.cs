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

    public Censor()
    {
        string path = "Assets/swearWords.csv";

        // The path resolves against the process working directory when Unity constructs the
        // component.
        badWords = File.ReadAllText(path).Split(',');
    }
}
