/*
 * Adapts the schedule controller to manifest work. Both manifest events from the view open the
 * chosen collection job on its "MANIFEST" page. Opening a job stamps its start time and then
 * broadcasts a request to show the manifest job editor with the job, the start page and the
 * schedule's manifest requirement.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Controller;


namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest;

public class ManifestScheduleController : ScheduleController<IManifestScheduleView>
{
    public ManifestScheduleController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
    {
    }

    public override void AttachView(IManifestScheduleView viewType)
    {
        base.AttachView(viewType);

        viewType.OpenJobForManifest += OnOpenJobForManifest;
        viewType.DoManifestJobWorkflow += OnDoManifestJobWorkflow;
    }

    protected override void OpenJob(JobEntity job, string initialPage)
    {
        // SelectedJob is read from the view's current selection, not from the job argument, and a
        // null job stops here.
        SelectedJob = View.GetSelectedJob();
        if (job != null)
        {
            SetJobStartTime(job);

            // IsManifestRequired is read from Schedule at the moment the job is opened.
            var @params = new Dictionary<string, object> { { "Job", job }, { "InitialPage", initialPage }, { "IsManifestRequired", Schedule.IsManifestRequired } };
            Broadcast(new ShowControllerMessage<ManifestJobEditorController>(this, @params, false));
        }
    }

    private void OnOpenJobForManifest(CollectionJobEntity job)
    {
        OpenJob(job, "MANIFEST");
    }

    private void OnDoManifestJobWorkflow(CollectionJobEntity job)
    {
        OpenJob(job, "MANIFEST");
    }
}
