/*
 * Drives a popup menu. OpenMenu fades out the opener image, fades in the collection and moves each
 * of its first menuPositions.Length children to the matching position, enabling each child's
 * collider when it arrives. ChooseMenu marks an item active and moves the selection circle onto
 * it. Decision copies the chosen sprite to the opener and calls CloseMenu, which fades everything
 * back and returns the children to their local origin. itemList is built in Start from the
 * collection's children that carry MenuCollectionItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuCollection : MonoBehaviour
{
    /// <summary>
    /// Its children are paired by index with menuPositions, so it needs at least that many
    /// children.
    /// </summary>
    [SerializeField] protected CanvasGroup collection;
    [SerializeField] protected Image menuOpen;
    [SerializeField] protected Transform[] menuPositions;
    [SerializeField] protected Image selectCircle;

    protected Sprite activeMenuSprite;
    protected int activeMenuIndex;
    protected List<MenuCollectionItem> itemList;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    protected virtual void Start()
    {
        itemList = new List<MenuCollectionItem>();

        foreach (Transform child in collection.transform)
        {
            MenuCollectionItem mci = child.GetComponent<MenuCollectionItem>();

            if (mci != null)
            {
                itemList.Add(mci);
            }
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {

    }

    public virtual void OpenMenu()
    {
        SoundManager.Instance.PlaySE("se_decision_2");

        DOTween.ToAlpha(() => menuOpen.color,(Color color) => menuOpen.color = color , 0f, 0.25f);
        // The opener's collider stays off until CloseMenu's fade-in finishes.
        menuOpen.GetComponent<Collider>().enabled = false;

        DOTween.To(() => collection.alpha, (float alpha) => collection.alpha = alpha, 1f, 0.25f);

        for (int i = 0; i < menuPositions.Length; i++)
        {
            Transform t = collection.transform.GetChild(i);
            Vector3 p = menuPositions[i].position;

            // t is declared inside the loop, so each completion callback enables the collider of
            // its own child.
            t.DOMove(p, 0.25f).SetEase(Ease.OutExpo).OnComplete(()=> {
                t.GetComponent<BoxCollider>().enabled = true;
            });
        }

        // Every active item takes the circle in turn, so with several active, the last one in the
        // list keeps it.
        for (int i = 0; i < itemList.Count; i++)
        {
            var item = itemList[i];
            if (item.Active)
            {
                selectCircle.transform.SetParent(item.transform);
                selectCircle.transform.localPosition = Vector3.zero;
            }
        }
    }

    public virtual void CloseMenu()
    {
        DOTween.ToAlpha(() => menuOpen.color, (Color color) => menuOpen.color = color, 1f, 0.25f).OnComplete(() => {
            menuOpen.GetComponent<Collider>().enabled = true;
        });

        DOTween.To(() => collection.alpha, (float alpha) => collection.alpha = alpha, 0f, 0.25f);

        for (int i = 0; i < menuPositions.Length; i++)
        {
            Transform t = collection.transform.GetChild(i);
            Vector3 p = Vector3.zero;

            // Colliders turn off immediately, so items can't be hit while they are retracting.
            t.DOLocalMove(p, 0.25f).SetEase(Ease.OutExpo);
            t.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public virtual void ChooseMenu(Image img)
    {
        SoundManager.Instance.PlaySE("se_decision_2");

        activeMenuSprite = img.sprite;
        // The index is the item's position among the collection's children.
        activeMenuIndex = img.transform.GetSiblingIndex();
        img.GetComponent<MenuCollectionItem>().Active = true;

        selectCircle.transform.SetParent(img.transform);
        selectCircle.transform.localPosition = Vector3.zero;
        // The circle starts 20% larger and fully transparent, then shrinks to normal size and
        // fades in over 0.25 seconds.
        selectCircle.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        selectCircle.color = new Color(selectCircle.color.r, selectCircle.color.g, selectCircle.color.b, 0);

        selectCircle.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutExpo);
        DOTween.ToAlpha(() => selectCircle.color, (Color color) => selectCircle.color = color , 1, 0.25f);
    }

    public virtual void Decision()
    {
        SoundManager.Instance.PlaySE("se_decision_1");

        // Calling Decision without a prior ChooseMenu leaves the opener's sprite as it was.
        if (activeMenuSprite != null)
        {
            menuOpen.sprite = activeMenuSprite;
        }

        CloseMenu();
    }

    private void SwitchMenuItem ()
    {
    }
}
