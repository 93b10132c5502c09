/*
 * An Exception subtype with only a parameterless constructor, so it carries no custom message.
 */
using System;

namespace SYNOLIO.Mobile.Client.IO
{
    public class NoInternetConnection : Exception
    {
    public NoInternetConnection() { }

}
}
