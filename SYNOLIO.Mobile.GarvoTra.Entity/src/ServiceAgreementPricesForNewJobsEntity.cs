/*
 * Holds a site order's Guid and numeric id together with an array of service agreement price ids,
 * and fulfils the MobileEntity contract: its id maps to ServiceAgreementPricesForNewJobsId, it
 * syncs both ways, does not notify on arrival and reports false from Persist.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
  public class ServiceAgreementPricesForNewJobsEntity : MobileEntity
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public int ServiceAgreementPricesForNewJobsId { get; set; }

    public Guid SiteOrderGuid { get; set; }

    public int SiteOrderId { get; set; }

    /// <summary>
    /// Nothing here initializes this array, so it stays null until assigned.
    /// </summary>
    public int[] ServiceAgreementPriceIds { get; set; }

    public ServiceAgreementPricesForNewJobsEntity()
    {
      // The empty handler leaves the event with a subscriber from construction on.
      PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    #region MobileEntity
    public override int GetId()
    {
      return ServiceAgreementPricesForNewJobsId;
    }

    public override void SetId( int id )
    {
      ServiceAgreementPricesForNewJobsId = id;
    }

    public override SyncTypeEnum GetSyncType()
    {
      return SyncTypeEnum.UploadAndDownload;
    }
    public override bool NotifyOnArrival()
    {
      return false;
    }

    public override bool Persist()
    {
      return false;
    }
    #endregion

    protected void NotifyChange( [CallerMemberName] string propertyName = "" )
    {
      // With no argument, CallerMemberName fills propertyName with the calling member's name.
      PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
  }
}
