using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A base class for a pre-loading panel
/// </summary>
public class PreloadPanel : MonoBehaviour
{
    [SerializeField]
    private string m_sceneToLoad;
    [SerializeField]
    private GameObject m_loadingBar;
    [SerializeField]
    private GameObject m_logoParadePanel;
    [SerializeField]
    private ObbDownloadPanel m_ObbDownloadPanel;
    [SerializeField]
    private UnityEngine.EventSystems.EventSystem m_eventSystem;

    private AsyncOperation m_asyncLoad;

    /// <summary>
    /// On Android the load waits for expansion data. When no expansion path is returned, no load is
    /// started here at all.
    /// </summary>
    void Awake()
    {
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.Log("Google Play Downloader is running on Android");

            string expPath = GooglePlayDownloader.GetExpansionFilePath();

            Debug.Log("Expansion file path: " + expPath);

            if (expPath != null)
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                if (mainPath == null)
                {
                    // Main data is missing, so the download panel is shown and the load only
                    // starts once it reports completion.
                    m_ObbDownloadPanel.gameObject.SetActive(true);
                    m_ObbDownloadPanel.OnComplete = () =>
                    {
                        StartCoroutine(LoadStart());
                    };
                }
                else
                {
                    Debug.Log("Main path exists. Starting load");
                    StartCoroutine(LoadStart());
                }
            }
        }
        else
        {
            StartCoroutine(LoadStart());
        }
    }

    IEnumerator LoadStart()
    {
        // Waits one frame so the load starts after every Awake has run.
        yield return null;

        if (GooglePlayDownloader.RunningOnAndroid())
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

            // Polls every half second until the main expansion file path appears. This never ends
            // if the file never shows up.
            while (mainPath == null)
            {
                yield return new WaitForSeconds(0.5f);
                Debug.Log("In while loop, searching for main obb path");
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            }
        }

        // The scene load waits until Unity's asset cache is ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        StartAsyncLoad();
    }

    void StartAsyncLoad()
    {
        // We need to remove the event system during loading.  This will cause the game board to not be interactable
        // during the loading sequence
        Destroy(m_eventSystem.gameObject);
        // Start the asynchronous load of the first scene.
        m_asyncLoad = Application.LoadLevelAdditiveAsync(m_sceneToLoad);
    }

    void Update()
    {
        if (m_asyncLoad != null)
        {
            // Update the loading bar based on the progress of the async load.
            Vector3 newScale = m_loadingBar.transform.localScale;
            // Progress runs from 0 to 1, so the bar's x scale goes from empty to full width.
            newScale.x = m_asyncLoad.progress;
            m_loadingBar.transform.localScale = newScale;

            // When we are done loading, hide the pre-loading scene.
            if (m_asyncLoad.isDone)
            {
                this.gameObject.SetActive(false);

                m_logoParadePanel.SetActive(true);

                // Cleared so this block does not run again on later frames.
                m_asyncLoad = null;
            }
        }
    }
}
