using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MySeceneManage : MonoBehaviour
{
    public string CurrentSeceneName;
    /// <summary>
    /// Static, so one entry per scene name lives across scene loads while its manager does; a later
    /// copy for a name already present destroys itself before subscribing.
    /// </summary>
    static Dictionary<string, MySeceneManage> dict = new Dictionary<string, MySeceneManage>();

    // Use this for initialization
    void Start()
    {
        if (dict.ContainsKey(CurrentSeceneName))
        {
            Destroy(gameObject);
            return;
        }
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        dict.Add(CurrentSeceneName, this);
    }

    /// <summary>
    /// A manager unloaded with its scene gives up its entry and handlers, so the copy in that scene's
    /// next load takes its place.
    /// </summary>
    void OnDestroy()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        if (dict.ContainsKey(CurrentSeceneName) && dict[CurrentSeceneName] == this)
            dict.Remove(CurrentSeceneName);
    }


    private void SceneManager_sceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        print("loaded" + loadedScene.name + " " + mode);
        // Every newly loaded scene is made active, which fires activeSceneChanged to swap which
        // registered manager is visible.
        SceneManager.SetActiveScene(loadedScene);
        // Hides this manager's own object on any load; the scene change handler then re-enables
        // the one registered for the new scene.
        gameObject.SetActive(false);
    }

    private void SceneManager_activeSceneChanged(Scene before, Scene after)
    {
        print("changed" + before.name + " "+after.name);
        if (dict.ContainsKey(after.name))
        {
            dict[after.name].gameObject.SetActive(true);
        }
        if (dict.ContainsKey(before.name))
        {
            dict[before.name].gameObject.SetActive(false);
        }
    }
}
