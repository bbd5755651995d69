// Stand-in for the ReactiveUI.Wpf package, which NuGet does not serve here: the user control
// base class under the "http://reactiveui.net" XAML namespace, view activation on Loaded and
// Unloaded, and dependency-property change notifications for ReactiveUI's bindings.
using System;
using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI
{
    public class ReactiveUserControl<TViewModel> : UserControl, IViewFor<TViewModel> where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(TViewModel), typeof(ReactiveUserControl<TViewModel>));
        public TViewModel ViewModel { get => (TViewModel)GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }
    }
}
namespace ReactiveUI.Wpf
{
    /// <summary>
    /// Registers the parts below and makes the WPF dispatcher ReactiveUI's main thread scheduler.
    /// Call it on the UI thread.
    /// </summary>
    public class Registrations : IWantsToRegisterStuff
    {
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            registerFunction(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
            RxApp.MainThreadScheduler = DispatcherScheduler.Current;
        }
    }
    /// <summary>
    /// A FrameworkElement is active while it is loaded.
    /// </summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;
        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var Element = (FrameworkElement)view;
            var Loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => Element.Loaded += h, h => Element.Loaded -= h).Select(_ => true);
            var Unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => Element.Unloaded += h, h => Element.Unloaded -= h).Select(_ => false);
            return Loaded.Merge(Unloaded).StartWith(Element.IsLoaded).DistinctUntilChanged();
        }
    }
    /// <summary>
    /// Changes of a dependency property, found as the static field named after it.
    /// </summary>
    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false)
            => typeof(DependencyObject).IsAssignableFrom(type) && FindProperty(type, propertyName) != null ? 4 : 0;
        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(object sender, Expression expression, string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var Descriptor = DependencyPropertyDescriptor.FromProperty(FindProperty(sender.GetType(), propertyName), sender.GetType());
            return Observable.Create<IObservedChange<object, object>>(observer =>
            {
                EventHandler Handler = (s, e) => observer.OnNext(new ObservedChange<object, object>(sender, expression, default));
                Descriptor.AddValueChanged(sender, Handler);
                return Disposable.Create(() => Descriptor.RemoveValueChanged(sender, Handler));
            });
        }
        private static DependencyProperty FindProperty(Type type, string propertyName)
            => type.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as DependencyProperty;
    }
}
