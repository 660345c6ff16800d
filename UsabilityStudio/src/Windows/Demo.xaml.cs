/*
 * Builds a window by loading its XAML component and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace UsabilityStudio.Windows
{
    public partial class Demo :  Window
    {

        public Demo()
        {
            InitializeComponent();
        }

    }
}
