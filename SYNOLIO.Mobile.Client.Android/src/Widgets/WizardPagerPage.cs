/*
 * Base fragment for one wizard step that keeps its title and its next, back and page flags in the
 * fragment's Arguments bundle rather than in fields. Subclasses create instances through
 * NewInstance, which writes the values into Arguments. They also override OnEntered and OnExited,
 * which WizardPager calls on page changes and which OnStart calls when this page is already
 * current.
 */
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using System;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    public class WizardPagerPage : Fragment
    {
        /// <summary>
        /// Arguments must be set before these properties are used; a missing boolean key reads as
        /// false.
        /// </summary>
        public string Title
        {
            get => Arguments.GetString(nameof(Title));
            set => Arguments.PutString(nameof(Title), value);
        }

        public bool IsNextEnabled
        {
            get => Arguments.GetBoolean(nameof(IsNextEnabled));
            set => Arguments.PutBoolean(nameof(IsNextEnabled), value);
        }

        public bool IsBackEnabled
        {
            get => Arguments.GetBoolean(nameof(IsBackEnabled));
            set => Arguments.PutBoolean(nameof(IsBackEnabled), value);
        }

        public bool IsPageEnabled
        {
            get => Arguments.GetBoolean(nameof(IsPageEnabled));
            set => Arguments.PutBoolean(nameof(IsPageEnabled), value);
        }

        /// <summary>
        /// Enables next, back and the page by default; Arguments must already exist on the
        /// fragment.
        /// </summary>
        protected static WizardPagerPage NewInstance(WizardPagerPage fragment)
        {
            fragment.Arguments.PutBoolean(nameof(IsNextEnabled), true);
            fragment.Arguments.PutBoolean(nameof(IsBackEnabled), true);
            fragment.Arguments.PutBoolean(nameof(IsPageEnabled), true);
            return fragment;
        }

        protected static WizardPagerPage NewInstance(WizardPagerPage fragment, string title)
        {
            fragment.Arguments.PutString(nameof(Title), title);
            return NewInstance(fragment);
        }

        protected static WizardPagerPage NewInstance(WizardPagerPage fragment, string title, bool isNextEnabled, bool isBackEnabled, bool isPageEnabled)
        {
            fragment.Arguments.PutString(nameof(Title), title);
            fragment.Arguments.PutBoolean(nameof(IsNextEnabled), isNextEnabled);
            fragment.Arguments.PutBoolean(nameof(IsBackEnabled), isBackEnabled);
            fragment.Arguments.PutBoolean(nameof(IsPageEnabled), isPageEnabled);
            return fragment;
        }

        public WizardPagerPage()
        {
        }

        protected WizardPagerPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            // Covers a page that is already the pager's current item when it starts, such as one
            // shown before any selection event.
            var parent = GetParent();

            if (parent != null)
            {
                if (parent.GetCurrentPage() == this)
                {
                    OnEntered();
                }
            }
        }

        public virtual void OnExited()
        {
        }

        public virtual void OnEntered()
        {
        }

        protected WizardPager GetParent()
        {
            // Null when the fragment's view is not directly inside a WizardPager, in which case
            // Next and Back do nothing.
            return View.Parent as WizardPager;
        }

        protected virtual void Next()
        {
            // Goes through the pager's Next, so the pager's IsNextDisabled flag applies but this
            // page's IsNextEnabled does not.
            GetParent()?.Next();
        }

        protected virtual void Back()
        {
            GetParent()?.Back();
        }

        protected void ShowToast(string message, IToastDuration duration = IToastDuration.Short, IToastType type = IToastType.Information)
        {
            new Toaster().ShowToast(message, duration, type);
        }
    }
}
