using UnityEngine;

public class PlayTutorial : MonoBehaviour
{
    [SerializeField, TextArea]
    string[] alertMessages;
    [SerializeField]
    Transform[] alertPositions;

    int index;

    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("SafeArea : " + Screen.safeArea.width);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
