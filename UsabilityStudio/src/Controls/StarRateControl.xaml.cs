/*
 * A star rating control whose Rate dependency property sets the width of the starsClip element, so
 * any change to Rate, from code or a binding, resizes the clip through the change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace UsabilityStudio.Controls
{
    /// <summary>
    /// Interaction logic for StarRateControl.xaml
    /// </summary>
    public partial class StarRateControl : UserControl
    {
        public StarRateControl()
        {
            InitializeComponent();
        }


        public double Rate
        {
            get { return (double)GetValue(RateProperty); }
            set { SetValue(RateProperty, value); }
        }

        /// <summary>
        /// Defaults to 0.0, so the clip is not resized until Rate first changes.
        /// </summary>
        public static readonly DependencyProperty RateProperty =
            DependencyProperty.Register(
                "Rate",
                typeof(double),
                typeof(StarRateControl),
                new PropertyMetadata(0.0, OnRatePropertyChanged));


        private static void OnRatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as StarRateControl;
            // Width grows linearly with the new rate: a Rate of 3 gives 3 * 12.1 = 36.3.
            ctrl.starsClip.Width = (double)e.NewValue * 12.1;
        }
    }
}
