/*
 * Intro screen helpers. ShowLogo fades the logo in over one second, then out over one second after
 * a three-second delay. ShowMenu disables the Animator and activates every menu object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerIntroductionController : MonoBehaviour
{
    [SerializeField]
    Image logo;

    [SerializeField]
    GameObject[] menuContents;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowLogo()
    {
        logo.DOFade(1, 1).OnComplete(() => {
            logo.DOFade(0, 1).SetDelay(3);
        });
    }

    public void ShowMenu()
    {
        GetComponent<Animator>().enabled = false;

        foreach(GameObject obj in menuContents)
        {
            obj.SetActive(true);
        }
    }
}
