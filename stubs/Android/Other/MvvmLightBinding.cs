// Stand-in of MvvmLight's Android platform part (GalaSoft.MvvmLight.Platform): Binding, SetBinding, SetCommand, ObservableAdapter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using Android.Widget;

namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        Default = 0,
        OneTime = 1,
        OneWay = 2,
        TwoWay = 3,
    }

    public enum UpdateTriggerMode
    {
        LostFocus = 0,
        PropertyChanged = 1,
    }

    public abstract class Binding
    {
        public BindingMode Mode { get; protected set; }

        public object Source { get; protected set; }

        public object Target { get; protected set; }

        public event EventHandler ValueChanged;

        public abstract void Detach();

        public abstract void ForceUpdateValueFromSourceToTarget();

        public abstract void ForceUpdateValueFromTargetToSource();

        protected void RaiseValueChanged() => ValueChanged?.Invoke(this, EventArgs.Empty);

        // Subscribes to the named event of an object; returns the unsubscribe action.
        internal static Action Subscribe(object element, string eventName, Action handler)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentNullException(nameof(eventName));
            }

            var info = element.GetType().GetEvent(eventName) ?? throw new ArgumentException("Event not found: " + eventName, nameof(eventName));
            var relay = new EventRelay(handler);
            var method = typeof(EventRelay).GetMethod(nameof(EventRelay.Handle));
            var callback = Delegate.CreateDelegate(info.EventHandlerType, relay, method);
            info.AddEventHandler(element, callback);
            return () => info.RemoveEventHandler(element, callback);
        }

        internal sealed class EventRelay
        {
            private readonly Action handler;

            public EventRelay(Action handler) { this.handler = handler; }

            public void Handle(object sender, EventArgs e) => handler();
        }
    }

    public class Binding<TSource, TTarget> : Binding
    {
        private readonly Expression<Func<TSource>> sourceExpression;
        private readonly Expression<Func<TTarget>> targetExpression;
        private readonly Func<TSource> sourceGetter;
        private readonly Func<TTarget> targetGetter;
        private readonly List<Action> sourceListeners = new List<Action>();
        private readonly List<Action> targetListeners = new List<Action>();
        private readonly List<Action> eventListeners = new List<Action>();
        private Func<TSource, TTarget> convert;
        private Func<TTarget, TSource> convertBack;
        private Action onSourceUpdate;
        private bool updating;

        public Binding(object source, Expression<Func<TSource>> sourcePropertyExpression, object target, Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
        {
            Source = source;
            Target = target;
            Mode = mode;
            FallbackValue = fallbackValue;
            TargetNullValue = targetNullValue;
            sourceExpression = sourcePropertyExpression;
            targetExpression = targetPropertyExpression;
            sourceGetter = sourceExpression.Compile();
            targetGetter = targetExpression?.Compile();

            if (mode != BindingMode.OneTime)
            {
                Listen(sourceExpression.Body, sourceListeners, ForceUpdateValueFromSourceToTarget);
                if (targetExpression != null && (mode == BindingMode.TwoWay || (mode == BindingMode.Default && Owner(targetExpression.Body) is INotifyPropertyChanged)))
                {
                    Listen(targetExpression.Body, targetListeners, ForceUpdateValueFromTargetToSource);
                }
            }

            ForceUpdateValueFromSourceToTarget();
        }

        public TSource FallbackValue { get; set; }

        public TSource TargetNullValue { get; set; }

        public TSource Value
        {
            get
            {
                try
                {
                    var value = sourceGetter();
                    return value == null ? TargetNullValue : value;
                }
                catch (Exception)
                {
                    return FallbackValue;
                }
            }
        }

        public Binding<TSource, TTarget> ConvertSourceToTarget(Func<TSource, TTarget> convert)
        {
            this.convert = convert;
            ForceUpdateValueFromSourceToTarget();
            return this;
        }

        public Binding<TSource, TTarget> ConvertTargetToSource(Func<TTarget, TSource> convertBack)
        {
            this.convertBack = convertBack;
            return this;
        }

        public Binding<TSource, TTarget> WhenSourceChanges(Action callback)
        {
            if (targetExpression != null)
            {
                throw new InvalidOperationException("You cannot set both the targetPropertyExpression and call WhenSourceChanges");
            }

            onSourceUpdate = callback ?? throw new ArgumentNullException(nameof(callback));
            onSourceUpdate();
            return this;
        }

        public Binding<TSource, TTarget> ObserveSourceEvent() => ObserveSourceEvent(DefaultEvent(sourceExpression.Body));

        public Binding<TSource, TTarget> ObserveSourceEvent(string eventName)
        {
            eventListeners.Add(Subscribe(Owner(sourceExpression.Body), eventName, ForceUpdateValueFromSourceToTarget));
            return this;
        }

        public Binding<TSource, TTarget> ObserveSourceEvent<TEventArgs>(string eventName) where TEventArgs : EventArgs => ObserveSourceEvent(eventName);

        public Binding<TSource, TTarget> ObserveTargetEvent() => ObserveTargetEvent(DefaultEvent(targetExpression.Body));

        public Binding<TSource, TTarget> ObserveTargetEvent(string eventName)
        {
            eventListeners.Add(Subscribe(Owner(targetExpression.Body), eventName, ForceUpdateValueFromTargetToSource));
            return this;
        }

        public Binding<TSource, TTarget> ObserveTargetEvent<TEventArgs>(string eventName) where TEventArgs : EventArgs => ObserveTargetEvent(eventName);

        public override void ForceUpdateValueFromSourceToTarget()
        {
            if (updating)
            {
                return;
            }

            updating = true;
            try
            {
                if (targetExpression != null)
                {
                    try
                    {
                        var value = Value;
                        SetValue(targetExpression.Body, convert != null ? convert(value) : ConvertValue<TTarget>(value));
                    }
                    catch (Exception)
                    {
                    }
                }

                onSourceUpdate?.Invoke();
            }
            finally
            {
                updating = false;
            }

            RaiseValueChanged();
        }

        public override void ForceUpdateValueFromTargetToSource()
        {
            if (updating || targetExpression == null)
            {
                return;
            }

            updating = true;
            try
            {
                var value = targetGetter();
                SetValue(sourceExpression.Body, convertBack != null ? convertBack(value) : ConvertValue<TSource>(value));
            }
            catch (Exception)
            {
            }
            finally
            {
                updating = false;
            }

            RaiseValueChanged();
        }

        public override void Detach()
        {
            foreach (var listeners in new[] { sourceListeners, targetListeners, eventListeners })
            {
                listeners.ForEach(detach => detach());
                listeners.Clear();
            }
        }

        // Listens to PropertyChanged of every object along the path; a change re-reads the path.
        private void Listen(Expression body, List<Action> listeners, Action update)
        {
            listeners.ForEach(detach => detach());
            listeners.Clear();
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
            {
                if (Owner(member) is INotifyPropertyChanged owner)
                {
                    var name = member.Member.Name;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Listen(body, listeners, update);
                            update();
                        }
                    };
                    owner.PropertyChanged += handler;
                    listeners.Add(() => owner.PropertyChanged -= handler);
                }
            }
        }

        private static object Owner(Expression body)
        {
            var member = body as MemberExpression;
            if (member?.Expression == null)
            {
                return null;
            }

            if (member.Expression is ConstantExpression constant)
            {
                return constant.Value;
            }

            try
            {
                return Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void SetValue(Expression body, object value)
        {
            var member = (MemberExpression)body;
            var owner = Owner(member);
            if (member.Member is PropertyInfo property)
            {
                property.SetValue(owner, value);
            }
            else
            {
                ((FieldInfo)member.Member).SetValue(owner, value);
            }
        }

        private static T ConvertValue<T>(object value)
        {
            if (value is T same)
            {
                return same;
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)value?.ToString();
            }

            return (T)System.Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        private static string DefaultEvent(Expression body)
        {
            var name = ((MemberExpression)body).Member.Name;
            return name == "Checked" ? "CheckedChange" : name == "Text" ? "TextChanged" : throw new InvalidOperationException("No default event for " + name);
        }
    }

    public static class Extensions
    {
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object source, Expression<Func<TSource>> sourcePropertyExpression, object target, Expression<Func<TTarget>> targetPropertyExpression = null, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
            => new Binding<TSource, TTarget>(source, sourcePropertyExpression, target, targetPropertyExpression, mode, fallbackValue, targetNullValue);

        public static Binding<TSource, TSource> SetBinding<TSource>(this object source, Expression<Func<TSource>> sourcePropertyExpression, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
            => new Binding<TSource, TSource>(source, sourcePropertyExpression, null, null, mode, fallbackValue, targetNullValue);

        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object source, Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression = null, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
            => new Binding<TSource, TTarget>(source, sourcePropertyExpression, source, targetPropertyExpression, mode, fallbackValue, targetNullValue);

        public static void SetCommand(this object element, string eventName, ICommand command)
        {
            // Any object with a writable Enabled property is covered here, while MvvmLight does
            // this only for Android views.
            var enabled = element.GetType().GetProperty("Enabled");
            if (enabled != null && enabled.CanWrite)
            {
                enabled.SetValue(element, command.CanExecute(null));
                command.CanExecuteChanged += (s, e) => enabled.SetValue(element, command.CanExecute(null));
            }

            Binding.Subscribe(element, eventName, () =>
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            });
        }

        public static void SetCommand<TEventArgs>(this object element, string eventName, ICommand command) => SetCommand(element, eventName, command);
    }

    public static class ExtensionsAndroid
    {
        public static ObservableAdapter<T> GetAdapter<T>(this ObservableCollection<T> collection, Func<int, T, View, View> getTemplateDelegate)
            => new ObservableAdapter<T> { DataSource = collection, GetTemplateDelegate = getTemplateDelegate };

        public static ObservableAdapter<T> GetAdapter<T>(this IList<T> list, Func<int, T, View, View> getTemplateDelegate)
            => new ObservableAdapter<T> { DataSource = list, GetTemplateDelegate = getTemplateDelegate };
    }

    public class ObservableAdapter<T> : BaseAdapter<T>
    {
        private IList<T> dataSource;

        public IList<T> DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }

                dataSource = value;
                if (dataSource is INotifyCollectionChanged observable)
                {
                    observable.CollectionChanged += OnCollectionChanged;
                }

                NotifyDataSetChanged();
            }
        }

        public Func<int, T, View, View> GetTemplateDelegate { get; set; }

        public override int Count => dataSource?.Count ?? 0;

        public override T this[int position] => dataSource[position];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => GetTemplateDelegate?.Invoke(position, dataSource[position], convertView);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }
}
