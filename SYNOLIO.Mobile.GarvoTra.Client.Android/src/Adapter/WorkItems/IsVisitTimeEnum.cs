/*
 * Four states describing how a visit time relates to the visiting window.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems;

public enum IsVisitTimeEnum
{
    InsideVisitingTime,
    CloseToEndOfVisitingTime,
    OutsideVisitingTime,
    NoAccessTimeSpecified
}
