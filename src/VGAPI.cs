/*
 * Checks at startup that the player may run the game by posting their token and the app's
 * credentials to a licence endpoint, then reports the outcome. Start picks the endpoint and the
 * credential set from environment and reads the token from the command line. It then starts the
 * Validation coroutine, which sends the request and raises onResult. The serialized credential
 * sets must be filled in before the component starts.
 */
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.Events;
using System.Collections;

/// <summary>
/// Carries the pass/fail flag and the HTTP status code to listeners.
/// </summary>
[System.Serializable]
public class VGAPIUnityEvent : UnityEvent<bool, int> { }

public class VGAPI : MonoBehaviour
{
    public enum Environment
    {
        SANDBOX,
        STAGING,
        DISTRIBUTION,
    }
    /// <summary>
    /// This is read only in Start, so changing it later does not affect the request.
    /// </summary>
    public Environment environment;

    [System.Serializable]
    public class AuthInfo
    {
        public string developerKey;
        public string applicationKey;
        public string contentsVersion;
    }

    [SerializeField] private AuthInfo staging;
    [SerializeField] private AuthInfo distribution;

    public VGAPIUnityEvent onResult;

    [HideInInspector] public string uri;
    [HideInInspector] public AuthInfo authInfo;
    [HideInInspector] public string userToken;


    void Start()
    {
        switch (environment)
        {
            case Environment.DISTRIBUTION:
                uri = "https://game.virtual-gate.com/v0/check";
                authInfo = distribution;
                Debug.Log("Environment: 本番環境で実行。");
                break;
            case Environment.STAGING:
                uri = "https://game.virtual-gate.biz/v0/check";
                authInfo = staging;
                Debug.Log("Environment: ステージング環境で実行。");
                break;
            case Environment.SANDBOX:
                // Sandbox ignores the serialized sets and builds fixed credentials here instead.
                authInfo = new AuthInfo();
                uri = "https://sandbox.virtual-gate.team/v0/check";
                authInfo.applicationKey = "1234567890";
                authInfo.developerKey = "JP_00001";
                authInfo.contentsVersion = "1.0000";
                break;
        }

        Debug.Log("Environment: " + environment.ToString());

        // The token is the argument after the first one that contains -vg_token; if there is no
        // match, userToken keeps its current value.
        string[] args = System.Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; ++i)
        {
            if (args[i].Contains("-vg_token"))
            {
                userToken = (args[i + 1]);
                break;
            }
        }

        StartValidation();
    }

    private void StartValidation()
    {
        StartCoroutine(Validation());
    }

    private IEnumerator Validation()
    {
        // The form is empty; all authentication data travels in the headers below.
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(uri, form))
        {
            //ヘッダーに各認証情報をセット
            www.SetRequestHeader("x-user-token", userToken);
            www.SetRequestHeader("x-application-key", authInfo.applicationKey);
            www.SetRequestHeader("x-developer-key", authInfo.developerKey);
            www.SetRequestHeader("x-contents-version", authInfo.contentsVersion);

            Debug.Log("post:" + www.GetRequestHeader("Content-Type"));
            // Resumes once the response arrives or the transfer fails.
            yield return www.Send();

            // Only transport failures end up here, and onResult is then never raised; HTTP error
            // codes fall through to the status switch.
            if (www.isNetworkError)
            {
                Debug.Log("err:" + www.error);
            }
            else
            {
                Debug.Log("Status Code: " + www.responseCode);
                int statusCode = int.Parse(www.responseCode.ToString());
                bool result = false;

                // Any code other than 200, 400 or 403 leaves result false, so a 500 reports
                // (false, 500).
                switch (statusCode)
                {
                    case 200:
                        result = true;
                        Debug.Log("result: 認証成功。");
                        break;
                    case 400:
                        Debug.Log("result: 購入が確認できませんでした。");
                        break;
                    case 403:
                        Debug.Log("result: 会員情報が取得できませんでした。");
                        break;
                }

                onResult.Invoke(result, statusCode);
            }
        }
    }
}
