/*
 * Statics shared by every HideObject store whether the object should be shown. The first Awake
 * activates its object and sets both flags. Every later Awake applies the stored show value.
 */
using UnityEngine;

//すでに表示した場合は先ほどの表示場所を再現できるように
public class HideObject : MonoBehaviour
{
    public static bool show = false;
    private static bool already;

    // sceneのawake中に表示して非表示にするとvrのレイヤー以外での表示になってしまいます。
    void Awake()
    {
        if (already)
        {
            //前回のあらわし方を再現
            gameObject.SetActive(show);
        }
        else
        {
            //初めて表示したオブジェクトは正面に表示する
            gameObject.SetActive(true);
            show = true;
            already = true;
        }
    }
}
