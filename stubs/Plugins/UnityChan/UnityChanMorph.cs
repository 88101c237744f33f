// Stand-in for the UnityChan face-morph component: keeps its settings (no blend shapes are driven).
using UnityEngine;

public class UnityChanMorph : MonoBehaviour
{
    public bool useBigMouth;
}
