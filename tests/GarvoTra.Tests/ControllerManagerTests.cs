/*
 * Checks that ControllerManager, scanning this test assembly with a filter that accepts every
 * type, pairs each controller with the view class that implements its own view interface, even
 * when one view interface extends another.
 */
using System;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using Xunit;

namespace GarvoTra.Tests
{
    public interface IFooView : IView { }
    public interface IBarView : IFooView { }

    public class ControllerManagerTests
    {
        class FooController : Controller<IFooView> { public FooController() : base(null, null) { } }
        class BarController : Controller<IBarView> { public BarController() : base(null, null) { } }

#pragma warning disable CS0067
        /// <summary>
        /// Every IFooView member is a no-op, so this class can be found as a view; CS0067 is
        /// suppressed around it because its events are never raised.
        /// </summary>
        class FooView : IFooView
        {
            public Action SaveDemo { get; set; }
            public Action<string, IToastDuration, IToastType> ShowToast { get; set; }
            public event EventHandler Closed, Activated, Deactivated;
            public void Show() { }
            public void Close() { }
            public void GetSaveDemoName(string defaultName, Action<string> callback) { }
            public void OnDemoSaveBegin() { }
            public void OnDemoSaveComplete() { }
            public void DisplayTruckMovingDialog(string message, bool isDemo) { }
            public void HideTruckMovingDialog() { }
            public void ShowLoadingDialog(string message) { }
            public void HideLoadingDialog() { }
        }

#pragma warning restore CS0067
        /// <summary>
        /// BarView also implements IFooView through FooView, so two classes fit FooController; the
        /// test expects FooView, the class for the exact interface, not just any class assignable
        /// to it.
        /// </summary>
        class BarView : FooView, IBarView { }

        [Fact]
        public void ControllerMapsToTheViewOfItsOwnViewInterface()
        {
            var manager = new ControllerManager(null, null, new[] { typeof(ControllerManagerTests).Assembly }, t => true);

            Assert.Equal(typeof(FooView), manager.GetControllerViewType(typeof(FooController)));
            Assert.Equal(typeof(BarView), manager.GetControllerViewType(typeof(BarController)));
        }
    }
}
