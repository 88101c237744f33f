/*
 * Shared helper component that runs web requests and delays as coroutines, and offers static range
 * checks, byte-size formatting and cache-busting URLs. Instance creates a GameObject named Util on
 * first access, and every coroutine started here runs on that object, so destroying it stops
 * pending requests and waits.
 */
using System;
using System.Collections;
using UnityEngine;


public class Util : MonoBehaviour
{
    private static Util instance;
    public delegate void OnComplete(WWW val);

    public static Util Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("Util");
                instance = go.AddComponent<Util>();
            }

            return instance;
        }
    }

    public void GetAPIAccess(string url, OnComplete callback)
    {
        StartCoroutine(GetAPI(url, callback));
        Debug.Log("AccessURL : " + url);
    }

    private IEnumerator GetAPI(string url, OnComplete callback)
    {
        WWW www = new WWW(url);
        // Control resumes here once the download finishes. The callback runs before Dispose, so it
        // must not keep the WWW for later use.
        yield return www;
        callback(www);
        www.Dispose();
    }

    public void WaitTime(float time, Action callback)
    {
        StartCoroutine(WaitTimeCoroutine(time, callback));
    }

    private IEnumerator WaitTimeCoroutine(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    public static bool Btw(float val, float lower, float upper, bool isNot = false)
    {
        // Bounds are exclusive in both modes: a value equal to lower or upper returns false
        // whether isNot is set or not.
        return !isNot ? val > lower && val < upper : val < lower || val > upper;
    }

    public static bool Btw(int val, int lower, int upper, bool isNot = false)
    {
        return !isNot ? val > lower && val < upper : val < lower || val > upper;
    }

    public static bool Btw(double val, double lower, double upper, bool isNot = false)
    {
        return !isNot ? val > lower && val < upper : val > upper || val < lower;
    }

    /// <summary>
    /// Byteをkb,MB,GBに変換して文字列で返す
    /// </summary>
    /// <param name="byteSize">Byteサイズ</param>
    /// <param name="useBinaryCalculate">1024で算出する(デフォルトは1000)</param>
    public static string GetByteFormat(ulong byteSize, bool useBinaryCalculate = false)
    {
        double calSize = 1000;


        if (useBinaryCalculate)
        {
            calSize = 1024;
        }

        // Each unit divides and truncates, so 1500 bytes gives "1 KB" in decimal mode. Sizes of
        // calSize to the fifth power or more fall through to plain bytes.
        if (byteSize < calSize)
        {
            return byteSize + " Bytes";
        }
        else if (byteSize < Math.Pow(calSize, 2))
        {
            return (ulong)(byteSize / calSize) + " KB";
        }
        else if (byteSize < Math.Pow(calSize, 3))
        {
            return (ulong)(byteSize / Math.Pow(calSize, 2)) + " MB";
        }
        else if (byteSize < Math.Pow(calSize, 4))
        {
            return (ulong)(byteSize / Math.Pow(calSize, 3)) + " GB";
        }
        else if (byteSize < Math.Pow(calSize, 5))
        {
            return (ulong)(byteSize / Math.Pow(calSize, 4)) + " TB";
        }

        return byteSize + " Bytes";
    }

    public static string SetTimestamp(string url)
    {
        // Uses '&' when the URL already has a query string and '?' otherwise, then appends the
        // local time to the second so that repeated requests differ.
        url += (url.Contains("?") ? "&" : "?") + "t=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        return url;
    }
}
