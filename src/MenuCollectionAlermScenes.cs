/*
 * Collection menu for choosing the alarm scene. Opening it copies the stored scene index from
 * GlobalConfig, shows that entry's thumbnail, moves the selection circle onto it and hides every
 * sibling of this object. Choosing an image records its sibling index as the pending selection.
 * Decision writes that index back to the config and, after a one-second fade, loads the alarm
 * scene variant for the active app title. Closing reactivates all siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenuCollectionAlermScenes : MenuCollection
{
    [SerializeField]
    Image[] collectionImages;

    Image thumbnailImage;

    // コレクションで選択したシーンの番号
    int selectSceneIndex = -1;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        SelectCircleUpdate();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    public void Initialize(GlobalConfig.Config.TimeZoneList timeZone)
    {
        MenuCollectionItem.AllReset();

        // AllReset clears every MenuCollectionItem in the scene first, so only the item at the
        // time zone's enum position stays active; for example, the second enum value leaves
        // itemList[1] enabled.
        itemList[(int)timeZone].Active = true;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();

        selectSceneIndex = GlobalConfig.Config.alermSceneIndex;

        SelectCircleUpdate();

        // Every child of the parent except this one is hidden, so the opened menu stands alone;
        // CloseMenu turns all of them back on.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if(i != transform.GetSiblingIndex())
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


        GlobalConfig.Config.alermSceneIndex = selectSceneIndex;
        BlinkFadeManager.Instance.FadeOut(1f, () => {
            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                SceneManager.LoadScene("Alerm (Elf)");
            }
            else
            {
                SceneManager.LoadScene("Alerm");
            }
        });
    }

    public override void ChooseMenu(Image img)
    {
        base.ChooseMenu(img);

        // The image's position among its siblings is used directly as the scene index, so
        // thumbnail order must match collectionImages and the scene numbering.
        selectSceneIndex = img.transform.GetSiblingIndex();
    }

    /// <summary>
    /// 現在選択中のコレクションサムネイルを表示し、選択枠をそこへ移す
    /// </summary>
    void SelectCircleUpdate()
    {
        if (thumbnailImage == null)
        {
            thumbnailImage = gameObject.GetComponent<Image>();
        }

        // Reads the saved index from the config rather than selectSceneIndex, so the thumbnail
        // shows the stored choice.
        Image collectionImg = collectionImages[GlobalConfig.Config.alermSceneIndex];

        thumbnailImage.sprite = collectionImg.sprite;

        selectCircle.transform.SetParent(collectionImg.transform);
    }
}
