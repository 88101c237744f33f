/*
 * RequestReview always returns false and does nothing else.
 */
using UnityEngine;

public class ReviewManager : MonoBehaviour
{
    public ReviewManager(){
    }

    public static bool RequestReview()
    {
        return false;
    }
}
