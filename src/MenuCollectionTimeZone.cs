/*
 * Collection menu for choosing a time zone. Initialize leaves only the current zone's item active.
 * Decision maps the base class's activeMenuIndex to a TimeZoneList value and reports it through
 * onChangeTimeZone.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCollectionTimeZone : MenuCollection
{
    public void Initialize(GlobalConfig.Config.TimeZoneList timeZone)
    {

        MenuCollectionItem.AllReset();

        itemList[(int)timeZone].Active = true;
    }

    public OnChangeTimeZone onChangeTimeZone;
    public delegate void OnChangeTimeZone(GlobalConfig.Config.TimeZoneList timeZone);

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

    public override void Decision()
    {
        base.Decision();

        // Morning is also the result for any index outside 0 to 3, because no case matches.
        GlobalConfig.Config.TimeZoneList timeZone = GlobalConfig.Config.TimeZoneList.Morning;
        switch (activeMenuIndex)
        {
            case 0:

                timeZone = GlobalConfig.Config.TimeZoneList.Morning;
                break;
            case 1:

                timeZone = GlobalConfig.Config.TimeZoneList.Afternoon;
                break;
            case 2:

                timeZone = GlobalConfig.Config.TimeZoneList.Evening;
                break;
            case 3:

                timeZone = GlobalConfig.Config.TimeZoneList.Night;
                break;
        }

        // The delegate must be assigned before Decision runs; invoking a null delegate throws a
        // NullReferenceException.
        onChangeTimeZone(timeZone);
    }
}
