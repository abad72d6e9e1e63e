/*
 * Tab item whose header can be looked up by key in SharedStrings resources.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows;
using SharedStrings;

namespace SharedStyles
{
    public class TabItem2N : TabItem
    {
        private string _headerkey;

        public TabItem2N()
        {
            HeaderKeyDoesNotSetHeader = false;
        }

        public string HeaderKey
        {
            get { return _headerkey; }
            set 
            { 
                _headerkey = value;
                // Header is set only if the flag is false at the moment HeaderKey is assigned, so
                // in XAML the flag must be set before HeaderKey to take effect.
                if (!HeaderKeyDoesNotSetHeader)
                    this.Header = SharedStrings.Resources.ResourceManager.GetString(_headerkey);
            }
        }

        public bool HeaderKeyDoesNotSetHeader
        {
            get;
            set;
        }
    }
}
