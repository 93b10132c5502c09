/*
 * Base for break screen controllers: while a break screen is open it pauses the vehicle idle
 * helper, and it stores the current break as JSON under a per-user key so the break can be read
 * back later. tempBreakData must be set before initialisation, because OnInitialised serialises it
 * and OnActivated passes its break type and start time to the view.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Breaks;

public abstract class BreakControllerBase<VT> : GarvoTraBaseController<VT> where VT : IBreakView
{
  protected
  abstract
    void OnBreakEnd();

  protected BreakControllerBase(IBroadcastController broadcastController, IToaster toaster)
    : base(broadcastController, toaster)
  {
  }

  public TempBreakData tempBreakData { get; set; }

  protected override void OnFirstActivated(object sender, EventArgs e)
  {
    base.OnFirstActivated(sender, e);

    // Pause here is paired with Resume in OnClosed; both check for a logged-in vehicle, so idle
    // tracking is only touched when a vehicle is present.
    if (ApplicationManager.Instance.LoggedInVehicle != null)
    {
      VehicleIdleHelper.Instance.Pause();
    }
  }

  protected override void OnClosed(object sender, EventArgs e)
  {
    base.OnClosed(sender, e);

    if (ApplicationManager.Instance.LoggedInVehicle != null)
    {
      VehicleIdleHelper.Instance.Resume();
    }
  }

  public override void AttachView(VT viewType)
  {
    View.OnViewClosed += OnViewClosed;
    View.OnBreakEnd += OnBreakEnd;
  }

  protected override void OnActivated(object sender, EventArgs e)
  {
    base.OnActivated(sender, e);

    View.SetTitle(tempBreakData.BreakType);
    View.SetStartTime(tempBreakData.StartTimestamp);
  }

  protected override void OnInitialised(object sender, EventArgs e)
  {
    base.OnInitialised(sender, e);

    CreateFile();
  }

  protected string GetFileKey()
  {
    // One key per logged-in user, for example user driver1 gives SysUserBreak_driver1, so
    // CreateFile and GetExistingUserBreakData work on the same entry.
    return string.Format("SysUserBreak_{0}",
      ApplicationManager.Instance.LoggedInUsername
    );
  }

  private void CreateFile()
  {
    var fileContents = JsonConvert.SerializeObject(tempBreakData);

    Broadcast(new SaveDataMessage(GetFileKey(), fileContents));
  }

  public TempBreakData GetExistingUserBreakData()
  {
    string fileData = null;

    // fileData is only filled if the load handler runs the callback before Broadcast returns;
    // otherwise it stays null and the method returns null.
    Broadcast(new LoadDataMessage(GetFileKey(), d => { fileData = d; }));

    TempBreakData breakData = null;

    if (fileData != null)
    {
      // Each field is read by name and converted to its property type, using the property names
      // that CreateFile serialises.
      var json = JsonConvert.DeserializeObject<JObject>(fileData);

      breakData = new TempBreakData
      {
        StartTimestamp = json["StartTimestamp"].ToObject<DateTime>(),
        OwnerType = json["OwnerType"].ToObject<EntityOwnerType>(),
        OwnerId = json["OwnerId"].ToObject<int>(),
        BreakType = json["BreakType"].ToObject<BreakTypeEnum>(),
        Latitude = json["Latitude"].ToObject<double>(),
        Longitude = json["Longitude"].ToObject<double>(),
        VehicleId = json["VehicleId"].ToObject<int>()
      };
    }

    return breakData;
  }

  private void OnViewClosed()
  {
  }
}
