/*
 * Plays a click and starts the fade animation. Once the fade image's alpha reaches exactly 1, it
 * loads the scene by build index; Quit closes the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public Image fade;
    public Animator fadeAnim;
    public void LoadScene(int sceneIndex)
    {
        FindObjectOfType<AudioManager>().Play("Click");
        StartCoroutine(Fading(sceneIndex));
    }

    IEnumerator Fading(int sceneIndex)
    {
        fadeAnim.SetBool("Fade", true);

        yield return new WaitUntil(() => fade.color.a == 1);

        SceneManager.LoadScene(sceneIndex);
    }

    public void Quit()
    {
        Application.Quit();
    }

}
