/*
 * Keeps the most recently woken instance in Instance and does nothing else.
 */
using UnityEngine;

/// <summary>
/// このコンポーネントがある間はXRを有効のままにする
/// </summary>
public class VRDeviceController : MonoBehaviour
{
    public static VRDeviceController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }
}
