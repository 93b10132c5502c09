/*
 * Four lift confirmation outcomes plus aliases; AllLifts and RouteVisitIn both equal Rejection, so
 * a switch cannot tell them apart.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum LiftEventConfirmationType
    {
        Match,
        UnMatch,
        Extra,
        Rejection,
        Matched = Match,
        MatchedLifts = Match,
        Unmatched = UnMatch,
        UnmatchedLifts = UnMatch,
        ExtraLifts = Extra,
        AllLifts = Rejection,
        RouteVisitIn = Rejection
    };
}
