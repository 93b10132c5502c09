/*
 * Groups numeric error codes into nested enums by area: one entity code at 4001, deserialization
 * failures from 3099 to 3109, and one serialization failure at 3200, so a code's range shows its
 * area.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Interface
{
    public class ErrorCodes
    {
        public enum Entity
        {
            PrimaryKeyDefinedForNewEntityByExternalApplication = 4001
        }

        public enum Serialization
        {
            DeserializationFailedSerializedContentAccessError = 3099,
            DeserializationFailedEmptyFile = 3100,
            DeserializationFailedToDetermineContentType = 3101,
            DeserializationFailedMissingTypeProperty = 3102,
            DeserializationFailedDeserializedObjectCouldNotBeCastToExpectedType = 3103,
            DeserializationFailedUnregisteredMessageType = 3104,
            DeserializationFailedUnhandledException = 3105,
            DeserializationFailedXmlEncodingUnsupported = 3106,
            DeserializationFailedRecordMissingImportReference = 3107,
            DeserializationFailedRecordImportReferenceInvalid = 3108,
            /// <summary>
            /// Every member has an explicit number, so inserting a new member here leaves the
            /// existing codes unchanged.
            /// </summary>
            DeserializationFailedFileContainsMoreThanOneRecord = 3109,

            SerializationFailedUnregisteredMessageType = 3200
        }
    }
}
