namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of identification used to identify a container type.
    /// </summary>
    public enum ContainerTypeIdentificationType : int
    {
        /// <summary>
        /// Indicates that there is no container type identification.
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates the the container type is identified via a mandatory serial number.
        /// </summary>
        SerialNumberMandatory = 1,
        /// <summary>
        /// Indicates that the container type is identified via an optional serial number.
        /// </summary>
        SerialNumberOptional = 2,
        /// <summary>
        /// Indicates that the container type is identified via a mandatory tag number (RFID tag).
        /// </summary>
        TagNumberMandatory = 3,
        /// <summary>
        /// Indicates that the container type is identified via an optional tag number.
        /// </summary>
        TagNumberOptional = 4,
        SerialNumber = SerialNumberOptional,
        TagId = TagNumberOptional,
        TagIdMandatory = TagNumberMandatory,
        SerialOnly = SerialNumberMandatory,
        TagOnly = TagNumberMandatory,
        TagOrSerial = 5,
        TagAndSerial = 6
    }
}
