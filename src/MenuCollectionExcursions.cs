/*
 * Collection menu whose only extra work is toggling a pop-up: opening it hides menuPopUp and
 * closing it shows it again, in addition to the base class's own open and close handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCollectionExcursions : MenuCollection
{
    [SerializeField]
    GameObject menuPopUp;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }
    public override void OpenMenu()
    {
        base.OpenMenu();

        menuPopUp.SetActive(false);
    }

    public override void CloseMenu()
    {
        base.CloseMenu();

        menuPopUp.SetActive(true);
    }
}
