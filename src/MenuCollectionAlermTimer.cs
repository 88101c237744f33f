/*
 * Collection menu for choosing the alarm delay. timer holds the chosen image's name multiplied by
 * 60; Start and OpenMenu reload it from GlobalConfig and refresh the thumbnail and selection
 * circle. Decision saves it back and re-shows the siblings that OpenMenu hid, without loading any
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCollectionAlermTimer : MenuCollection
{
    [SerializeField]
    Image[] collectionImages;

    Image thumbnailImage;

    // アラームの時間 t分 後にアラーム再生
    float timer;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Loaded before the first SelectCircleUpdate so the initial thumbnail matches the saved
        // value.
        timer = GlobalConfig.Config.alermTimer;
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

        itemList[(int)timeZone].Active = true;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();

        timer = GlobalConfig.Config.alermTimer;
        SelectCircleUpdate();

        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (i != transform.GetSiblingIndex())
            {
                transform.parent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public override void ChooseMenu(Image img)
    {
        base.ChooseMenu(img);

        // Image names must parse as numbers; an image named "20" gives timer 1200, which
        // SelectCircleUpdate divides back to 20.
        timer = float.Parse(img.name) *60f;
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

        GlobalConfig.Config.alermTimer = timer;

        // Decision restores the hidden siblings itself, the same way CloseMenu does.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            transform.parent.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 現在のアラーム時間に対応するサムネイルを表示し、選択枠をそこへ移す
    /// </summary>
    void SelectCircleUpdate()
    {
        if (thumbnailImage == null)
        {
            thumbnailImage = gameObject.GetComponent<Image>();
        }

        Image collectionImg = null;

        Debug.Log((int)timer);
        // Integer division by 60 picks the case: 1200 gives 20 and selects collectionImages[2].
        // Only the results 0, 10, 20 and 30 select a thumbnail.
        switch ((int)timer / 60)
        {
            case 0:

                collectionImg = collectionImages[0];

                break;
            case 10:

                collectionImg = collectionImages[1];

                break;
            case 20:

                collectionImg = collectionImages[2];

                break;
            case 30:

                collectionImg = collectionImages[3];

                break;
        }

        thumbnailImage.sprite = collectionImg.sprite;

        selectCircle.transform.SetParent(collectionImg.transform);
    }
}
