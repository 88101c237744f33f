/*
 * Flag component marking whether a collection menu entry may appear. Menus clear every flag
 * through AllReset and then set one entry active again.
 */
using UnityEngine;

public class MenuCollectionItem : MonoBehaviour
{
    // メニューの出現抑制
    bool active = true;

    public bool Active
    {
        get { return active; }
        set { active = value; }
    }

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

    public static void AllReset()
    {
        // FindObjectsOfType returns only components on active objects, so items on inactive
        // objects keep their current flag.
        MenuCollectionItem[] itemList = FindObjectsOfType<MenuCollectionItem>();
        foreach(MenuCollectionItem item in itemList)
        {
            item.Active = false;
        }
    }
}
