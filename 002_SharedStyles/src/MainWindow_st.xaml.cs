/*
 * Window class whose only work is loading its XAML-defined content.
 */
using System.Windows;

namespace SharedStyles
{
    public partial class MainWindow_01 : Window
    {
        public MainWindow_01()
        {
            InitializeComponent();
        }
    }
}
