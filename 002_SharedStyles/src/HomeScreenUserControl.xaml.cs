using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Ink; 

namespace SharedStyles { 
/// <summary> 
/// This class describes the functionality for a View. 
/// </summary> 
public partial class HomeScreenUserControl : UserControl
{
    /// <summary> 
    /// Initializes a new instance of HomeScreen. 
    /// </summary> 
    public HomeScreenUserControl()
    {
        // Required to initialize variables 
        InitializeComponent();
    }
}

}
