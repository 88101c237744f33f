/*
 * Collection menu for picking a figure. Opening it copies the stored figure index from
 * GlobalConfig and hides every sibling. Choosing an image records its sibling index. Decision
 * saves that index and, after a one-second fade, loads the figure scene variant for the active app
 * title. Closing shows the siblings again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenuCollectionFigures : MenuCollection
{
    int selectFigureIndex = -1;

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

    public void Initialize()
    {
        MenuCollectionItem.AllReset();

        // All items in the scene are cleared first, then only the entry at the stored figure index
        // is enabled, so itemList order must follow figure indices.
        itemList[GlobalConfig.Config.figureIndex].Active = true;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();

        selectFigureIndex = GlobalConfig.Config.figureIndex;

        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (i != transform.GetSiblingIndex())
            {
                transform.parent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public override void CloseMenu()
    {
        base.CloseMenu();

        for (int i = 0; i < transform.parent.childCount; i++)
        {
            transform.parent.GetChild(i).gameObject.SetActive(true);
        }
    }

    public override void Decision()
    {
        base.Decision();

        GlobalConfig.Config.figureIndex = selectFigureIndex;


        BlinkFadeManager.Instance.FadeOut(1f, () => {
            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                SceneManager.LoadScene("Figures (Elf)");
            }
            else
            {
                SceneManager.LoadScene("Figures");
            }
        });
    }

    public override void ChooseMenu(Image img)
    {
        base.ChooseMenu(img);

        // The figure index is the chosen image's position among its siblings, so child order
        // defines the numbering.
        selectFigureIndex = img.transform.GetSiblingIndex();
    }
}
