using UnityEngine;

public class FigureItem : MonoBehaviour
{
    [SerializeField] private Light figureLight;
    [SerializeField] private Transform menuPosition;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
		
	}
	
	// Update is called once per frame
	void Update()
    {	
	}
}
