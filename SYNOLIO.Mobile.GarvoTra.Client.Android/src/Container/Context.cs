/*
 * Contracts through which job screens read and change shared job state. Each interface pairs
 * getters and setters with settable Action properties, and an implementer can invoke those
 * callbacks to tell listeners about changes. Small contexts for charges, parts, delivered
 * containers and removed containers are combined by inheritance into removal, installation and
 * repair job contexts, so one implementer can serve several editors.
 */
using Android.Graphics;

using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;
using SYNOLIO.Mobile.GarvoTra.Entity;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container;

public interface IChargesEditorJobContext
{
    /// <summary>
    /// These callbacks are properties with setters, so assigning one with = replaces any earlier
    /// listener, while += adds to it.
    /// </summary>
    Action PaymentDetailsChanged { get; set; }
    Action ChargesChanged { get; set; }
    List<JobChargeEntity> GetCharges();
    void CalculateJobCharges();
    PaymentDetails GetPaymentDetails();
    void SetPaymentDetails(PaymentDetails paymentDetails);
}

public interface IContainerDeliveredContext
{
    Action<ContainerTypeEntity> SelectedContainerTypeChanged { get; set; }
    Action<MaterialEntity> SelectedMaterialChanged { get; set; }
    IList<ContainerTypeEntity> GetContainerTypes();
    ContainerTypeEntity GetSelectedDeliveredContainerType();
    void SetSelectedDeliveredContainerType(ContainerTypeEntity tipLocation);
}

public interface IContainerJobContext
{
    Action<ContainerTypeEntity> SelectedContainerTypeChanged { get; set; }
    Action<ReasonEntity> SelectedRepairReasonChanged { get; set; }
    Action RefreshContainerTypes { get; set; }
    Action RefreshMaterials { get; set; }
    ContainerJobEntity ContainerJob { get; }

    IList<ContainerTypeEntity> GetContainerTypes();
    void SetSelectedContainerType(ContainerTypeEntity containerType);

    IList<ReasonEntity> GetRepairReasons();
    ReasonEntity GetSelectedRepairReason();
    void SetSelectedRepairReason(ReasonEntity repairReason);

    Action<ActionEntity> SelectedActionChanged { get; set; }
    void SetSelectedAction(ActionEntity repairReason);
    ActionEntity GetSelectedAction();
    IList<ActionEntity> GetActions();

    Action<MaterialEntity> SelectedMaterialChanged { get; set; }

    void SetSelectedMaterial(MaterialEntity repairReason);
    MaterialEntity GetSelectedMaterial();
    IList<MaterialEntity> GetMaterials();

    void CompleteJob();

    IList<PaymentTypeEntity> GetPaymentTypes();
}

public interface IContainerRemovedContext
{
    Action<TipLocationEntity> SelectedTipLocationChanged { get; set; }

    IList<TipLocationEntity> GetTipLocations();
    TipLocationEntity GetSelectedTipLocation();
    void SetSelectedTipLocation(TipLocationEntity tipLocation);
}

/// <summary>
/// Joins container job state with tip-location selection and adds no members of its own.
/// </summary>
public interface IRemovalContainerJobContext : IContainerJobContext, IContainerRemovedContext
{
}

/// <summary>
/// Installation jobs combine container, parts and charges editing, and add print and payment-input
/// flags.
/// </summary>
public interface IInstallationContainerJobContext : IContainerJobContext, IPartsEditorJobContext, IChargesEditorJobContext
{
    Action UpdatePrintStatus { get; set; }
    bool GetPrintingEnabled();
    bool GetIsAllowedPaymentInput();
}

public interface IReclassifiableContainerJobContext : IContainerJobContext
{
    /// <summary>
    /// The explicit public modifier is allowed on interface members and changes nothing here.
    /// </summary>
    public void ShowReclassify();
}

/// <summary>
/// IContainerJobContext is inherited both directly and through IReclassifiableContainerJobContext,
/// and C# merges the two into one set of members.
/// </summary>
public interface IRepairContainerJobContext : IContainerJobContext, IReclassifiableContainerJobContext, IPartsEditorJobContext
{
    Action IsWarrantyCheckedChanged { get; set; }

}

public interface IPartsEditorJobContext
{
    Action PartsChanged { get; set; }

    IList<ContainerJobDetailEntity> GetParts();
    void SetPart(ContainerJobDetailEntity part);
}

/// <summary>
/// Internal, so only code in this assembly can see the wizard pager property.
/// </summary>
internal interface IWizardContext
{
    SYNOLIO.Mobile.Client.Android.Widgets.WizardPager Wizard { get; set; }
}
