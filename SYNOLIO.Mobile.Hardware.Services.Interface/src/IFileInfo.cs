/*
 * Describes an inbound file by name, size, optional creation and modification times, and a hash
 * name with its value.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    using System;

    public interface IFileInfo : IInboundRecord
    {
        string FileName { get; }
        long Size { get; }
        Nullable<DateTime> DateCreated { get; }
        Nullable<DateTime> DateModified { get; }
        string FileHashName { get; }
        string FileHashValue { get; }
    }
}
