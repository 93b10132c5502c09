/*
 * Exception for failed DVR requests; DvrService's retry policy retries it.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

public class DvrRequestException : Exception
{
    public DvrRequestException(string message) : base(message)
    {
    }

    public int StatusCode { get; set; }
}
