/*
 * Specializes the schedule screen for manifest work. Opening or doing a job is forwarded to the
 * OpenJobForManifest or DoManifestJobWorkflow callback, cast to CollectionJobEntity. Nothing
 * happens when the callback is unset.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Manifest;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;

public class ManifestScheduleView : ScheduleView, IManifestScheduleView
{
    public Action<CollectionJobEntity> DoManifestJobWorkflow { get; set; }

    public Action<CollectionJobEntity> OpenJobForManifest { get; set; }

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        base.OnCreateOptionsMenu(menu);
        
        return true;
    }
    
    /// <summary>
    /// A job that is not a CollectionJobEntity reaches the callback as null, since "as" yields null
    /// instead of throwing.
    /// </summary>
    protected override void PerformOpenJob(JobEntity job)
    {
        if (OpenJobForManifest != null)
            OpenJobForManifest(job as CollectionJobEntity);
    }

    public override void PerformDoJob(JobEntity job)
    {
        if (DoManifestJobWorkflow != null)
            DoManifestJobWorkflow(job as CollectionJobEntity);
    }
}
