/*
 * Pairs a highlight flag with a circle that mirrors it. ProfileViewModel sets the flag per button,
 * and the view follows whichever view model it was given last.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ReactiveUI;

namespace Galbetor.UI.Indicator
{
    public class CircularIndicatorViewModel : ReactiveObject
    {
        private bool _IsHighlight;
        public bool IsHighlight { get => _IsHighlight; set => this.RaiseAndSetIfChanged(ref _IsHighlight, value); }
    }
    /// <summary>
    /// A round marker that fills while IsHighlight is set, or while its view model's is.
    /// </summary>
    public class CircularIndicatorView : UserControl
    {
        private readonly Ellipse Circle = new Ellipse() { Width = 16, Height = 16, Stroke = Brushes.Gray, StrokeThickness = 2 };
        private CircularIndicatorViewModel _ViewModel;
        private IDisposable Highlight;
        public CircularIndicatorView()
        {
            Content = Circle;
        }
        public bool IsHighlight
        {
            // The fill itself is the state; no separate field stores it.
            get => Circle.Fill != null;
            set => Circle.Fill = value ? Brushes.DeepSkyBlue : null;
        }
        public CircularIndicatorViewModel ViewModel
        {
            get => _ViewModel;
            set
            {
                // Dropping the old subscription first keeps a replaced view model from still
                // changing this circle.
                Highlight?.Dispose();
                _ViewModel = value;
                // The current value arrives at once, so the circle matches the new view model
                // immediately. A null view model leaves the fill as it was.
                Highlight = value?.WhenAnyValue(x => x.IsHighlight).Subscribe(highlight => IsHighlight = highlight);
            }
        }
    }
}
