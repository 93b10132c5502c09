/*
 * Contract for two-way lookup between a wizard position and its WizardPagerPage: GetPage maps a
 * position to a page, and GetPagePosition maps back.
 */
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.Client.Android.Adapter
{
    public interface IWizardPagerAdapter
    {
        WizardPagerPage GetPage(int position);

        int GetPagePosition(WizardPagerPage position);
    }
}
