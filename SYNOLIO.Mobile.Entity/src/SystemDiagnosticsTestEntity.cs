/*
 * A single diagnostic test record: name, description, result, result text and test type.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class SystemDiagnosticsTestEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public TestResultEnum Result { get; set; }

        public string ResultInformation { get; set; }

        public TestTypeEnum TestType { get; set; }
    }
}
