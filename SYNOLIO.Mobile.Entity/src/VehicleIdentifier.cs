/*
 * Which vehicle field identifies a vehicle; two spellings alias RegistrationNumber.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum VehicleIdentifier
    {
        VehicleCode,
        RegistrationNumber,
        RegistrationNo = RegistrationNumber,
        REGISTRATION_NO = RegistrationNumber
    }
}
