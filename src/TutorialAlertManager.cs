/*
 * Shows an alert panel whose text and active animation object are chosen by phase index, and can
 * close it again after a delay. Start hides the panel by setting its scale to zero. Open and Close
 * tween the scale between zero and one over 0.2 s.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TutorialAlertManager : MonoBehaviour
{
    [SerializeField]
    Text tutorialText;

    [TextArea]
    [SerializeField]
    string[] alertTexts;

    [SerializeField]
    GameObject[] alertAnimes;

    public int tutorialPhase;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        transform.localScale = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Open(int phase, float duration = -1)
    {
        tutorialPhase = phase;
        // phase must be a valid index into alertTexts. If alertAnimes is shorter than that, every
        // animation object is simply hidden.
        tutorialText.text = alertTexts[phase];

        for (int i = 0; i < alertAnimes.Length; i++)
        {
            if (i == phase)
            {
                alertAnimes[i].SetActive(true);
            }
            else
            {
                alertAnimes[i].SetActive(false);
            }
        }

        transform.DOScale(Vector3.one, 0.2f);

        // The default of -1 keeps the alert open until Close is called. Any larger value,
        // including 0, schedules Close after that many seconds.
        if (duration > -1)
        {
            Util.Instance.WaitTime(duration, () =>
            {
                Close();
            });
        }
    }

    public void Close()
    {
        for (int i = 0; i < alertAnimes.Length; i++)
        {
            alertAnimes[i].SetActive(false);
        }

        transform.DOScale(Vector3.zero, 0.2f);
    }
}
