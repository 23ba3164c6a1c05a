/*
 * Editor dialog for a dispenser tile. SetTile copies the tile's spawn data into editable
 * properties and the payload dropdown. Save writes them back into the same SpawnData object,
 * applies it to the tile, refreshes the tile's sprite and closes the dialog, so SetTile must run
 * before Save.
 */
using UnityEngine;
using UnityEngine.UI;

public class DispenserOptionsController : DialogController
{
    DispenserObstacle mTile;
    SpawnData mData;

    public Text SubTile;
    public int Interval { get; set; }
    public int Payload { get; set; }
    public int StartFull { get; set; }
    public string PayloadType { get; set; }

    public DropDownEnumListController PayloadTypeDropDown;
    public GameObject ActiveDropDown;


    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    public override void Entered()
    {
        base.Entered();
    }

    public void SetTile(ObstacleTile tile, SpawnData data)
    {
        mTile = (DispenserObstacle)tile;
        mData = data;

        Interval = mData.GrossTileInterval;
        // The start-full flag is held as 0 or 1, and Save treats any value above 0 as true.
        StartFull = mData.StartDispenserFull ? 1 : 0;
        Payload = mData.MaxAtOnce;

        PayloadType = mData.PayloadType.ToString();

        PayloadTypeDropDown.SetSelection(PayloadType, ActiveDropDown);

    }

    public void Save()
    {
        mData.GrossTileInterval = Interval;
        mData.StartDispenserFull = StartFull>0;
        mData.MaxAtOnce = Payload;
        // The payload string from the dropdown is parsed back into a DispenseType before the data
        // is applied.
        mData.PayloadType = Utils.ParseEnum<DispenseType>(PayloadType, true);

        mTile.SetEditorSpawnSettings(mData);

        mTile.SetSprite();

        DialogManager.Instance.Remove("DispenserOptionsDialog");
    }
}
