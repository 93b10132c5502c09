/*
 * Defines one named setting with a string value and a description.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public interface ISetting : IRecord
    {
        string Name { get; set; }
        string Value { get; set; }
        string Description { get; set; }
    }
}
