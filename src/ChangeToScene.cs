/*
 * Loads a scene by build index or by name through SceneManager, replacing open scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeToScene : MonoBehaviour {
	void Start () {
    }

	public  void ChangeTo (int scene) {
        SceneManager.LoadScene(scene);
        
    }

    public void ChangeToString(string scene) {

        SceneManager.LoadScene(scene);
    }
}
