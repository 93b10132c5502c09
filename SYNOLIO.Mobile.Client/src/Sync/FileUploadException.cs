/*
 * Message-only exception through which StatusFileUploader reports every upload failure.
 */
using System;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class FileUploadException : Exception
    {
        public FileUploadException(string message) : base(message)
        {
        }
    }
}
