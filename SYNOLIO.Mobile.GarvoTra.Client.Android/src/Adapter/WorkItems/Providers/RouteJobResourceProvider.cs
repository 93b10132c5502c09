/*
 * Chooses the icon and the accessibility content description shown for a route job in a work-item
 * list. Both lookups key on the job's JobType in fixed dictionaries. The icon path also checks a
 * second table of colour tints, which only the keypad type has. Callers must pass a
 * RouteJobEntity, since both methods cast to it.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using JobType = SYNOLIO.Mobile.GarvoTra.Entity.JobType;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.Providers;

public class RouteJobResourceProvider : IRouteItemResourceProvider
{
    private readonly Context _context;
    /// <summary>
    /// Maps each job type to its drawable; types not listed here fall back to the collection icon
    /// in SetWorkItemIcon.
    /// </summary>
    private readonly Dictionary<JobType, int> _jobTypeIcons = 
        new Dictionary<JobType, int>
        {
            {JobType.COLLECTION, Resource.Drawable.ic_route_item_collection},
            {JobType.DELIVERY, Resource.Drawable.ic_route_item_delivery},
            {JobType.REMOVAL, Resource.Drawable.ic_route_item_remove},
            {JobType.EXCHANGE, Resource.Drawable.ic_route_item_exchange},
            {JobType.REPAIR, Resource.Drawable.ic_route_item_repair},
            {JobType.INSTALLATION, Resource.Drawable.ic_route_item_installation},
            {JobType.FLEXIBLE, Resource.Drawable.ic_route_item_flexible_pre_priced},
            {JobType.SCAN, Resource.Drawable.ic_barcode_scan_black_36dp},
            {JobType.CHECKLIST, Resource.Drawable.ic_list_black_36dp},
            {JobType.KEYPAD, Resource.Drawable.ic_input_black_36},
            {JobType.MATERIALSALE, Resource.Drawable.ic_route_item_material_sale}
        };

    /// <summary>
    /// Colour resources used to tint icons; a type listed here is drawn through a tinted Drawable
    /// rather than set by resource id.
    /// </summary>
    private readonly Dictionary<JobType, int> _jobTypeIconFilters = 
        new Dictionary<JobType, int>
        {
            {JobType.KEYPAD, Resource.Color.KeypadButttonBackgroudColor}
        };

    /// <summary>
    /// Content descriptions are the drawable resource names of the matching icons; unlisted types
    /// get an empty string.
    /// </summary>
    private readonly Dictionary<JobType, string> _contentDescriptionForJobType = new Dictionary<JobType, string>() 
    {
        {JobType.COLLECTION, "ic_route_item_collection"},
        {JobType.DELIVERY, "ic_route_item_delivery"},
        {JobType.REMOVAL, "ic_route_item_remove"},
        {JobType.EXCHANGE, "ic_route_item_exchange"},
        {JobType.REPAIR, "ic_route_item_repair" },
        {JobType.INSTALLATION, "ic_route_item_installation"},
        {JobType.FLEXIBLE, "ic_route_item_flexible_pre_priced"},
        {JobType.SCAN, "ic_barcode_scan_black_36dp"},
        {JobType.CHECKLIST, "ic_list_black_36dp"},
        {JobType.KEYPAD, "ic_input_black_36"},
        { JobType.MATERIALSALE, "ic_route_item_material_sale" }
    };

    public RouteJobResourceProvider(Context context)
    {
        _context = context;
    }
    
    public void SetWorkItemIcon(ImageView imageView, IRouteItemEntity routeItem)
    {
        // The cast throws InvalidCastException for any other IRouteItemEntity, so this provider
        // must only be paired with route jobs.
        var routeJob = (RouteJobEntity)routeItem;

        if (_jobTypeIconFilters.ContainsKey(routeJob.JobType) && 
            _jobTypeIcons.ContainsKey(routeJob.JobType))
        {
            // Tinting needs a Drawable instance, so the icon is loaded here instead of being set
            // by id; SrcIn keeps the icon's shape and paints its visible pixels in the filter
            // colour.
            var icon = _context?.Resources?.GetDrawable(_jobTypeIcons[routeJob.JobType]);
            icon?.SetColorFilter(_context.Resources.GetColor(_jobTypeIconFilters[routeJob.JobType]), PorterDuff.Mode.SrcIn);
            imageView.SetImageDrawable(icon);
        } 
        else if (_jobTypeIcons.ContainsKey(routeJob.JobType))
            imageView.SetImageResource(_jobTypeIcons[routeJob.JobType]);
        else
            imageView.SetImageResource(Resource.Drawable.ic_route_item_collection);
    }

    public string GetContentDescription(IRouteItemEntity routeItem)
    {
        var routeJob = (RouteJobEntity)routeItem;

        return _contentDescriptionForJobType.ContainsKey(routeJob.JobType) ? 
            _contentDescriptionForJobType[routeJob.JobType] : string.Empty;
    }
}
