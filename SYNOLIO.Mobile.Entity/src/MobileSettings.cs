using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Entity;

/// <summary>
/// Entity to store and pass mobile settings through services.
/// </summary>
public class MobileSettings
{
    /// <summary>
    /// Gets or sets the turn by turn navigation map provider.
    /// </summary>
    public TurnByTurnMapProvider TurnByTurnMapProvider { get; set; }

    /// <summary>
    /// Checks if HereMaps is activated. This provider needs a token to activate.
    /// </summary>
    public bool IsHereMapsActivated { get; set; }

	/// <summary>
	/// Allow Driver time to be edited.
	/// </summary>
	public bool AllowDriverTimeEdit { get; set; }

	/// <summary>
	/// Allow a driver to transfer waste between bodies
	/// </summary>
	public bool AllowWasteTransfer { get; set; }

    /// <summary>
    /// The HereMaps Activation Token.
    /// </summary>
    public string HereMapsActivationKey { get; set; }

    /// <summary>
    /// A list of materials that can be manually inspected.
    /// </summary>
    public List<InspectionMaterial> InspectionMaterials { get; set; } = new List<InspectionMaterial>();

    /// <summary>
    /// Initialised to an empty list so that callers can enumerate it without a null check.
    /// </summary>
    public List<FeatureMetadata> Features { get; set; } = new List<FeatureMetadata>();
}
