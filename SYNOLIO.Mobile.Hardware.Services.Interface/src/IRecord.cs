/*
 * Is the base record interface, and derived records carry a type string in IType.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface IRecord
    {
        string IType { get; set; }
    }
}
