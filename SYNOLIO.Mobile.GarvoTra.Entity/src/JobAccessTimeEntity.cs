/*
 * Holds one job access time record (id, job id, contact, notes, start and end time, deleted flag)
 * and raises PropertyChanged from each setter only when the new value differs from the stored one.
 * The contact is left out of JSON and travels only as AccessContactEncrypted, which Encrypt fills
 * from AccessContact and Decrypt turns back into it. The entity overrides report a download-only
 * sync type, ask to be persisted and skip arrival notification.
 */
using System;
using System.ComponentModel;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity;

public class JobAccessTimeEntity : MobileEntity, INotifyPropertyChanged, IEncryptable
{
    #region Private Members

    int? _JobAccessTimeId;
    int? _JobId;
    private string _AccessContact;
    string? _AccessNotes;
    DateTime? _AccessStartTime;
    DateTime? _AccessEndTime;
    bool _IsDeleted;

    #endregion

    #region INotifyPropertyChanged and Callback

    /// <summary>
    /// Reveals what property has changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    public JobAccessTimeEntity()
    {
        // Subscribing this empty handler gives the event at least one listener, so NotifyChange
        // invokes it even when nothing outside has subscribed.
        PropertyChanged += OnPropertyChanged;
    }

    #endregion

    #region Public Properties

    public int? JobAccessTimeId
    {
        get { return _JobAccessTimeId; }
        set
        {
            // Nullable comparison treats null as equal to null, so assigning null over null raises
            // no event.
            if (_JobAccessTimeId != value)
            {
                _JobAccessTimeId = value;
                NotifyChange("JobAccessTimeId");
            }
        }
    }

    public int? JobId
    {
        get { return _JobId; }
        set
        {
            if (_JobId != value)
            {
                _JobId = value;
                NotifyChange("JobId");
            }
        }
    }

    /// <summary>
    /// Json.NET skips this plaintext property, so the serialized record carries the contact only
    /// through AccessContactEncrypted.
    /// </summary>
    [JsonIgnore]
    public string? AccessContact
    {
        get { return _AccessContact; }
        set
        {
            if (_AccessContact != value)
            {
                _AccessContact = value!;
                NotifyChange("AccessContact");
            }
        }
    }
    
    /// <summary>
    /// The encrypted equivalent of <see cref="AccessContact"/>.
    /// </summary>
    public string? AccessContactEncrypted { get; set; }

    public string? AccessNotes
    {
        get { return _AccessNotes; }
        set
        {
            if (_AccessNotes != value)
            {
                _AccessNotes = value;
                NotifyChange("AccessNotes");
            }
        }
    }

    public DateTime? AccessStartTime
    {
        get { return _AccessStartTime; }
        set
        {
            if (_AccessStartTime != value)
            {
                _AccessStartTime = value;
                NotifyChange("AccessStartTime");
            }
        }
    }

    public DateTime? AccessEndTime
    {
        get { return _AccessEndTime; }
        set
        {
            if (_AccessEndTime != value)
            {
                _AccessEndTime = value;
                NotifyChange("AccessEndTime");
            }
        }
    }

    public bool IsDeleted
    {
        get { return _IsDeleted; }
        set
        {
            if (_IsDeleted != value)
            {
                _IsDeleted = value;
                NotifyChange("IsDeleted");
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// This method will fire off the event for notifying the UI that a property has changed.
    /// </summary>
    /// <param name="propertyName"></param>
    protected void NotifyChange(string propertyName)
    {
        // The null-conditional call skips raising when no handler is attached.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
    }

    #endregion

    #region Entity Methods

    public override int GetId()
    {
        // A record with no id yet reports 0 rather than throwing.
        return JobAccessTimeId.GetValueOrDefault();
    }

    public override void SetId(int id)
    {
        // Goes through the property setter, so a changed id also raises a JobAccessTimeId
        // notification.
        JobAccessTimeId = id;
    }
    public override SyncTypeEnum GetSyncType()
    {
        return SyncTypeEnum.Download;
    }
    
    public override bool NotifyOnArrival()
    {
        return false;
    }

    public override bool Persist()
    {
        return true;
    }
    
    public void Encrypt(ISensitiveDataStringEncryptor encryptor)
    {
        // Call this before serializing; otherwise the contact is lost, because only the encrypted
        // copy is written out.
        this.AccessContactEncrypted = encryptor.Encrypt(this.AccessContact);
    }

    public void Decrypt(ISensitiveDataStringEncryptor encryptor)
    {
        // Call after deserializing; assigning through the setter raises an AccessContact change
        // notification when the value differs.
        this.AccessContact = encryptor.Decrypt(this.AccessContactEncrypted);
    }

    #endregion
}
