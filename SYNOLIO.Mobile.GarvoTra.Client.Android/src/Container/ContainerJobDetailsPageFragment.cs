/*
 * Base for the pages of a container-job wizard. Each page reaches its editor activity and its
 * shared job context through casts, and sends navigation to the pager's Next and Back.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Runtime;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    public abstract class ContainerJobDetailsPageFragment : WizardPagerPage
    {
        /// <summary>
        /// Null when the hosting activity is not a ContainerJobEditorView.
        /// </summary>
        protected ContainerJobEditorView EditorActivity => Activity as ContainerJobEditorView;

        protected static ContainerJobDetailsPageFragment NewInstance(ContainerJobDetailsPageFragment fragment, string title)
            => WizardPagerPage.NewInstance(fragment, title) as ContainerJobDetailsPageFragment;

        public virtual IContainerJobContext DataContext
        {
            // The parent fragment must implement IContainerJobContext, or this cast throws.
            get => (IContainerJobContext)ParentFragment;
        }

        protected ContainerJobDetailsPageFragment() { }

        protected ContainerJobDetailsPageFragment(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected void OnNext()
        {
            Next();
        }

        protected void OnBack()
        {
            Back();
        }
    }
}
