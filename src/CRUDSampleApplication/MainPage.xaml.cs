/*
 * Hosts the main user control; the constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel.DomainServices.Client;
using CRUDSampleApplication.Web;
using Telerik.Windows.Controls;

namespace CRUDSampleApplication
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
