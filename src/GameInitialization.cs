/*
 * Startup coroutine that waits for localization, then initializes Unity Services, signs in
 * anonymously and initializes the Friends service. It puts a localized status in LoadingText
 * before each step. Each service step runs only if the one before it succeeded. Failures and
 * cancellations are only logged. Scene index 1 is loaded at the end whatever happened, so the game
 * continues even when the services are unavailable.
 */
using System.Collections;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Friends;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

public class GameInitialization : MonoBehaviour
{
    public TMP_Text LoadingText;

    void Start()
    {
        // Runs as a coroutine so the WaitUntil steps can span several frames without blocking the
        // main thread.
        StartCoroutine(BeginStart());
    }

    private IEnumerator BeginStart()
    {
        // Localization setup
        LocalizationSettings.InitializeSynchronously = true;
        LoadingText.text = Strings.LocalizedString.GetData("loading_localization");
        var init_translations = LocalizationSettings.InitializationOperation;
        // The handle must be valid before IsDone is read, so validity is awaited first and
        // completion second.
        yield return new WaitUntil(() => init_translations.IsValid());
        yield return new WaitUntil(() => init_translations.IsDone);
        // Missing translation setup
        LocalizationSettings.StringDatabase.NoTranslationFoundMessage = "_NF:{key}";
        // Authentication setup
        LoadingText.text = Strings.LocalizedString.GetData("loading_auth");
        // The flag is written by the continuation. init_authentification is that continuation
        // task, so once it is completed the flag already holds its final value.
        bool isConnectedToAuthServices = false;
        var init_authentification = UnityServices.InitializeAsync().ContinueWith(task => {
            // A task that is faulted or canceled still reports IsCompleted, so all three checks
            // are needed to count only a clean run as success.
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                Debug.Log("Unity identification result with a success.");
                isConnectedToAuthServices = true;
            }
            else if (task.IsFaulted)
            {
                // Only the first inner exception is logged; any others in the aggregate are
                // dropped from the message.
                Debug.Log("Unity identification result with a failure : " + task.Exception.InnerExceptions[0] + ".");
            }
            else if (task.IsCanceled)
            {
                Debug.Log("Unity identification result with a cancel.");
            }
        } );
        yield return new WaitUntil(() => init_authentification.IsCompleted);
        // Sign-in needs initialized services, so authentication and the Friends step are skipped
        // entirely when initialization did not succeed.
        if(isConnectedToAuthServices)
        {
            // Connection from authentification
            LoadingText.text = Strings.LocalizedString.GetData("loading_try_auth");
            bool isConnected = false;
            var try_auth = AuthenticationService.Instance.SignInAnonymouslyAsync().ContinueWith(task => {
                if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                {
                    Debug.Log("Unity authentification result with a success.");
                    isConnected = true;
                }
                else if (task.IsFaulted)
                {
                    Debug.Log("Unity authentification result with a failure : " + task.Exception.InnerExceptions[0] + ".");
                }
                else if (task.IsCanceled)
                {
                    Debug.Log("Unity authentification result with a cancel.");
                }
            } );
            yield return new WaitUntil(() => try_auth.IsCompleted);
            // Initialization of friends service
            if (isConnected)
            {
                LoadingText.text = Strings.LocalizedString.GetData("loading_try_friend");
                // The result of the Friends step is only logged; success or failure does not
                // change what happens next.
                var init_friends = FriendsService.Instance.InitializeAsync().ContinueWith(task => {
                    if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                    {
                        Debug.Log("Friends result with a success.");
                    }
                    else if (task.IsFaulted)
                    {
                        Debug.Log("Friends result with a failure : " + task.Exception.InnerExceptions[0] + ".");
                    }
                    else if (task.IsCanceled)
                    {
                        Debug.Log("Friends result with a cancel.");
                    }
                } );
                yield return new WaitUntil(() => init_friends.IsCompleted);
            }
        }
        // Reached on every path, including failed or canceled service steps. The async load is
        // started but not awaited.
        SceneManager.LoadSceneAsync(1);
    }
}
