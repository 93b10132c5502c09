using System.Reflection;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Mobile Entity - Solution Status.
    /// </summary>
    public class SolutionStatus : SYNOLIO.Mobile.Hardware.Services.Interface.ISolutionStatus
    {
        /// <summary>
        /// Copies the declared ISolutionStatus properties by reflection; a null source throws.
        /// </summary>
        public SolutionStatus(ISolutionStatus initialiseWith)
        {
            // Get all properties and their values from the record
            var props = typeof(ISolutionStatus).GetTypeInfo().DeclaredProperties;
            foreach (var p in props)
            {
                p.SetValue(this, p.GetValue(initialiseWith));
            }
        }

        /// <summary>
        /// Default constructor - required for serialisation.
        /// </summary>
        public SolutionStatus()
        {
        }


        /// <summary>
        /// Gets or sets PercentageOk .
        /// </summary>
        public int PercentageOk { get; set; }
        
        /// <summary>
        /// Gets or sets SolutionName .
        /// </summary>
        public string SolutionName { get; set; }
               
        /// <summary>
        /// Gets or sets SolutionClass.
        /// </summary>
        public string SolutionClass { get; set; }

        /// <summary>
        /// Gets or sets IType.
        /// </summary>
        public string IType { get; set; }
    }
}
