/*
 * Checks a receipt with Apple's verifyReceipt service from a coroutine on a hidden, persistent
 * GameObject. It posts the receipt to the production URL and, when the reply status is 21007,
 * posts the same bytes to the sandbox URL. The outcome is reported once through CallbackArgs,
 * where error marks a network failure, success marks status 0 and status holds the last status
 * parsed.
 */
using System;
using UnityEngine;

public class VerifyReceipt : MonoBehaviour
{
    const string BuyUrl = "https://buy.itunes.apple.com/verifyReceipt";
    const string SandboxUrl = "https://sandbox.itunes.apple.com/verifyReceipt";

    static VerifyReceipt _Instance;

    /// <summary>
    /// success and error are never both true; when the first request fails, error is set and status
    /// stays 0, while a failed sandbox request leaves status at 21007.
    /// </summary>
    public class CallbackArgs
    {
        public bool success;
        public int status;
        public bool error;
        public string receipt;
    }

    struct Result
    {
        public int status;
    }

    static System.Collections.IEnumerator _Run(string receipt, Action<CallbackArgs> cb)
    {
        CallbackArgs args = new CallbackArgs();
        args.receipt = receipt;

        string json = "{\"receipt-data\":\"" + receipt + "\"}";

        byte[] data = System.Text.Encoding.UTF8.GetBytes(json);

        // Passing a body makes WWW send a POST.
        WWW www = new WWW(BuyUrl, data);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Result result = JsonUtility.FromJson<Result>(www.text);

            args.status = result.status;

            // success
            if (result.status == 0)
            {
                args.success = true;
            }
            // sandbox receipt, verify again against the sandbox
            else if (result.status == 21007)
            {
                // The same bytes are reused, so the sandbox sees exactly the body that the
                // production endpoint redirected.
                www = new WWW(SandboxUrl, data);

                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    result = JsonUtility.FromJson<Result>(www.text);

                    args.status = result.status;

                    // success
                    if (result.status == 0)
                    {
                        args.success = true;
                    }
                    else
                    {
                        Debug.Log(www.text);
                    }
                }
                else
                {
                    args.error = true;

                    Debug.Log(www.error);
                }
            }
            else
            {
                Debug.Log(www.text);

                // else, verify receipt failed
            }
        }
        else
        {
            args.error = true;

            Debug.Log(www.error);
        }

        cb(args);
    }

    public static void Run(string receipt, Action<CallbackArgs> cb)
    {
        // Adding an empty handler makes cb non-null even when the caller passes null, so the final
        // cb(args) does not throw for a missing callback.
        cb += args => { };

        Instance.StartCoroutine(_Run(receipt, cb));
    }

    /// <summary>
    /// Created on first use and kept across scene loads, so a verification still running is not
    /// stopped by a scene change.
    /// </summary>
    static VerifyReceipt Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GameObject("VerifyReceipt").AddComponent<VerifyReceipt>();
                DontDestroyOnLoad(_Instance.gameObject);
            }
            return _Instance;
        }
    }
}
