/*
 * Any collider entering this trigger advances the tutorial: with clearEffectTraget set it plays
 * the clear or OK effect there, which then calls OnProcess, otherwise it calls OnProcess directly.
 */
using UnityEngine;

public class TCVRTutorialTrigger : MonoBehaviour
{
    [SerializeField]
    Transform clearEffectTraget;
    [SerializeField]
    bool isClear;

    TCVRTutorial tutorial;

    private void Awake()
    {
        tutorial = FindObjectOfType<TCVRTutorial>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(clearEffectTraget != null)
        {
            tutorial.ClearEffect(clearEffectTraget, isClear);
        }
        else
        {
            tutorial.OnProcess();
        }
    }
}
